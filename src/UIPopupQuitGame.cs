/// <summary>
/// Quit-game popup type that adds nothing to the base Popup.
/// </summary>
public class UIPopupQuitGame : Popup
{
}

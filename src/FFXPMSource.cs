/// <summary>
/// The places a cross-promotion image is shown.
/// </summary>
public enum FFXPMSource
{
    Icon,
    Banner,
    Popup,
    Message
}

/*
 * Popup whose only behaviour is playing a click sound after the base close.
 */
using UnityEngine;

public class UIPopupCredits : Popup
{
    public override void OnEventClose()
    {
        base.OnEventClose();
        SoundSFX.Play(SFXIndex.Click);
    }
}

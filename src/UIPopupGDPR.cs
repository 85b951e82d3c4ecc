/*
 * Privacy consent popup that opens the policy page in the browser on request and plays a click
 * sound on each button.
 */
using UnityEngine;

public class UIPopupGDPR : Popup
{
    public void OnPressButtonShowDetails()
	{
        SoundSFX.Play(SFXIndex.Click);

        Application.OpenURL("http://policy.dorteria.com/pp.html");
	}
	
    public override void OnEventClose()
    {
        SoundSFX.Play(SFXIndex.Click);
        base.OnEventClose();
    }
}

/*
 * Runs a network-offline notice popup that only adds a click sound to the base close behaviour.
 */
using UnityEngine;

public class UIPopupNetworkOffline : Popup
{
	public override void OnEventClose()
	{
		base.OnEventClose();
		SoundSFX.Play(SFXIndex.Click, false, 0f, null);
	}
}

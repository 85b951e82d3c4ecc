/*
 * Popup with a description text that plays a click sound when it closes.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIPopupSomethingNew : Popup
{
	public Text TextDesc;

	public override void OnEventClose()
	{
		base.OnEventClose();
		SoundSFX.Play(SFXIndex.Click);
	}


}

/*
 * Tutorial popup that keeps bg2 hidden for 2.5 s, shows it for 2.5 s more, then closes itself.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class UIPopupTutorial : Popup
{
	public GameObject bg2;

	void Start()
	{
		StartCoroutine(ProcessTutorial());
	}

	IEnumerator ProcessTutorial()
	{
		bg2.SetActive(false);
		yield return new WaitForSeconds(2.5f);
		bg2.SetActive(true);
		yield return new WaitForSeconds(2.5f);
		OnEventClose();
	}

	public override void OnEventClose()
	{
		base.OnEventClose();
		// The tutorial-shown flag is saved on every close, including a close before the timed
		// sequence ends.
		PlayerPrefsX.SetBool(MonoSingleton<PlayerDataManager>.Inst.KEY_IS_TUTORIAL_SHOWN, true);
	}
}

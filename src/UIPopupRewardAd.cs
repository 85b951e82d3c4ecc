/*
 * Runs a countdown gauge and label, then reveals the close button when the time runs out. The
 * default time is 3 s. SetQuitTime must run before Start, because the coroutine copies
 * forceQuitTime when it begins.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIPopupRewardAd : Popup
{
	public Image imgGaugeTime;

	public Text textRemainTime;

	public GameObject btnClose;

	private float forceQuitTime = 3f;

	private void Start()
	{
		this.btnClose.SetActive(false);
		base.StartCoroutine(this.processDecreaseTime());
	}

	public void SetQuitTime(float time)
	{
		this.forceQuitTime = time;
	}

	private IEnumerator processDecreaseTime()
	{
		float t = this.forceQuitTime;
		while (t > 0f)
		{
			t -= Time.deltaTime;
			this.imgGaugeTime.fillAmount = t / this.forceQuitTime;
			// Shows whole seconds rounded up: t = 2.3 displays "3". On the last frame t can go
			// slightly negative before the loop ends.
			this.textRemainTime.text = ((int)t + 1).ToString();
			yield return null;
		}
		this.btnClose.SetActive(true);
		yield break;
	}
}

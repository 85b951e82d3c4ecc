/*
 * Runs a free-jewel popup whose only item is a rewarded ad. Start shows the current jewels and
 * marks the ad step as opened. A completed ad runs the effect coroutine, and closing the popup
 * reports the last ad step reached.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIPopupJewelShopFree : Popup
{
	public Text textCurJewel;

	public ItemJewelShop itemAd;

	public GameObject effPurchaseJewel;

	private AppEventManager.AdRewardReachedStep adRewardReachedStep;

	private void Start()
	{
		this.adRewardReachedStep = AppEventManager.AdRewardReachedStep.Popup_Opened;
		this.textCurJewel.text = MonoSingleton<PlayerDataManager>.Inst.JewelCount.ToString();
	}

	public void OnPressShowAd()
	{
		SoundSFX.Play(SFXIndex.Click, false, 0f, null);
		if (MonoSingleton<IRVManager>.Inst.CurrentNetStatus == NetworkReachability.NotReachable)
		{
			MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupNetworkOffline, null, null, null);
		}
		else
		{
			this.adRewardReachedStep = AppEventManager.AdRewardReachedStep.Clicked_ADWatching_Button;
			MonoSingleton<AdNetworkManager>.Inst.ShowRewardVideoAd(AppEventManager.AdPlacement.Free_Jewel, delegate
			{
				this.PurchaseJewelWithAd();
			}, null);
		}
	}

	private void PurchaseJewelWithAd()
	{
		this.adRewardReachedStep = AppEventManager.AdRewardReachedStep.Completed;
		base.StartCoroutine(this.PlayPurchaseEffect(0, this.itemAd.jewelCount, AppEventManager.EarnedBy.Reward_AD));
	}

	/// <summary>
	/// Unlike the discount shop, jewels are added only after the first wait, at the same moment the
	/// label updates.
	/// </summary>
	private IEnumerator PlayPurchaseEffect(int index, int jewelCount, AppEventManager.EarnedBy earnedBy)
	{
		MonoSingleton<UIManager>.Inst.HideLoading();
		this.effPurchaseJewel.SetActive(true);
		float waitTime = 1f;
		// PurchaseJewelWithAd always passes index 0, so waitTime stays 1 s and the second wait is
		// 1.083 s.
		if (index == 2)
		{
			waitTime = 1.083f;
		}
		else if (index == 3)
		{
			waitTime = 1.417f;
		}
		yield return new WaitForSeconds(waitTime);
		MonoSingleton<PlayerDataManager>.Inst.IncreaseJewel(jewelCount, earnedBy);
		this.textCurJewel.text = MonoSingleton<PlayerDataManager>.Inst.JewelCount.ToString();
		yield return new WaitForSeconds(2.083f - waitTime);
		this.effPurchaseJewel.SetActive(false);
		yield break;
	}

	public override void OnEventClose()
	{
		base.OnEventClose();
		SoundSFX.Play(SFXIndex.Click, false, 0f, null);
		MonoSingleton<AppEventManager>.Inst.SendAppEventAdRewardConversionRate(AppEventManager.AdPlacement.Free_Jewel, this.adRewardReachedStep);
	}
}

/*
 * Runs a jewel shop popup with three discounted in-app items, a rewarded-ad item, a
 * restore-purchases prompt and a once-a-day bonus for tapping a cat. Start fills the jewel count
 * and price labels and checks a saved date to decide whether the cat bonus is open. A purchase
 * button stores its index in buyingItemIndex before calling the store. The success callback reads
 * that index back to grant jewels, play the matching effect and report the sale.
 * adRewardReachedStep records how far the player got with the ad and is reported when the popup
 * closes.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class UIPopupJewelShopDiscount : Popup
{
	public Text textCurJewel;

	/// <summary>
	/// Each slot's index also picks store product i for the crossed-out price, product 23 + i for
	/// the charged price, and effect slot i.
	/// </summary>
	public ItemJewelShop[] itemNormal = new ItemJewelShop[3];

	public ItemJewelShop itemAd;

	/// <summary>
	/// Indexed by the index passed to PlayPurchaseEffect; the ad reward always reuses slot 0.
	/// </summary>
	public GameObject[] effPurchaseJewel = new GameObject[4];

	public Animator AnimatorCat;

	/// <summary>
	/// Stays -1 until a purchase button is pressed; SuccessPurchase indexes itemNormal with it, so
	/// it must be set before BuyProduct is called.
	/// </summary>
	private int buyingItemIndex = -1;

	private readonly int BONUS_JEWEL_BY_PRESS_CAT = 10;

	private bool canRecvBonusJewel;

	private int catClickCount;

	private AppEventManager.AdRewardReachedStep adRewardReachedStep;

	private void Start()
	{
		this.adRewardReachedStep = AppEventManager.AdRewardReachedStep.Popup_Opened;
		this.textCurJewel.text = MonoSingleton<PlayerDataManager>.Inst.JewelCount.ToString();
		for (int i = 0; i < this.itemNormal.Length; i++)
		{
			Product product = MonoSingleton<IAPManager>.Inst.GetProduct(i);
			if (product != null)
			{
				this.itemNormal[i].textPrevDiscountPrice.text = MonoSingleton<IAPManager>.Inst.GetPrettyLocalizedPriceString(product.metadata.localizedPriceString);
			}
			product = MonoSingleton<IAPManager>.Inst.GetProduct(23 + i);
			if (product != null)
			{
				this.itemNormal[i].textJewelPrice.text = MonoSingleton<IAPManager>.Inst.GetPrettyLocalizedPriceString(product.metadata.localizedPriceString);
			}
		}
		// With no saved date the default is yesterday, so a first visit counts as a new day and
		// the bonus is open. Both the write and this parse use the invariant culture, so the
		// string round-trips whatever the device locale.
		string lastJewelDateStr = ObscuredPrefs.GetString("LastJewelShopBonus", DateTime.Now.AddDays(-1.0).ToString(System.Globalization.CultureInfo.InvariantCulture));
		DateTime last = Convert.ToDateTime(lastJewelDateStr, System.Globalization.CultureInfo.InvariantCulture);
		if (Utils.IsDifferentDay(last))
		{
			this.canRecvBonusJewel = true;
		}
	}

	public void OnPressPurchaseButton(int index)
	{
		SoundSFX.Play(SFXIndex.Click, false, 0f, null);
		if (MonoSingleton<IRVManager>.Inst.CurrentNetStatus == NetworkReachability.NotReachable)
		{
			MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupNetworkOffline, null, null, null);
		}
		else
		{
			this.buyingItemIndex = index;
			// Loading is shown only when BuyProduct returns true; OnPurchaseFailed or
			// PlayPurchaseEffect hides it again.
			if (MonoSingleton<IAPManager>.Inst.BuyProduct(23 + index, new Action<PurchaseEventArgs>(this.SuccessPurchase), new Action<PurchaseFailureReason>(this.OnPurchaseFailed)))
			{
				MonoSingleton<UIManager>.Inst.ShowLoading();
			}
		}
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
		// The ad reward uses effect slot 0 and its 1-second timing.
		base.StartCoroutine(this.PlayPurchaseEffect(0, this.itemAd.jewelCount, AppEventManager.EarnedBy.Reward_AD));
	}

	private void SuccessPurchase(PurchaseEventArgs e = null)
	{
		bool isFirstPur = false;
		// The flag is read and then set, so isFirstPur is true only on the first success recorded
		// under this key.
		if (!PlayerPrefsX.GetBool(MonoSingleton<AppEventManager>.Inst.KEY_DID_PLAYER_EVER_PAY, false))
		{
			isFirstPur = true;
			PlayerPrefsX.SetBool(MonoSingleton<AppEventManager>.Inst.KEY_DID_PLAYER_EVER_PAY, true);
		}
		base.StartCoroutine(this.PlayPurchaseEffect(this.buyingItemIndex, this.itemNormal[this.buyingItemIndex].jewelCount, AppEventManager.EarnedBy.Purchased_with_Real_Money));
		// The product type cast uses 23 + index, the same id passed to BuyProduct.
		MonoSingleton<AppEventManager>.Inst.SendAppEventPurchases(this.itemNormal[this.buyingItemIndex].jewelCount, this.itemNormal[this.buyingItemIndex].jewelPrice, isFirstPur, (IAPManager.StoreProductType)(23 + this.buyingItemIndex));
	}

	public void OnPurchaseFailed(PurchaseFailureReason reason = PurchaseFailureReason.Unknown)
	{
		MonoSingleton<UIManager>.Inst.HideLoading();
	}

	private IEnumerator PlayPurchaseEffect(int index, int jewelCount, AppEventManager.EarnedBy earnedBy)
	{
		// Jewels are granted before any wait; only the label update is delayed to match the
		// effect.
		MonoSingleton<PlayerDataManager>.Inst.IncreaseJewel(jewelCount, earnedBy);
		MonoSingleton<UIManager>.Inst.HideLoading();
		this.effPurchaseJewel[index].SetActive(true);
		// Index 0 or 1 waits 1 s, index 2 waits 1.083 s and 3 or more waits 1.417 s. The label
		// updates then, and the effect hides at 2.083 s in total; for index 2 the second wait is
		// 1.0 s.
		float waitTime = 1f;
		if (index == 2)
		{
			waitTime = 1.083f;
		}
		else if (index >= 3)
		{
			waitTime = 1.417f;
		}
		yield return new WaitForSeconds(waitTime);
		this.textCurJewel.text = MonoSingleton<PlayerDataManager>.Inst.JewelCount.ToString();
		yield return new WaitForSeconds(2.083f - waitTime);
		this.effPurchaseJewel[index].SetActive(false);
		yield break;
	}

	public override void OnEventClose()
	{
		base.OnEventClose();
		SoundSFX.Play(SFXIndex.Click, false, 0f, null);
		// Reports the last step reached: Popup_Opened if the ad button was never used,
		// Clicked_ADWatching_Button if the ad did not complete, otherwise Completed.
		MonoSingleton<AppEventManager>.Inst.SendAppEventAdRewardConversionRate(AppEventManager.AdPlacement.Free_Jewel, this.adRewardReachedStep);
	}

	public void OnPressRestorePurchase()
	{
		SimplePopup.SimplePopupManager.Instance.CreatePopup(MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("ASK_POPUP_IOS_RESTORE_PURCHASE_MESSAGE"));
		SimplePopup.SimplePopupManager.Instance.AddButton("Yes", new Action(this.OnPressRestorePurchaseOKButton));
		SimplePopup.SimplePopupManager.Instance.AddButton("No", delegate
		{
			// Choosing No only logs.
			Debug.Log("clicked on no");
		});
		SimplePopup.SimplePopupManager.Instance.ShowPopup();
	}

	public void OnPressCat()
	{
		SoundSFX.Play(SFXIndex.GameStartButton_0, false, 0f, null);
		this.AnimatorCat.Play("CatBody");
		// Short-circuiting means taps are counted only while the bonus is open. On the 10th tap
		// the bonus is granted once, and the saved date keeps it closed until the next day.
		if (this.canRecvBonusJewel && ++this.catClickCount == 10)
		{
			this.canRecvBonusJewel = false;
			ObscuredPrefs.SetString("LastJewelShopBonus", DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture));
			MonoSingleton<PlayerDataManager>.Inst.IncreaseJewel(this.BONUS_JEWEL_BY_PRESS_CAT, AppEventManager.EarnedBy.Jewel_Shop_Touch_Cat);
			UIPopupRewardJewel popupRewardJewel = MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupRewardJewel, null, null, null) as UIPopupRewardJewel;
			if (popupRewardJewel)
			{
				popupRewardJewel.SetData(this.BONUS_JEWEL_BY_PRESS_CAT, UIPopupRewardJewel.ByWhere.ETC);
			}
			this.textCurJewel.text = MonoSingleton<PlayerDataManager>.Inst.JewelCount.ToString();
		}
	}

	private void OnPressRestorePurchaseOKButton()
	{
		MonoSingleton<IAPManager>.Inst.RestorePurchases();
	}
}

/*
 * Runs the jewel shop popup. Its three sources are store purchases, rewarded ads, and a
 * once-per-day bonus for tapping the cat. Purchases go through IAPManager with this popup's
 * success and failure callbacks. Ad rewards and successful purchases both end in
 * PlayPurchaseEffect, which adds the jewels, plays an effect, and refreshes the count label. How
 * far the player got with the ad offer is tracked and reported when the popup closes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Purchasing;
using SimplePopup;

public class UIPopupJewelShop : Popup {

    /// <summary>
    /// Slot i matches store product i, both for price labels and for purchases.
    /// </summary>
    public ItemJewelShop[] itemNormal = new ItemJewelShop[3];
    public ItemJewelShop itemAd;

    public GameObject[] effPurchaseJewel = new GameObject[4];

    public Text textCurJewel;

    /// <summary>
    /// Set when a purchase starts; SuccessPurchase uses it to pick the item and its effect.
    /// </summary>
    private int buyingItemIndex = -1;

    public Animator AnimatorCat;

    private bool canRecvBonusJewel;
    private int catClickCount;
    /// <summary>
    /// Used both as the number of taps needed and as the number of jewels granted.
    /// </summary>
    private readonly int BONUS_JEWEL_BY_PRESS_CAT = 10;

    private AppEventManager.AdRewardReachedStep adRewardReachedStep;

	void Start()
    {
        adRewardReachedStep = AppEventManager.AdRewardReachedStep.Popup_Opened;

        textCurJewel.text = MonoSingleton<PlayerDataManager>.Inst.JewelCount.ToString();
		for (int i = 0; i < itemNormal.Length; ++i)
		{
			Product product = MonoSingleton<IAPManager>.Inst.GetProduct(i);
			if (product != null)
			{
				itemNormal [i].textJewelPrice.text = MonoSingleton<IAPManager>.Inst.GetPrettyLocalizedPriceString(product.metadata.localizedPriceString);
			}
		}

        // Written and parsed with the invariant culture, so the stored date reads back the same
        // way everywhere. With no saved value, the default is one day before now.
        string lastJewelDateStr = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("LastJewelShopBonus", System.DateTime.Now.AddDays(-1).ToString(System.Globalization.CultureInfo.InvariantCulture));
        DateTime last = Convert.ToDateTime(lastJewelDateStr, System.Globalization.CultureInfo.InvariantCulture);

        if(Utils.IsDifferentDay(last))
            canRecvBonusJewel = true;
	}

	#region INAPP
	public void OnPressPurchaseButton(int index)
	{
		SoundSFX.Play(SFXIndex.Click);

        if(NetworkReachability.NotReachable == MonoSingleton<IRVManager>.Inst.CurrentNetStatus)
        {
            MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupNetworkOffline);
        }
        else
        {
            // 구매가 시작된 다음부터 중복 구매를 막자
            if(MonoSingleton<IAPManager>.Inst.BuyProduct(index, SuccessPurchase, OnPurchaseFailed))
            {
                MonoSingleton<UIManager>.Inst.ShowLoading();
                buyingItemIndex = index;
            }
        }
    }

    public void OnPressShowAd()
    {
        SoundSFX.Play(SFXIndex.Click);

        if(NetworkReachability.NotReachable == MonoSingleton<IRVManager>.Inst.CurrentNetStatus)
        {
            MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupNetworkOffline);
        }
        else
        {
            adRewardReachedStep = AppEventManager.AdRewardReachedStep.Clicked_ADWatching_Button;
            MonoSingleton<AdNetworkManager>.Inst.ShowRewardVideoAd(AppEventManager.AdPlacement.Free_Jewel, PurchaseJewelWithAd);
        }
    }

    void PurchaseJewelWithAd()
    {
        adRewardReachedStep = AppEventManager.AdRewardReachedStep.Completed;
        // Ad rewards reuse effect slot 0.
        StartCoroutine(PlayPurchaseEffect(0, itemAd.jewelCount, AppEventManager.EarnedBy.Reward_AD));
    }

    void SuccessPurchase(PurchaseEventArgs e = null)
    {
        bool first = false;
        // Sets the ever-paid flag on the first purchase and sends that fact with the purchase
        // event.
        if (!PlayerPrefsX.GetBool(MonoSingleton<AppEventManager>.Inst.KEY_DID_PLAYER_EVER_PAY, false))
        {
            first = true;
            // 최초 구매 일 때
            PlayerPrefsX.SetBool(MonoSingleton<AppEventManager>.Inst.KEY_DID_PLAYER_EVER_PAY, true);
        }

        StartCoroutine(PlayPurchaseEffect(buyingItemIndex, itemNormal[buyingItemIndex].jewelCount, AppEventManager.EarnedBy.Purchased_with_Real_Money));
        MonoSingleton<AppEventManager>.Inst.SendAppEventPurchases(itemNormal[buyingItemIndex].jewelCount, itemNormal[buyingItemIndex].jewelPrice, first, (IAPManager.StoreProductType)buyingItemIndex);
    }

    

    public void OnPurchaseFailed( PurchaseFailureReason reason = PurchaseFailureReason.Unknown )
    {
        MonoSingleton<UIManager>.Inst.HideLoading();
    }

    /// <summary>
    /// The jewels are added before anything else. The label then updates partway through the
    /// effect, at 1 s for slots 0 and 1, 1.083 s for slot 2, and 1.417 s for slot 3 and above. The
    /// effect hides 2.083 s after it starts; for slot 2, that is about 1 s after the label changes.
    /// </summary>
    IEnumerator PlayPurchaseEffect(int index, int jewelCount, AppEventManager.EarnedBy earnedBy)
    {
        MonoSingleton<PlayerDataManager>.Inst.IncreaseJewel(jewelCount, earnedBy);
        MonoSingleton<UIManager>.Inst.HideLoading();

        effPurchaseJewel[index].SetActive(true);
        float track = 1f;
        if (index == 2)
        {
            track = 1.083f;
        }
        else if (index >= 3)
        {
            track = 1.417f;
        }
        yield return new WaitForSeconds(track);
        textCurJewel.text = MonoSingleton<PlayerDataManager>.Inst.JewelCount.ToString();

        yield return new WaitForSeconds(2.083f-track);
        effPurchaseJewel[index].SetActive(false);
        yield break;
    }
    #endregion

    public override void OnEventClose()
    {
        base.OnEventClose();
        SoundSFX.Play(SFXIndex.Click);
        // Reports the furthest ad step reached: Popup_Opened, Clicked_ADWatching_Button or
        // Completed.
        MonoSingleton<AppEventManager>.Inst.SendAppEventAdRewardConversionRate(AppEventManager.AdPlacement.Free_Jewel, adRewardReachedStep);
    }

	public void OnPressRestorePurchase()
	{
		SimplePopupManager.Instance.CreatePopup(MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("ASK_POPUP_IOS_RESTORE_PURCHASE_MESSAGE"));
		SimplePopupManager.Instance.AddButton("Yes", OnPressRestorePurchaseOKButton);
		SimplePopupManager.Instance.AddButton("No", () =>
		{
			Debug.Log("clicked on no");
		});
		SimplePopupManager.Instance.ShowPopup();
	}

    public void OnPressCat()
    {
        SoundSFX.Play(SFXIndex.GameStartButton_0);
        AnimatorCat.Play("CatBody");

        // Taps only count while today's bonus is available. After the grant the flag goes false,
        // so further taps only play the animation.
        if(canRecvBonusJewel)
        {
            catClickCount++;
            if(catClickCount == BONUS_JEWEL_BY_PRESS_CAT)
            {
                canRecvBonusJewel = false;

                // Saving the time is what blocks the bonus until Start next sees a different day.
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString("LastJewelShopBonus", DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture));
                MonoSingleton<PlayerDataManager>.Inst.IncreaseJewel(BONUS_JEWEL_BY_PRESS_CAT, AppEventManager.EarnedBy.Jewel_Shop_Touch_Cat);

                UIPopupRewardJewel popup = MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupRewardJewel) as UIPopupRewardJewel;
                if(popup)
                {
                    popup.SetData(BONUS_JEWEL_BY_PRESS_CAT, UIPopupRewardJewel.ByWhere.ETC);
                }

                textCurJewel.text = MonoSingleton<PlayerDataManager>.Inst.JewelCount.ToString();
            }
        }
    }

	private void OnPressRestorePurchaseOKButton()
	{
		// Runs only after the player confirms with "Yes" in the restore popup.
		MonoSingleton<IAPManager>.Inst.RestorePurchases();
	}
}

/*
 * Sells the in-app package chosen by PackageIndex. Start fills in the description, jewel count,
 * sale price and original price from the package sheet data and the store product. OnEventPressBuy
 * checks the network, then starts a purchase with success and failure callbacks. SuccessPurchase
 * records the first purchase, applies the package, sends analytics and plays an effect. A
 * coroutine then closes the popup and refreshes the tile collection popup when that one is
 * current.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Purchasing;

public class UIPopupSpecialPack : Popup
{
	public int PackageIndex = 0;
	public Text TextDesc;
	public Text TextOrgPrice;
	public Text TextPrice;
	public Text TextRewardJewel;
	public GameObject ObjBuyEffect;
	public GameObject ObjMainPanel;
	public Text TextDiscount;

	/// <summary>
	/// Set in OnEventPressBuy and read in SuccessPurchase, so a success callback must follow a buy
	/// started from this same popup.
	/// </summary>
	int buyingItemIndex;	// 이 팝업에서 구매를 시도하는 상품인덱스
	/// <summary>
	/// When true, closing reopens the jewel shop. A successful purchase clears it, so the popup
	/// then closes without going back to the shop.
	/// </summary>
	public bool byOpenedJewelShop = false;

	public virtual void Start()
	{
		ObjMainPanel.transform.DOScale(0.2f, 0.5f).From().SetEase(Ease.InOutBack);

		MonoSingleton<LocalizingStringManager>.Inst.SetFont(TextDesc);
		// Package 3's description format takes two arguments, the reward count and the jewel
		// count. Every other package takes only the reward count.
		if (PackageIndex==3)
		{
			TextDesc.text = string.Format(MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("IN_APP_PACKAGE_DESC_" + PackageIndex), MonoSingleton<UIManager>.Inst.inAppPackageData.dicPackageSheetData[PackageIndex].Rewardlist.Length,
			MonoSingleton<UIManager>.Inst.inAppPackageData.dicPackageSheetData[PackageIndex].Jewel);
		}
		else
		{
			TextDesc.text = string.Format(MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("IN_APP_PACKAGE_DESC_" + PackageIndex), MonoSingleton<UIManager>.Inst.inAppPackageData.dicPackageSheetData[PackageIndex].Rewardlist.Length);
		}
		if (TextRewardJewel != null && MonoSingleton<UIManager>.Inst.inAppPackageData.dicPackageSheetData[PackageIndex].Jewel > 0)
			TextRewardJewel.text = "" + MonoSingleton<UIManager>.Inst.inAppPackageData.dicPackageSheetData[PackageIndex].Jewel;

		// Product index = 27 + (PackageIndex - 1). For example, package 1 maps to 27 and package 7
		// maps to 33. OnEventPressBuy uses the same mapping.
		Product product = MonoSingleton<IAPManager>.Inst.GetProduct(27 + (PackageIndex - 1));
		if( product != null )
		{
			// Dividing by 0.5 doubles the localized price. For example, 4.99 is shown as 9.98.
			float originalPrice = (float)product.metadata.localizedPrice / 0.5f;

			if (TextOrgPrice != null)
			{
				TextOrgPrice.text = product.metadata.isoCurrencyCode + " " + originalPrice;

			}

			TextPrice.text = MonoSingleton<IAPManager>.Inst.GetPrettyLocalizedPriceString(product.metadata.localizedPriceString);
		}

		if (TextDiscount != null)
		{
			TextDiscount.text =  "80%";
		}
		
	}

	void Update()
	{
	}

	public void OnEventPressBuy()
	{
		SoundSFX.Play(SFXIndex.Click);


		if (MonoSingleton<IRVManager>.Inst.CurrentNetStatus == NetworkReachability.NotReachable)
		{
			MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupNetworkOffline);
			return;
		}

		buyingItemIndex = (PackageIndex - 1) + 27;
		// The loading indicator appears only when BuyProduct returns true. Both callbacks hide it.
		if (MonoSingleton<IAPManager>.Inst.BuyProduct(buyingItemIndex, SuccessPurchase, OnPurchaseFailed ))
			MonoSingleton<UIManager>.Inst.ShowLoading();

	}

    private void SuccessPurchase(PurchaseEventArgs e = null)
    {
		bool needSendAppsFlyerEvent_FirstPurchase = false;
		// The paid flag is saved before the event is sent, so later purchases are not reported as
		// the first one.
		if( !PlayerPrefsX.GetBool(MonoSingleton<AppEventManager>.Inst.KEY_DID_PLAYER_EVER_PAY, false) )
		{
			// 최초구매.
			needSendAppsFlyerEvent_FirstPurchase = true;
			PlayerPrefsX.SetBool(MonoSingleton<AppEventManager>.Inst.KEY_DID_PLAYER_EVER_PAY, true);
		}
		MonoSingleton<UIManager>.Inst.HideLoading();
		MonoSingleton<UIManager>.Inst.inAppPackageData.BuySuccessPackage(PackageIndex);

		int price = 0;
		// strPriceDollar holds cents. For example, "499" gives 4.99 below. If parsing fails,
		// TryParse leaves price at 0.
		int.TryParse(MonoSingleton<IAPManager>.Inst.strPriceDollar[buyingItemIndex], out price);

		MonoSingleton<AppEventManager>.Inst.SendAppEventPurchases(MonoSingleton<UIManager>.Inst.inAppPackageData.dicPackageSheetData[PackageIndex].Jewel, price / 100f, needSendAppsFlyerEvent_FirstPurchase, 
			(IAPManager.StoreProductType)buyingItemIndex);

		var objEffect = Instantiate(ObjBuyEffect);
		objEffect.transform.SetParent(transform, false);
		objEffect.transform.localPosition = Vector3.zero;
		// The effect is parented under this popup and destroyed after 1.24 s.
		StartCoroutine(waitBuyEffect(objEffect));

		byOpenedJewelShop = false;
    }

	IEnumerator waitBuyEffect(GameObject objEffect)
	{
		MonoSingleton<UIManager>.Inst.DisableEventSystem();
		yield return new WaitForSeconds(1.24f);
		Destroy(objEffect);
		// OnEventClose is virtual, so subclass close logic such as the song pack callback runs
		// here too.
		OnEventClose();
		MonoSingleton<UIManager>.Inst.EnableEventSystem();
		// After this popup closes, if the tile collection popup is current, it is refreshed so the
		// bought tiles show as unlocked.
		if (MonoSingleton<PopupManager>.Inst.CurrentPopupType == PopupType.PopupTileCollection)
		{
			// 바로 잠금타일 해금시켜준다.
			UIPopupTileCollection popup = MonoSingleton<PopupManager>.Inst.CurrentPopup as UIPopupTileCollection;
			popup.Refresh();
		}
		

	}

	// 결제 실패
	public void OnPurchaseFailed(PurchaseFailureReason reason = PurchaseFailureReason.Unknown)
	{
		MonoSingleton<UIManager>.Inst.HideLoading();
   
		if (reason == PurchaseFailureReason.UserCancelled)
		{
			// 사용자가 취소. 
			return;
		}

	}

	public override void OnEventClose()
	{
		base.OnEventClose();

		if (byOpenedJewelShop)
			MonoSingleton<PlayerDataManager>.Inst.OpenJewelShopPopup(false);
	}
}

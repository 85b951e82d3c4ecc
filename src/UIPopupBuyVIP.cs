/*
 * Popup selling IAP product 35, built like the ad-free popup but with a 168-hour countdown from
 * its own PlayerPrefs timestamp. On Start it tweens the panel in, shows the localized price and
 * loads or saves the start time. Every frame it refreshes the remaining time or hides it once
 * expired. A successful purchase records the first payment and calls SetVIP. It then adds 1000
 * jewels and refreshes every UIListMusic in the scene. Finally it reports the purchase, hides the
 * lobby's VIP button and closes the popup.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using System;
using DG.Tweening;

public class UIPopupBuyVIP : Popup
{
    public GameObject ObjMainPanel;
    public Text TextPrice;
    public Text TextRemainTime;

    int startTimeStamp;

    readonly int buyingItemIndex = 35;
    /// <summary>
    /// 168 hours is seven days, or 604,800 seconds.
    /// </summary>
    TimeSpan validTime = new TimeSpan(168, 0, 0);



    public virtual void Start()
    {
        ObjMainPanel.transform.DOScale(0.2f, 0.5f).From().SetEase(Ease.InOutBack);

        // Get Price
        Product product = MonoSingleton<IAPManager>.Inst.GetProduct(buyingItemIndex);
        if (product != null)
        {
            TextPrice.text = MonoSingleton<IAPManager>.Inst.GetPrettyLocalizedPriceString(product.metadata.localizedPriceString);
        }

        LoadRemainTime();
    }

    void LoadRemainTime()
    {
        startTimeStamp = PlayerPrefs.GetInt("VIPPopupStartTimeStamp", 0);
        // A zero start time means none is saved, so the current time is stored once and reused
        // later.
        if (startTimeStamp == 0)
        {
            startTimeStamp = Utils.ConvertToTimestamp(DateTime.Now);
            PlayerPrefs.SetInt("VIPPopupStartTimeStamp", startTimeStamp);
        }
    }

    void UpdateRemainTime()
    {
        DateTime validDate = Utils.UnixTimeStampToDateTime(startTimeStamp);
        if ((DateTime.Now - validDate) < validTime)
        {
            TextRemainTime.transform.parent.gameObject.SetActive(true);
            // Passes the seconds left: opened one day ago gives 604,800 - 86,400 = 518,400.
            TextRemainTime.text = Utils.GetTimeFormatToHour((int)validTime.TotalSeconds - (int)((DateTime.Now - validDate).TotalSeconds));
        }
        else
        {
            TextRemainTime.transform.parent.gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        UpdateRemainTime();
    }

    public void OnEventPressBuy()
    {
        SoundSFX.Play(SFXIndex.Click);

        if(MonoSingleton<IRVManager>.Inst.CurrentNetStatus == NetworkReachability.NotReachable)
        {
            MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupNetworkOffline);
        }
        else if (MonoSingleton<IAPManager>.Inst.BuyProduct(buyingItemIndex, SuccessPurchase, OnPurchaseFailed))
        {
            MonoSingleton<UIManager>.Inst.ShowLoading();
        }
    }

    void SuccessPurchase(PurchaseEventArgs e = null)
    {
        bool isFirst = false;
        // The first-payment flag is read before it is set, so only the first paid purchase reports
        // isFirst as true.
        if (!PlayerPrefsX.GetBool(MonoSingleton<AppEventManager>.Inst.KEY_DID_PLAYER_EVER_PAY, false))
        {
            isFirst = true;
            PlayerPrefsX.SetBool(MonoSingleton<AppEventManager>.Inst.KEY_DID_PLAYER_EVER_PAY, true);
        }

        MonoSingleton<UIManager>.Inst.HideLoading();
        MonoSingleton<PlayerDataManager>.Inst.SetVIP();
        MonoSingleton<PlayerDataManager>.Inst.IncreaseJewel(1000, AppEventManager.EarnedBy.ETC);

        var listMusics = FindObjectsOfType<UIListMusic>();

        if (listMusics != null)
        {
            for (int i = 0; i < listMusics.Length; i++)
            {
                // Refreshes lists already on screen; the static flag below marks the like-music
                // data as changed for lists that check it later.
                listMusics[i].Refresh();
            }
        }
        UIListMusic.likeMusicDirtyChanged = true;

        var price = 0;
        // Parsed as an integer and divided by 100, so "999" reports 9.99; a failed parse reports
        // 0.
        int.TryParse(MonoSingleton<IAPManager>.Inst.strPriceDollar[buyingItemIndex], out price);
        AppEventManager.Inst.SendAppEventPurchases(0, price / 100f, isFirst, (IAPManager.StoreProductType)buyingItemIndex);

        SceneLobby lobbyScene = MonoSingleton<SceneControlManager>.Inst.CurrentScene as SceneLobby;
        if (lobbyScene)
        {
            lobbyScene.uiLobby.objBuyVIPPackageButton.SetActive(false);
        }

        OnEventClose();
    }

    public void OnPurchaseFailed(PurchaseFailureReason reason = PurchaseFailureReason.Unknown)
    {
        // Only hides loading; a cancelled and a failed purchase are handled the same way.
        MonoSingleton<UIManager>.Inst.HideLoading();
        if (reason == PurchaseFailureReason.UserCancelled)
        {
            // Cance
        }
        else
        {
            // Fail

        }
    }
}

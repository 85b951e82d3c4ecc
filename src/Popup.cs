using System;
using UnityEngine;

public enum PopupType
{
    None = 0,
    PopupBuyAdFree,
    PopupBuyPeriodEventPackChristmas,
    PopupBuyVIPPackage,
    PopupContinueGame,
    PopupCredit,
    PopupDailyBonus,
    PopupDailyQuest,
    PopupGameResult,
    PopupJewelShopDiscount,
    PopupKoreaThanksGivingDayReward,
    PopupNetworkOffline,
    PopupNewSong,
    PopupRewardJewel,
    PopupShareWithFriends,
    PopupTileCollection,
    PopupTutorial,
    // InAppPackageData opens the packs by number: 17 + (package index - 1).
    PopupSpecialPack_1 = 17,
    PopupSpecialPack_2 = 18,
    PopupSpecialPack_3 = 19,
    PopupSpecialPack_4 = 20,
    PopupSpecialPack_5 = 21,
    PopupSpecialPack_6 = 22,
    PopupSpecialPack_7 = 23,
    PopupGDPR,
    PopupCrossPromotion2,
    PopupRewardAd,
    PopupInterstitialAd
}

/// <summary>
/// Base of every popup. PopupManager hands it the callbacks given to Open: OnEventOK runs the ok
/// callback, OnEventClose takes the popup off the stack, destroys it and runs the close callback.
/// </summary>
public class Popup : MonoBehaviour
{
    public PopupType popupType { get; private set; }

    private Action actionOK;
    private Action actionCancel;
    private Action actionClose;

    public void SetEvents(PopupType type, Action ok, Action cancel, Action close)
    {
        popupType = type;
        actionOK = ok;
        actionCancel = cancel;
        actionClose = close;
    }

    public void OnEventOK()
    {
        if (actionOK != null)
        {
            actionOK();
        }
    }

    public void OnEventCancel()
    {
        if (actionCancel != null)
        {
            actionCancel();
        }
    }

    public virtual void OnEventClose()
    {
        MonoSingleton<PopupManager>.Inst.Remove(this);
        Destroy(gameObject);

        if (actionClose != null)
        {
            actionClose();
        }
    }
}

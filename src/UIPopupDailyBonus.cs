/*
 * Daily bonus popup. Start reads how many claims are left today, shows a free claim button for the
 * first and an ad button with the remaining count otherwise, and picks the jewel amount from the
 * reward table by position. Claiming, or finishing the ad, records the bonus, closes the popup and
 * opens the jewel reward popup with that amount.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIPopupDailyBonus : Popup
{
    public GameObject ObjMainPanel;

    public Text TextRewardJewelCount;
    public GameObject ObjButtonClaim;
    public GameObject ObjButtonViewAD;
    public GameObject ObjCloseButton;    
    public Text TextRemainADCount;

    private int rewardJewelCount;

	private void Start ()
    {
        // The remaining count is raised to at least 1 so the table index below stays inside the
        // array even when nothing is left.
        int remainCount = Mathf.Max(1, MonoSingleton<PlayerDataManager>.Inst.GetDailyBonusRemainCount());

        // A full remaining count means nothing has been claimed yet, so that claim is free; later
        // claims need an ad, and the close button appears.
        if (remainCount == MonoSingleton<PlayerDataManager>.Inst.dailyBonusRewardJewelCounts.Length)
        {
            ObjButtonClaim.SetActive(true);
            ObjButtonViewAD.SetActive(false);
            ObjCloseButton.SetActive(false);
        }
        else
        {
            ObjButtonClaim.SetActive(false);
            ObjButtonViewAD.SetActive(true);
            ObjCloseButton.SetActive(true);

            TextRemainADCount.text = remainCount.ToString();
            //Appsflyer 에 이벤트 전송
            MonoSingleton<AppEventManager>.Inst.SendAppsFlyerEventRewardADPrompt(AppEventManager.AdPlacement.Daily_Bonus);
        }

        // Claims are taken from the front of the table: with five entries, 5 remaining reads index
        // 0 and 1 remaining reads index 4.
        rewardJewelCount = MonoSingleton<PlayerDataManager>.Inst.dailyBonusRewardJewelCounts[MonoSingleton<PlayerDataManager>.Inst.dailyBonusRewardJewelCounts.Length - remainCount];
        TextRewardJewelCount.text = "+" + rewardJewelCount;

        // From() makes the panel grow from 0.4 scale to its set scale over 0.4 seconds, with an
        // overshoot.
        ObjMainPanel.transform.DOScale(0.4f, 0.4f).From().SetEase(Ease.OutBack);
    }
	
    public void OnPressCloseButtonByUser()
    {
        SoundSFX.Play(SFXIndex.Click);
        OnEventClose();
    }

    public void OnPressClaim()
    {
        SoundSFX.Play(SFXIndex.Click);

        MonoSingleton<PlayerDataManager>.Inst.RecvDailyBonus();

        OnEventClose();

        UIPopupRewardJewel popupRewardJewel = MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupRewardJewel) as UIPopupRewardJewel;
        if (popupRewardJewel)
        {
            popupRewardJewel.SetData(rewardJewelCount, UIPopupRewardJewel.ByWhere.DailyBonus);
        }
    }

    private void OnRewardedByAD()
    {
        MonoSingleton<PlayerDataManager>.Inst.RecvDailyBonus();

        OnEventClose();

        // Only the ad path also tells the in-app package data that jewels were rewarded for
        // watching an ad.
        MonoSingleton<UIManager>.Inst.inAppPackageData.OnEventRewardJewelByWatchAD();

        UIPopupRewardJewel popupRewardJewel = MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupRewardJewel) as UIPopupRewardJewel;
        if (popupRewardJewel)
        {
            popupRewardJewel.SetData(rewardJewelCount, UIPopupRewardJewel.ByWhere.DailyBonus);
        }
    }

    public void OnPressViewAD()
    {
        MonoSingleton<AdNetworkManager>.Inst.ShowRewardVideoAd(AppEventManager.AdPlacement.Daily_Bonus,
            () => OnRewardedByAD());
    }
}

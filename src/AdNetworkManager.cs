using System;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// Banner, interstitial and rewarded ads. No ad network is joined: the game's own popups stand in
/// for the ads (PopupRewardAd for a rewarded video, PopupInterstitialAd for an interstitial), and
/// the ad events are sent as the ads are requested, shown and finished.
/// </summary>
public class AdNetworkManager : MonoSingleton<AdNetworkManager>
{
    private readonly string KEY_AD_FREE = "AdFree";
    private readonly float INTERSTITIAL_LOAD_TIME = 1f;

    public bool AdFree { get; private set; }
    public bool IsBannerShown { get; private set; }

    private bool isInterstitialReady;
    private bool isInterstitialLoading;

    public override void Awake()
    {
        base.Awake();
        AdFree = ObscuredPrefs.GetBool(KEY_AD_FREE, false);
    }

    void Start()
    {
        RequestInterstitial();
    }

    public void SetAdFree()
    {
        AdFree = true;
        ObscuredPrefs.SetBool(KEY_AD_FREE, true);
        HideBanner();
    }

    public void ShowBanner()
    {
        if (AdFree)
        {
            return;
        }

        IsBannerShown = true;
        Debug.Log("Banner ad shown");
    }

    public void HideBanner()
    {
        IsBannerShown = false;
    }

    #region Interstitial
    public bool IsInterstitialReady()
    {
        return isInterstitialReady;
    }

    /// <summary>
    /// Loading takes a moment and fails while offline; a failed load leaves the ad not ready.
    /// </summary>
    public void RequestInterstitial()
    {
        if (!isInterstitialReady && !isInterstitialLoading)
        {
            StartCoroutine(LoadInterstitial());
        }
    }

    IEnumerator LoadInterstitial()
    {
        isInterstitialLoading = true;
        yield return new WaitForSeconds(INTERSTITIAL_LOAD_TIME);
        isInterstitialLoading = false;
        isInterstitialReady = Application.internetReachability != NetworkReachability.NotReachable;
    }

    public void ShowInterstitial()
    {
        if (!isInterstitialReady)
        {
            return;
        }

        isInterstitialReady = false;
        MonoSingleton<AppEventManager>.Inst.SendAppEventAdInterstitialWatchingStarted();
        MonoSingleton<AppEventManager>.Inst.SendAppEventInitialLaunchFunnel((int)AppEventManager.InitialLaunchFunnelSteps._97InterstitialPlayed, ++AppEventManager.m_TempBox.interstitialPlayCount);
        MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupInterstitialAd, null, null, OnInterstitialClosed);
    }

    void OnInterstitialClosed()
    {
        MonoSingleton<AppEventManager>.Inst.SendAppEventAdInterstitialWatchingCompleted();
        MonoSingleton<AppEventManager>.Inst.SendAppsFlyerEventInterstitalADExit(AppEventManager.InterstitialADPlcacement.GameResult);
        RequestInterstitial();
    }
    #endregion

    #region Reward
    /// <summary>
    /// Shows the reward ad; closing it after its countdown runs onReward, closing it earlier or
    /// having no network runs onFail.
    /// </summary>
    public void ShowRewardVideoAd(AppEventManager.AdPlacement placement, Action onReward, Action onFail = null)
    {
        MonoSingleton<AppEventManager>.Inst.SendAppsFlyerEventRewardADRequest(placement);

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            if (onFail != null)
            {
                onFail();
            }
            return;
        }

        MonoSingleton<AppEventManager>.Inst.SendAppsFlyerEventRewardADInitiated(placement);

        UIPopupRewardAd popup = null;
        popup = MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupRewardAd, null, null, () =>
        {
            if (popup.btnClose.activeSelf)
            {
                OnRewardAdCompleted(placement, onReward);
            }
            else if (onFail != null)
            {
                onFail();
            }
        }) as UIPopupRewardAd;
    }

    void OnRewardAdCompleted(AppEventManager.AdPlacement placement, Action onReward)
    {
        PlayerPrefsX.SetInt(MonoSingleton<AppEventManager>.Inst.KEY_PLAYER_TOTAL_REWARD_AD_COUNT, ++AppEventManager.m_TempBox.RewardAdCount);
        PlayerPrefsX.SetBool(MonoSingleton<AppEventManager>.Inst.KEY_DID_PLAYER_EVER_WATCH_REWARD_AD, true);

        MonoSingleton<AppEventManager>.Inst.SendAppsFlyerEventRewardADCompleted(placement);
        MonoSingleton<AppEventManager>.Inst.SendAppEventAdRewardWatchingCompleted(placement);

        if (onReward != null)
        {
            onReward();
        }
    }
    #endregion
}

/*
 * Runs the continue offer shown when a play ends. Start picks the revive buttons, fills in either
 * the score to the next tier with star or crown icons or the gap to the best score, and sets the
 * jewel price from the retry count. Meanwhile a coroutine counts down from forceQuitTime, and when
 * it runs out the player goes to the lobby. The free, ad and jewel paths all end in Revive, and
 * the countdown stops while an ad, offline notice or jewel shop is up. DecreaseTime callbacks
 * restart it from full, and adRewardReachedStep records how far the ad flow got so each close can
 * report it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UIPopupContinueGame : Popup
{
    public Image imgGaugeTime;
    public Text textRemainTime;
    
    public Text textRemainScoreByNextTier;
    public GridLayoutGroup gridLayout;

    public GameObject objReviveNowDesc;
    public GameObject objNewBest;

    public Text textPriceOfRevive;
    [Header("Buttons")]
    public GameObject objReviveForAdButton;
    public GameObject objReviveForJewel;
    public GameObject objReviveForFree;

    private Coroutine decreaseTime;

    private AppEventManager.AdRewardReachedStep adRewardReachedStep;

    /// <summary>
    /// Length of the countdown in seconds, and also the divisor for the gauge fill, so the gauge
    /// starts full.
    /// </summary>
    private float forceQuitTime = 8f;

    public GameObject[] ObjTierStar = new GameObject[3];
    public GameObject[] ObjTierCrown = new GameObject[3];

    /// <summary>
    /// The jewel cost actually charged: Start overwrites it from basePriceOfRevive and the retry
    /// count, and both the price label and OnPressButtonReviveForJewel read it.
    /// </summary>
    private int priceOfRevive = 5;
    private int basePriceOfRevive = 5;

    private void Start()
    {
        MonoSingleton<AppEventManager>.Inst.SendAppEventInitialLaunchFunnel((int)AppEventManager.InitialLaunchFunnelSteps._06FirstPlayFinished, -1, "N/A", -1);

        // Starts the ad funnel at its first step, so a close without any button press still
        // reports that the popup was seen.
        adRewardReachedStep = AppEventManager.AdRewardReachedStep.Popup_Opened;
        DecreaseTime();
        objReviveNowDesc.SetActive(false);

        // All crowns and stars start hidden, and only the ones for the next tier are turned back
        // on below.
        foreach(GameObject crown in ObjTierCrown)
        {
            crown.SetActive(false);
        }

        foreach(GameObject star in ObjTierStar)
        {
            star.SetActive(false);
        }

        // A free revive is offered only when tier is -1 and no retry has been used. Otherwise only
        // the free button is hidden, and the ad and jewel buttons keep whatever state the scene
        // gives them.
        if(MonoSingleton<GameManager>.Inst.tier == -1 && MonoSingleton<GameManager>.Inst.retryCount == 0)
        {
            objReviveForFree.SetActive(true);
            objReviveForAdButton.SetActive(false);
            objReviveForJewel.SetActive(false);
        }
        else
        {
            objReviveForFree.SetActive(false);
            //Appsflyer 에 이벤트 전송
            MonoSingleton<AppEventManager>.Inst.SendAppsFlyerEventRewardADPrompt(AppEventManager.AdPlacement.Continue);
        }

        // The next tier is clamped to 0..5 to stay inside the score table: tier -1 gives 0, tier 2
        // gives 3, and tier 5 stays 5. needMoreScore is that tier's threshold minus orgScore.
        int targetTier = Mathf.Clamp(MonoSingleton<GameManager>.Inst.tier + 1, 0, 5);
        int needMoreScore = MonoSingleton<SongParser>.Inst.listScoreByEachTier[targetTier] - MonoSingleton<GameManager>.Inst.orgScore;

        if(needMoreScore > 0)
        {
            MonoSingleton<LocalizingStringManager>.Inst.SetFont(textRemainScoreByNextTier);
            textRemainScoreByNextTier.text = string.Format(MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("POPUP_GAME_CONTINUE_NEED_SCORE"), needMoreScore);

            // Targets 0 to 2 light stars and 3 to 5 light crowns, each with its own cell size. The
            // else-if bound always holds because the clamp keeps targetTier at 5 or below.
            if (targetTier < 3)
            {
                gridLayout.cellSize = new Vector2(130f, 123f);

                for(int i = 0; i < ObjTierStar.Length; ++i)
                {
                    // Stars up to and including the target light up, so target 1 shows two stars.
                    if(i <= targetTier)
                        ObjTierStar[i].SetActive(true);
                }
            }
            else if(targetTier < 6)
            {
                gridLayout.cellSize = new Vector2(143f, 115f);
                for (int i = 0; i < ObjTierCrown.Length; ++i)
                {
                    // targetTier % 3 maps targets 3, 4, 5 to 0, 1, 2, so target 4 shows two
                    // crowns.
                    if (i <= targetTier % 3)
                        ObjTierCrown[i].SetActive(true);
                }
            }
        }
        else
        {
            // Once the next tier is reached, the hint switches to the song's best score. Beating
            // it hides the hint row and shows the revive-now text; otherwise the gap is shown with
            // the new-best marker, e.g. best 1000 and score 800 shows 200.
            if(MonoSingleton<GameManager>.Inst.curScore > MonoSingleton<SongParser>.Inst.curMusic.HighestScore)
            {
                textRemainScoreByNextTier.transform.parent.gameObject.SetActive(false);
                objReviveNowDesc.SetActive(true);
            }
            else
            {
                MonoSingleton<LocalizingStringManager>.Inst.SetFont(textRemainScoreByNextTier);
                textRemainScoreByNextTier.text = string.Format(MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("POPUP_GAME_CONTINUE_NEED_SCORE"), MonoSingleton<SongParser>.Inst.curMusic.HighestScore - MonoSingleton<GameManager>.Inst.curScore);
                objNewBest.SetActive(true);
            }
        }

        // The price doubles per retry from the base, capped at 160: retries 0, 1, 2 cost 5, 10,
        // 20, and from retry 5 on it stays 160.
        priceOfRevive = Mathf.Min(160, basePriceOfRevive * (int)Mathf.Pow(2, MonoSingleton<GameManager>.Inst.retryCount));
        textPriceOfRevive.text = "x" + priceOfRevive.ToString();
    }

    private void DecreaseTime()
    {
        // Unity's overloaded null check is false once the component is destroyed, and then no
        // coroutine is started. DecreaseTime is also handed to other popups as a callback.
        if (this != null)
        {
            decreaseTime = StartCoroutine(processDecreaseTime());
        }
    }

    IEnumerator processDecreaseTime()
    {
        // Each run starts from the full time, so a restart after an ad, offline notice or shop
        // gives a full countdown again.
        float remainTime = forceQuitTime;

        while (remainTime > 0f)
        {
            remainTime -= Time.deltaTime;
            imgGaugeTime.fillAmount = remainTime / forceQuitTime;
            // Truncating and adding one shows a rounded-up second: 7.3 left shows 8, and 0.2 shows
            // 1.
            textRemainTime.text = "" + ((int)remainTime + 1);

            yield return null;
        }

        // Reaching zero takes the same path as pressing the lobby button.
        OnPressButtonGotoLobby();
    }

    public void OnPressButtonGotoLobby()
    {
        // Closes first so the ad conversion report is sent, then opens the result popup with the
        // current game values, calls CheckInterstitalAD and finally loads the lobby.
        OnEventClose();
        UIPopupGameResult popupGameResult = MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupGameResult) as UIPopupGameResult;
        popupGameResult.SetData(MonoSingleton<GameManager>.Inst.tier, MonoSingleton<GameManager>.Inst.curScore, MonoSingleton<GameManager>.Inst.savedJewel, (int)MonoSingleton<GameManager>.Inst.curBPM, MonoSingleton<GameManager>.Inst.retryCount, MonoSingleton<GameManager>.Inst.gameMode);
        MonoSingleton<PlayerDataManager>.Inst.CheckInterstitalAD();
        MonoSingleton<SceneControlManager>.Inst.LoadScene(SceneType.Lobby, SceneChangeEffect.None, Color.clear);
    }

    public void OnPressButtonReviveForAD()
    {
        SoundSFX.Play(SFXIndex.Click);

        // The countdown pauses while the ad or the offline notice is up.
        if (decreaseTime != null)
        {
            StopCoroutine(decreaseTime);
        }

        if (MonoSingleton<IRVManager>.Inst.CurrentNetStatus == NetworkReachability.NotReachable)
        {
            // When offline, DecreaseTime is handed to the offline popup as its callback to restart
            // the countdown.
            MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupNetworkOffline, null, null, DecreaseTime);
        }
        else
        {
            // Marks the click before the ad shows, so any later close reports that the ad button
            // was reached.
            adRewardReachedStep = AppEventManager.AdRewardReachedStep.Clicked_ADWatching_Button;

            // The first callback revives; the second restarts the countdown.
            MonoSingleton<AdNetworkManager>.Inst.ShowRewardVideoAd(AppEventManager.AdPlacement.Continue,
                            () =>
                            {
                                Revive(isReviveForAd: true);
                            }
                            ,
                            () => DecreaseTime());
        }
    }


    public void OnPressButtonReviveForJewel()
    {
        SoundSFX.Play(SFXIndex.Click);

        // DecreaseJewel returns whether the jewels were taken. On success the jewel effect runs as
        // a coroutine on GameManager rather than on this popup, and the player revives.
        if (MonoSingleton<PlayerDataManager>.Inst.DecreaseJewel(priceOfRevive, AppEventManager.Category.Continue))
        {
            SoundSFX.Play(SFXIndex.UseJewelInGame);
            MonoSingleton<GameManager>.Inst.StartCoroutine(MonoSingleton<GameManager>.Inst.PlayEffectDecreaseJewel());
            Revive(isReviveForAd: false);
        }
        else
        {
            // When jewels are short, the reason is recorded, the shop opens with DecreaseTime as
            // its callback, and the countdown is stopped.
            AppEventManager.m_TempBox.jewelCategory = AppEventManager.NeededJewelsForWhat.Continue;
            MonoSingleton<PlayerDataManager>.Inst.OpenJewelShopPopup(true, () => DecreaseTime());

            if (decreaseTime != null)
            {
                StopCoroutine(decreaseTime);
            }
        }
    }

    public void OnPressOneTimeFree()
    {
        SoundSFX.Play(SFXIndex.Click);
        Revive(isReviveForAd: false, isReviveForFree: true);
    }

    private void Revive(bool isReviveForAd, bool isReviveForFree = false)
    {
        // Order matters: OK is signalled, the continue event is logged, and the step is set to
        // Completed before OnEventClose sends the conversion report.
        OnEventOK();

        // The payment label is AD, Free or Jewel; only a jewel revive reports priceOfRevive, and
        // the others report 0.
        MonoSingleton<AppEventManager>.Inst.SendAppEventGameContinued(MonoSingleton<GameManager>.Inst.tier, (int)MonoSingleton<GameManager>.Inst.curBPM, MonoSingleton<GameManager>.Inst.retryCount,
            isReviveForAd ? "AD" : isReviveForFree ? "Free" : "Jewel", isReviveForAd || isReviveForFree ? 0 : priceOfRevive, MonoSingleton<SongParser>.Inst.curMusic.musicTitle, MonoSingleton<SongParser>.Inst.curMusic.index);

        if (isReviveForAd)
            adRewardReachedStep = AppEventManager.AdRewardReachedStep.Completed;

        OnEventClose();

        // Only an ad revive sets the in-game ad flag, after the popup has closed.
        if (isReviveForAd)
            MonoSingleton<UIManager>.Inst.WatchedADInGamePlay = true;
    }

    /// <summary>
    /// Every close, whether from a revive, the lobby button or the timeout, sends the ad conversion
    /// report with the step reached so far.
    /// </summary>
    public override void OnEventClose()
    {
        base.OnEventClose();
        MonoSingleton<AppEventManager>.Inst.SendAppEventAdRewardConversionRate(AppEventManager.AdPlacement.Continue, adRewardReachedStep);
    }
}

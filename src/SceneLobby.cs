/*
 * Opens popups, plays sounds, and sends ad and analytics calls each time the lobby is shown,
 * choosing what to do by the previous scene. A return from the game logs a funnel step and runs
 * seasonal checks on the second lobby show only. Any other origin plays the lobby sound, opens the
 * daily popups and shows the banner. The static counter and flag outlive the scene instance.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using UnityEngine;

public class SceneLobby : SceneClass
{
    public UILobby uiLobby;
    /// <summary>
    /// Static, so it survives scene reloads. It is set below when the app version changes and is
    /// never cleared here.
    /// </summary>
    public static bool OpenPopupUpdatedSong = false;

    private readonly string KEY_GDPR_NOTICE = "GDPRNotice";

    /// <summary>
    /// Counts lobby shows across scene instances. The checks read it before the increment at the
    /// end of OnSceneShow.
    /// </summary>
    private static int sceneLoadCount = 0;

    public void Start()
    {
    }

    public override void OnSceneHideStart()
    {
        base.OnSceneHideStart();
    }

    public override IEnumerator OnSceneShow()
    {
        // The popup reappears on each show until its callback CheckGDPRNotice stores 1.
        if (PlayerPrefsX.GetInt(KEY_GDPR_NOTICE, 0) == 0)
        {
            MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupGDPR, null, null, CheckGDPRNotice);
        }

        if(MonoSingleton<SceneControlManager>.Inst.OldSceneType == SceneType.FirstLoad)
        {
            string prevAppVersion = PlayerPrefs.GetString("PrevAppVersion", string.Empty);
            // Example: a stored "1.0" and a config of "1.1" set the flag. The current version is
            // then saved, so the next launch compares against it.
            if (prevAppVersion == string.Empty || prevAppVersion != GlobalSetting.ConfigData.AppVersion)
                OpenPopupUpdatedSong = true;

            PlayerPrefs.SetString("PrevAppVersion", GlobalSetting.ConfigData.AppVersion);
        }

        if (MonoSingleton<SceneControlManager>.Inst.OldSceneType == SceneType.Game)
        {
            MonoSingleton<AppEventManager>.Inst.SendAppEventInitialLaunchFunnel((int)AppEventManager.InitialLaunchFunnelSteps._07BackToLobby);

            // A count of 1 means one earlier show, for example FirstLoad into the lobby (0 to 1)
            // followed by game back to lobby. These checks run only on that return.
            if (sceneLoadCount == 1)
            {
                MonoSingleton<PlayerDataManager>.Inst.CheckKorThanksGivingDayPopup();

                if (UIManager.GetCurrentPeriodEvent() == PeriodEvent.Christmas && !PlayerDataManager.AlreadyBuyPeriodEventPack(PeriodEvent.Christmas))
                {
                    MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupBuyPeriodEventPackChristmas);
                }
            }
        }
        else //게임 씬에서 로비씬으로 들어왔을때는 체크 안함
        {
            MonoSingleton<AppEventManager>.Inst.SendAppEventInitialLaunchFunnel((int)AppEventManager.InitialLaunchFunnelSteps._02FirstGameScreenIsDisplayed);

            if (UIManager.GetCurrentPeriodEvent() == PeriodEvent.Christmas)
                SoundSFX.Play(SFXIndex.LobbySignalChristmas);
            else
                SoundSFX.Play(SFXIndex.LobbySignal);

            if (!MonoSingleton<UIManager>.Inst.CheckNewSongUpdated())
                MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupDailyQuest);

            if (MonoSingleton<PlayerDataManager>.Inst.GetDailyBonusRemainCount() > 0)
                MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupDailyBonus);

            if (UIManager.GetCurrentPeriodEvent() == PeriodEvent.Christmas && !PlayerDataManager.AlreadyBuyPeriodEventPack(PeriodEvent.Christmas))
            {
                MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupBuyPeriodEventPackChristmas);
            }

            MonoSingleton<AdNetworkManager>.Inst.ShowBanner();
        }

        sceneLoadCount++;
        MonoSingleton<AppEventManager>.Inst.SendAppsFlyerEventRewardADPrompt(AppEventManager.AdPlacement.Song_Unlock);
        return base.OnSceneShow();
    }
    private void CheckGDPRNotice()
    {
        PlayerPrefsX.SetInt(KEY_GDPR_NOTICE, 1);
    }
}

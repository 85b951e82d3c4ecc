/*
 * Handles app-wide UI concerns: the Android back key, a modal loading overlay, app pause and
 * resume, turning input off and on, a new-song popup, a jewel pickup effect and friend sharing. It
 * also decides the seasonal period event from the local clock. On pause it saves prefs and pauses
 * an active game, and on resume a long absence clears PlayerDataManager.IsFirstSession.
 * WatchedADInGamePlay is read by PlayerDataManager.CheckInterstitalAD.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using CodeStage.AntiCheat.ObscuredTypes;
using CodeStage.AntiCheat.Detectors;
using DG.Tweening;
using System;


/// <summary>
/// The member names also form ObscuredPrefs keys for period pack purchases, so renaming a member
/// changes its key.
/// </summary>
public enum PeriodEvent
{
    None = 0,
    IndependenceDay,
    Christmas
}

public class UIManager : MonoSingleton<UIManager>
{
    #region modal
    private bool IsModalLoading = false;
    public UIModalLoading modalLoading;
    #endregion

    #region app pause
    private bool IsAppPause = false;
    private System.DateTime appPauseLastTime = System.DateTime.UtcNow;
    public bool IsEnableFirebaseFeature = false;
    public bool WatchedADInGamePlay = false;
    #endregion

    #region GetJewel Effect
    public InAppPackageData inAppPackageData = new InAppPackageData();
    public GameObject PrefabGetJewelEffect;
    #endregion
    public static PeriodEvent GetCurrentPeriodEvent()
    {
        // Only the Christmas window is checked, so IndependenceDay is never returned. The window
        // runs from Dec 11 00:00 up to but not including Dec 31 00:00 in local time, so Dec 30
        // 23:00 is inside and Dec 31 is not.
        DateTime currentLocalTime = DateTime.Now;
        Debug.Log(string.Format("start : {0}, end : {1}", GetPeriodStartDateTime(PeriodEvent.Christmas), GetPeriodEndDateTime(PeriodEvent.Christmas)));
        if (currentLocalTime >= GetPeriodStartDateTime(PeriodEvent.Christmas) && currentLocalTime < GetPeriodEndDateTime(PeriodEvent.Christmas))
            return PeriodEvent.Christmas;

        return PeriodEvent.None;
    }

    public static System.DateTime GetPeriodStartDateTime(PeriodEvent p)
    {
        if (p == PeriodEvent.Christmas)
            return new DateTime(DateTime.Now.Year, 12, 11);

        // For any event other than Christmas, start and end both return the current time, which
        // gives an empty window.
        return DateTime.Now;
    }

    public static System.DateTime GetPeriodEndDateTime(PeriodEvent p)
    {
        if (p == PeriodEvent.Christmas)
        {
            DateTime endDateTime = new DateTime(DateTime.Now.Year, 12, 30);
            // Adding a day makes the exclusive end cover all of Dec 30.
            return endDateTime.AddDays(1);
        }

        return DateTime.Now;
    }

    void Start()
    {
        inAppPackageData.Init();
    }

    void Update()
    {
        // Back key handling exists only on Android. With a popup open, the continue-game popup is
        // sent to the lobby instead of being closed, and any other popup closes. With no popup
        // open, the app exits only from the lobby and never during a scene load.
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                if (MonoSingleton<PopupManager>.Inst.CurrentPopupType != PopupType.None && MonoSingleton<PopupManager>.Inst.CurrentPopup !=null)
                {
                    //팝업 닫기
                    if (MonoSingleton<PopupManager>.Inst.CurrentPopupType == PopupType.PopupContinueGame)
                    {
                        UIPopupContinueGame popupRevive = MonoSingleton<PopupManager>.Inst.CurrentPopup as UIPopupContinueGame;
                        if (popupRevive)
                        {
                            popupRevive.OnPressButtonGotoLobby();
                        }
                    }
                    else
                    { 
                        MonoSingleton<PopupManager>.Inst.CurrentPopup.OnEventClose();
                    }
                }
                else
                {
                    if (!MonoSingleton<SceneControlManager>.Inst.IsLoadingScene)
                    {
                        if (MonoSingleton<SceneControlManager>.Inst.CurrentSceneType == SceneType.Lobby)
                        {
                            LongClass.mInstance.on_app_exit();
                        }
                    }
                }
            }
        }
    }

    public void ShowLoading()
    {
        // The flag makes repeated show or hide calls fade only once.
        if (!IsModalLoading)
        {
            IsModalLoading = true;
            modalLoading.FadeIn();
        }
    }

    public void HideLoading()
    {
        if (IsModalLoading)
        {
            IsModalLoading = false;
            modalLoading.FadeOut();
        }
    }

    void OnApplicationPause(bool pause)
    {
        if(pause)
        {
            IsAppPause = true;
            appPauseLastTime = System.DateTime.UtcNow;
            // Prefs are saved on pause, because the app may be killed while it is in the
            // background.
            PlayerPrefsX.Save();
            if (MonoSingleton<SceneControlManager>.Inst.CurrentSceneType == SceneType.Game && MonoSingleton<GameManager>.Inst.isPlaying)
            {
                MonoSingleton<GameManager>.Inst.PauseGame();
            }
        }
        else
        {
            if (IsAppPause)
            {
                IsAppPause = false;
                System.TimeSpan pauseTime = System.DateTime.UtcNow - appPauseLastTime;
                // A pause of at least SessionTimeMinute, 30 minutes, ends the first session: 45
                // minutes away clears IsFirstSession, while 10 minutes keeps it.
                if (pauseTime.TotalMinutes >= MonoSingleton<PlayerDataManager>.Inst.SessionTimeMinute)
                {
                    MonoSingleton<PlayerDataManager>.Inst.IsFirstSession = false;
                }
            }
        }
    }

    void OnApplicationQuit()
    {
        PlayerPrefsX.Save();
    }

    //이벤트 시스템 비활성화
    public void DisableEventSystem()
    {
        // The disabled EventSystem is remembered so EnableEventSystem can turn that same one back
        // on; if this found none, EnableEventSystem does nothing.
        if (EventSystem.current)
        {
            currentEventSystem = EventSystem.current;
            EventSystem.current.enabled = false;
        }
    }
    //이벤트 시스템 재활성화
    EventSystem currentEventSystem = null;
    public void EnableEventSystem()
    {
        if (currentEventSystem)
        {
            currentEventSystem.enabled = true;
        }
    }

    public bool CheckNewSongUpdated()
    {
        // Runs only when the lobby asks for it and the song count has grown past the stored count.
        // The count is saved and the request cleared before the tag check, so growth without a Tag
        // 1 song returns false and is not reported later; the popup opens once, for the first Tag
        // 1 song.
        if (SceneLobby.OpenPopupUpdatedSong)
        {
            if (PlayerPrefs.GetInt("PrevSongCount", 0) < MonoSingleton<SongData>.Inst.dicMusic.Count)
            {
                PlayerPrefs.SetInt("PrevSongCount", MonoSingleton<SongData>.Inst.dicMusic.Count);
                SceneLobby.OpenPopupUpdatedSong = false;

                foreach (Music music in MonoSingleton<SongData>.Inst.dicMusic.Values)
                {
                    if (music.Tag == 1)
                    {
                        MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupNewSong); 
                        return true;
                    }
                }
            }
        }
        return false;
    }

    #region GetJewelEffect
    public void ShowGetJewelEffect(Transform parent, Vector3 localPosition)
    {
        GameObject jewelEffect = GameObject.Instantiate(PrefabGetJewelEffect);
        if (jewelEffect)
        {
            // Passing false keeps the prefab's local values, so localPosition is relative to
            // parent; the effect is destroyed after half a second.
            jewelEffect.transform.SetParent(parent, false);
            jewelEffect.transform.localPosition =  localPosition;
            Destroy(jewelEffect, 0.5f);
        }
    }
    #endregion

    #region Sharewith friends
    public void OnShareWithFriends()
    {
        string url = "https://invite.example/share";
        // The share quest is counted when the share sheet opens, whether or not anything is sent.
        MonoSingleton<QuestManager>.Inst.ClearQuest(QuestClearType.SHARE_WITH_FRIENDS, 1); // 친구 초대하기
        NativeShare.ShareText(url, MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("INVITE_FRIENDS_TEXT"), MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("SHARE_CHOOSER_TEXT"));
    }
    #endregion
}

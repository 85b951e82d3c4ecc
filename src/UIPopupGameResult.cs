/*
 * Shows the end-of-song result popup. SetData takes the finished run's tier, score and jewel
 * reward, then does the follow-up work: it fills the labels, clears quests, animates the numbers
 * and tier icons, grants jewels, saves the best tier and best score, and picks a song to
 * recommend. Start runs separately and reports the run from the fields SetData fills. The
 * remaining methods handle the buttons: doubling the reward through an ad, retrying, going back to
 * the lobby, liking the song, and playing or unlocking the recommended song by ad or with jewels.
 * They all share the index stored by SetRecommendSong.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

using SimplePopup;
using System.Collections.Generic;

public class UIPopupGameResult : Popup {
    public Text textMusicName;
    public Text textScore;
    public Text textBestScore;
    public GameObject iconNewBest;

    public Transform[] PosStars;
    public Transform[] PosCrowns;
    public GameObject prefabEffStar;
    public GameObject prefabEffCrown;
    public GameObject ObjIconsStar;
    public GameObject ObjIconsCrown;

    public Text textRewardJewel;
    public Text textRewardDoubleJewelByAD;

    public Toggle ToggleLikeSong;

    [Header("Recommend Next Song")]
    public GameObject objRecommendSong;
    public Text textRecommendSongTitle;
    public Text textRecommendSongComposer;
    public GameObject btnRecommedSongPlay;
    public GameObject btnRecommedSongUnlock;
    public GameObject btnRecommedSongUnlockAd;
    public Text txtRecommendSongPrice;
    public GameObject ObjRecommendSongBackPlay;
    public GameObject ObjRecommendSongBackUnlock;

    private int Tier;
    private int Score;
    private int CurBPM;
    private int RetryCount;
    private int JewelCount;
    private int JewelCountByAD;
    private int HighScore;
    private int selectedRecommendSongIndex;
    /// <summary>
    /// Static, so it keeps its value across popup instances for the whole session; it is only ever
    /// switched off, in OnPressButtonGoToLobby.
    /// </summary>
    static bool doCrossPromotion = true;

    /// <summary>
    /// Sends the fields that SetData assigns. SetData must therefore be called in the same frame
    /// the popup is created, before Unity runs Start, or the event carries zeros.
    /// </summary>
    public void Start()
    {
        MonoSingleton<AppEventManager>.Inst.SendAppEventGameEnded(Tier,
                                                                    Score,
                                                                    CurBPM,
                                                                    RetryCount,
                                                                    JewelCount,
                                                                    HighScore,
                                                                    MonoSingleton<SongParser>.Inst.curMusic.musicTitle,
                                                                    MonoSingleton<SongParser>.Inst.curMusic.index);
        MonoSingleton<AppEventManager>.Inst.SendAppEventInitialLaunchFunnel((int)AppEventManager.InitialLaunchFunnelSteps._99GameEnded);
        MonoSingleton<PlayerDataManager>.Inst.SetPlayCount();
    }

    /// <summary>
    /// Must be called once, right after the popup opens. The order inside matters: HighScore is
    /// read before SetHighestScore stores the new best, so the new-best icon compares against the
    /// previous record.
    /// </summary>
    public void SetData(int tier, int score, int jewelCount, int curBPM, int retryCount, GameManager.GameMode gameMode)
    {
        // Only capped above, at 5. A tier of -1 passes through and is handled by PlayEffectTier
        // and the quest check below.
        Tier = Mathf.Min(tier, 5);
        Score = score;

        CurBPM = curBPM;
        RetryCount = retryCount;
        JewelCount = jewelCount;
        // The ad bonus is at most 10. For example, 25 earned jewels give a +10 bonus and 4 earned
        // jewels give +4.
        JewelCountByAD = Mathf.Min(10, JewelCount);

        HighScore = MonoSingleton<SongParser>.Inst.curMusic.HighestScore;

        MonoSingleton<LocalizingStringManager>.Inst.SetFont(textMusicName);
        MonoSingleton<LocalizingStringManager>.Inst.SetFont(textBestScore);

        textMusicName.text = MonoSingleton<SongParser>.Inst.curMusic.index.ToString() + ". " + MonoSingleton<SongParser>.Inst.curMusic.musicTitle;
        textBestScore.text = MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("INFO_BEST_SCORE_HEADER") + " " + HighScore.ToString( );
        // A strict comparison, so equalling the old best does not show the icon.
        iconNewBest.SetActive(HighScore < score);

        MonoSingleton<QuestManager>.Inst.ClearQuest(QuestClearType.PLAY_SONG);

        if (gameMode == GameManager.GameMode.Normal)
            MonoSingleton<QuestManager>.Inst.ClearQuest(QuestClearType.PLAY_SONG_NORMAL);
        else
            MonoSingleton<QuestManager>.Inst.ClearQuest(QuestClearType.PLAY_SONG_HARD);

        // Stars report tier+1 (1-3) and crowns report tier-2 (1-3).
        if (Tier > -1 && Tier < 3)
            MonoSingleton<QuestManager>.Inst.ClearQuest(QuestClearType.GET_SONG_STAR_COUNT, Tier + 1);
        else if(Tier > 2)
            MonoSingleton<QuestManager>.Inst.ClearQuest(QuestClearType.GET_SONG_CROWN_COUNT, Tier - 2);

        // Each label counts up from zero in its own coroutine; NumberAnimation explains the
        // timing.
        StartCoroutine(NumberAnimation(textScore, Score));
        StartCoroutine(NumberAnimation(textRewardJewel, JewelCount, "+"));

        if (JewelCount > 0)
        {
            StartCoroutine(NumberAnimation(textRewardDoubleJewelByAD, JewelCountByAD, "+"));

            MonoSingleton<AppEventManager>.Inst.SendAppsFlyerEventRewardADPrompt(AppEventManager.AdPlacement.Result_Double_Jewel);
        }
        else
        {
            // Hides the double-jewel text's grandparent, which removes the whole ad-double panel
            // when nothing was earned.
            textRewardDoubleJewelByAD.transform.parent.parent.gameObject.SetActive(false);
        }

        StartCoroutine(PlayEffectTier(Tier));

        MonoSingleton<UITopMenu>.Inst.jewelUpdate.Refresh();
        // The display is refreshed before the reward is added, and then the static flag is
        // cleared. OnEventClose and the ad reward callback set the flag back to true.
        JewelUpdate.update = false;
        {
            if (JewelCount > 0)
                MonoSingleton<PlayerDataManager>.Inst.IncreaseJewel(JewelCount, AppEventManager.EarnedBy.Game_Reward);
        }

        // Stores the larger of the saved tier and this run's tier, so a worse run never lowers the
        // song's record.
        MonoSingleton<SongData>.Inst.SetTier(MonoSingleton<SongParser>.Inst.curMusic.index, Mathf.Max(MonoSingleton<SongData>.Inst.dicMusic[MonoSingleton<SongParser>.Inst.curMusic.index].Tier, Tier));
        // Same rule for the score: the saved best only goes up.
        MonoSingleton<SongData>.Inst.SetHighestScore(MonoSingleton<SongParser>.Inst.curMusic.index, Mathf.Max(HighScore, Score));

        // 안드로이드만
        if (Application.platform == RuntimePlatform.Android)
        {
            MonoSingleton<GPGSManager>.Inst.UpdateScoreRank();
        }

        if(MonoSingleton<SongParser>.Inst.curMusic.IsLike)
        {
            // The like toggle only appears for songs that are not liked yet.
            ToggleLikeSong.gameObject.SetActive(false);
        }

        SetRecommendSong();

        // show rate it at 4th try
        if (AppEventManager.m_TempBox.sessionGamePlayCount == 4 && PlayerPrefs.GetInt("rate_it", 0) == 0)
        {
            // The rating dialog is built with the Android utility class directly and shown with
            // localized texts. Nothing in this block sets the "rate_it" pref.
            VoxelBusters.NativePlugins.RateMyAppSettings settings = VoxelBusters.NativePlugins.NPSettings.Utility.RateMyApp;
            VoxelBusters.NativePlugins.Internal.IUtilityPlatform platform = new VoxelBusters.NativePlugins.Internal.UtilityAndroid(); 
            VoxelBusters.NativePlugins.RateMyApp this_RateMyApp = platform.CreateRateMyApp(settings);
            this_RateMyApp.ShowDialog(MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("APP_NAME"),
                                      MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("RATE_MESSAGE"),
                                      MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("RATE_BUTTON_YES"),
                                      MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("RATE_BUTTON_NO"));                                              
        }

        // OnEventClose turns this object back on.
        MonoSingleton<UITopMenu>.Inst.objJewelTimeBonus.SetActive(false);
    }

    /// <summary>
    /// Picks one song other than the current one, by priority. First come locked, never-played
    /// songs with a price above zero that the player can already afford. Next come locked free
    /// songs, which unlock by ad, regardless of play count. Last come unlocked songs never played.
    /// Only the first non-empty group is used.
    /// </summary>
    private void SetRecommendSong()
    {
        List<int> listHaveJewelSong = new List<int>();
        List<int> listFreeSong = new List<int>();
        List<int> listOpenSong = new List<int>();

        foreach(var music in MonoSingleton<SongData>.Inst.dicMusic.Values)
        {
            if(music.index == MonoSingleton<SongParser>.Inst.curMusic.index)
                continue;

            if(music.playCount == 0 && music.IsLocked && music.price > 0 && music.price <= MonoSingleton<PlayerDataManager>.Inst.JewelCount)
            {
                listHaveJewelSong.Add(music.index);
            }
            else if(music.IsLocked && music.price == 0)
            {
                listFreeSong.Add(music.index);
            }
            else if(music.playCount == 0 && music.IsLocked == false)
            {
                listOpenSong.Add(music.index);
            }
        }

        // Fallback used when all three groups are empty. Random.Range with ints excludes the upper
        // bound, so this yields a key from 1 to dicMusic.Count, and it may be the current song.
        int randomIndex = Random.Range(1, MonoSingleton<SongData>.Inst.dicMusic.Count + 1);

        if(listHaveJewelSong.Count > 0)
            randomIndex = listHaveJewelSong[Random.Range(0, listHaveJewelSong.Count)];
        else if(listFreeSong.Count > 0)
            randomIndex = listFreeSong[Random.Range(0, listFreeSong.Count)];
        else if(listOpenSong.Count > 0)
            randomIndex = listOpenSong[Random.Range(0, listOpenSong.Count)];

        Music recommendSong = MonoSingleton<SongData>.Inst.dicMusic[randomIndex];

        MonoSingleton<LocalizingStringManager>.Inst.SetFont(textRecommendSongTitle);
        textRecommendSongTitle.text = recommendSong.musicTitle;

        MonoSingleton<LocalizingStringManager>.Inst.SetFont(textRecommendSongComposer);
        textRecommendSongComposer.text = recommendSong.musicComposer;

        // Free locked songs get the ad unlock button and an ad-prompt event; priced locked songs
        // get the jewel unlock button.
        if(recommendSong.IsLocked)
        {
            ObjRecommendSongBackPlay.SetActive(false);
            ObjRecommendSongBackUnlock.SetActive(true);

            btnRecommedSongUnlockAd.SetActive(recommendSong.price == 0);
            btnRecommedSongUnlock.SetActive(recommendSong.price != 0);

            if (recommendSong.price == 0)
            {
                MonoSingleton<AppEventManager>.Inst.SendAppsFlyerEventRewardADPrompt(AppEventManager.AdPlacement.Song_Unlock);
            }
        }
        else
        {
            btnRecommedSongPlay.SetActive(true);

            ObjRecommendSongBackPlay.SetActive(true);
            ObjRecommendSongBackUnlock.SetActive(false);
        }

        // Sets both unlock buttons again from the same conditions for every case, so they also end
        // up hidden when the song is unlocked.
        btnRecommedSongUnlock.SetActive(recommendSong.IsLocked && recommendSong.price != 0);
        btnRecommedSongUnlockAd.SetActive(recommendSong.IsLocked && recommendSong.price == 0);
        txtRecommendSongPrice.text = recommendSong.price.ToString();
        // Stored for the play and unlock handlers, which read dicMusic with this key.
        selectedRecommendSongIndex = randomIndex;
    }

    /// <summary>
    /// With no network it opens the offline popup. Otherwise it grants the bonus only from the ad's
    /// reward callback.
    /// </summary>
    public void OnPressDoubleJewelByAD()
    {
        SoundSFX.Play(SFXIndex.Click);

        if(NetworkReachability.NotReachable == MonoSingleton<IRVManager>.Inst.CurrentNetStatus)
        {
            MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupNetworkOffline);
        }
        else
        {
            MonoSingleton<AdNetworkManager>.Inst.ShowRewardVideoAd(AppEventManager.AdPlacement.Result_Double_Jewel, () =>
            {
                // The label counts up again from zero to the combined total. For example, 25
                // earned plus 10 bonus shows +35.
                StartCoroutine(NumberAnimation(textRewardJewel, JewelCount + JewelCountByAD, "+"));
                JewelUpdate.update = true;
                // Hiding the panel stops the bonus from being claimed twice.
                textRewardDoubleJewelByAD.transform.parent.parent.gameObject.SetActive(false);

                MonoSingleton<PlayerDataManager>.Inst.IncreaseJewel(JewelCountByAD, AppEventManager.EarnedBy.Game_Reward_WatchAD);

                MonoSingleton<UIManager>.Inst.inAppPackageData.OnEventRewardJewelByWatchAD();
            });
        }
    }

    /// <summary>
    /// Unlike the lobby path, curMusic stays set, so the Game scene reloads the same song.
    /// </summary>
    public void OnPressButtonRetry()
    {
        SoundSFX.Play(SFXIndex.Click);

        OnEventClose();
        MonoSingleton<SceneControlManager>.Inst.LoadScene(SceneType.Game);
    }

    public void OnPressButtonGoToLobby()
    {
        SoundSFX.Play(SFXIndex.Click);
        // Cleared before closing, so the lobby starts with no current song.
        MonoSingleton<SongParser>.Inst.curMusic = null;
        OnEventClose();

        if (doCrossPromotion && MonoSingleton<PlayerDataManager>.Inst.IsFirstPlayer == false)
        {
            doCrossPromotion = false;
        }

        // Opens the daily quest popup only when a quest reward is waiting to be collected.
        if (MonoSingleton<QuestManager>.Inst.ExistRecvReward())
            MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupDailyQuest);

        MonoSingleton<AdNetworkManager>.Inst.ShowBanner();
        LongClass.mInstance.post_show_inter();
    }

    /// <summary>
    /// Every exit path (retry, lobby, recommended play) comes through here. It restores the jewel
    /// update flag and the time-bonus object that SetData changed, then runs the base close.
    /// </summary>
    public override void OnEventClose()
    {
        JewelUpdate.update = true;

        MonoSingleton<PlayerDataManager>.Inst.CheckInterstitalAD();
        MonoSingleton<UITopMenu>.Inst.objJewelTimeBonus.SetActive(true);

        base.OnEventClose();
    }

    public void OnPressToggleLike(bool enabled)
    {
        // Writes straight to the current song and saves all likes at once.
        MonoSingleton<SongParser>.Inst.curMusic.IsLike = enabled;

        SoundSFX.Play(SFXIndex.Click);

        MonoSingleton<SongData>.Inst.SaveSongLike();
    }

    /// <summary>
    /// Counts the label from 0 up to targetScore, with an optional prefix such as "+". t grows by
    /// three times the frame time, so it reaches 1 after about a third of a second. Mathf.Lerp
    /// clamps t, and the int cast truncates. For example, with a target of 250 and t at 0.5 the
    /// label shows 125. A target of zero or less skips the loop and leaves the label at 0.
    /// </summary>
    IEnumerator NumberAnimation(Text txt, int targetScore, string header = null)
    {
        int visualScore = 0;
        float t = 0;
        txt.text = header == null ? visualScore.ToString() : header + visualScore.ToString();
        while(visualScore < targetScore)
        {
            visualScore = (int) Mathf.Lerp(0, targetScore, t);
            t += Time.deltaTime * 3f;
            txt.text = header == null ? visualScore.ToString() : header + visualScore.ToString();
            yield return null;
        }

        yield break;
    }

    /// <summary>
    /// Tier -1 plays the default sound, then takes the star branch with an empty loop, so the stars
    /// show with no effect. Tiers 0 to 2 spawn 1 to 3 star effects. Tiers 3 to 5 map through tier %
    /// 3 to 1 to 3 crowns; for example, tier 4 gives indices 0 and 1. The effects are spaced 0.3 s
    /// apart.
    /// </summary>
    IEnumerator PlayEffectTier(int tier)
    {
        if(-1 == tier)
            SoundSFX.Play(SFXIndex.ResultPopupDefault);

        if(tier < 3)
        {
            ObjIconsStar.SetActive(true);
            ObjIconsCrown.SetActive(false);

            // 스타 애니메이션
            for(int i = 0; i <= tier; i++)
            {
                // Adding i to the enum steps through consecutive rank sounds, one per icon.
                SoundSFX.Play(SFXIndex.ResultPopup_RankIcon_1 + i);
                // 별 티어, 별 출현 이펙트 킨다
                MonoBehaviour.Instantiate(prefabEffStar, PosStars[i]);
                yield return new WaitForSeconds(0.3f);
            }
        }
        else if(tier < 6)
        {
            ObjIconsStar.SetActive(false);
            ObjIconsCrown.SetActive(true);

            // 왕관 애니메이션
            // 5티어 받으면-> tier == 4로 들어옴
            // index가 0, 1, 2 필요
            for(int i = 0; i <= tier % 3; i++)
            {
                SoundSFX.Play(SFXIndex.ResultPopup_RankIcon_4 + i);
                MonoBehaviour.Instantiate(prefabEffCrown, PosCrowns[i]);
                yield return new WaitForSeconds(0.3f);
            }
        }

        yield break;
    }

    /// <summary>
    /// Closes first, then hands the selected song's file to SongParser to start it.
    /// </summary>
    public void OnPressButtonRecommendSongPlay()
    {
        OnEventClose();

        SoundSFX.Play(SFXIndex.GamePlayInLobby);

        MonoSingleton<SongParser>.Inst.ParseTheSong(MonoSingleton<SongData>.Inst.dicMusic[selectedRecommendSongIndex].musicFile, MonoSingleton<SongData>.Inst.dicMusic[selectedRecommendSongIndex]);
    }

    /// <summary>
    /// Returns early when offline. The unlock runs only from the ad's reward callback.
    /// </summary>
    public void OnPressButtonRecommendUnlockAd()
    {
        SoundSFX.Play(SFXIndex.Click);

        if(NetworkReachability.NotReachable == MonoSingleton<IRVManager>.Inst.CurrentNetStatus)
        {
            MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupNetworkOffline);
            return;
        }

        MonoSingleton<AdNetworkManager>.Inst.ShowRewardVideoAd(AppEventManager.AdPlacement.Song_Unlock, () => UnlockRecommendSongMusic(isUnlockForAd: true));
    }

    /// <summary>
    /// Shared by the ad and jewel unlock paths. It bumps and saves the unlocked-song counter,
    /// reports the unlock (price 0 for ads), and clears the song's lock.
    /// </summary>
    void UnlockRecommendSongMusic(bool isUnlockForAd)
    {
        PlayerPrefsX.SetInt(MonoSingleton<AppEventManager>.Inst.KEY_UNLOCKED_SONGS_COUNT, ++AppEventManager.m_TempBox.UnlockedSongsCount);
        MonoSingleton<AppEventManager>.Inst.SendAppEventSongUnlocked(isUnlockForAd ? "AD" : "Jewel",
                                                                     isUnlockForAd ? 0 : MonoSingleton<SongData>.Inst.dicMusic[selectedRecommendSongIndex].price,
                                                                     MonoSingleton<SongData>.Inst.dicMusic[selectedRecommendSongIndex].musicTitle,
                                                                     MonoSingleton<SongData>.Inst.dicMusic[selectedRecommendSongIndex].index,
                                                                     "In-game" );
        MonoSingleton<AppEventManager>.Inst.SendAppEventInitialLaunchFunnel((int)AppEventManager.InitialLaunchFunnelSteps._08FirstTimeUnlockSong,
                                                                            MonoSingleton<SongData>.Inst.dicMusic[selectedRecommendSongIndex].index, 
                                                                            MonoSingleton<SongData>.Inst.dicMusic[selectedRecommendSongIndex].musicTitle, 
                                                                            MonoSingleton<SongData>.Inst.dicMusic[selectedRecommendSongIndex].index);
        MonoSingleton<SongData>.Inst.SetLock(MonoSingleton<SongData>.Inst.dicMusic[selectedRecommendSongIndex].index, false);

        // The package handler receives the play method as a callback. When it returns false, the
        // recommended song plays immediately.
        if (MonoSingleton<UIManager>.Inst.inAppPackageData.OnEventUnlockMusic(OnPressButtonRecommendSongPlay) == false)
        {
            OnPressButtonRecommendSongPlay();
        }
    }

    public void OnPressButtonRecommendSongUnlockJewel()
    {
        SoundSFX.Play(SFXIndex.Click);

        // The unlock only happens when DecreaseJewel reports that the price was paid. Otherwise
        // the shop opens with the reason recorded as Unlock_Song.
        if(MonoSingleton<PlayerDataManager>.Inst.DecreaseJewel(MonoSingleton<SongData>.Inst.dicMusic[selectedRecommendSongIndex].price, AppEventManager.Category.Unlock_Song))
        {
            SoundSFX.Play(SFXIndex.UseJewelInLobby);
            MonoSingleton<UITopMenu>.Inst.ShowDecreaseJewelEffect();

            // 노래 잠금 풀어주자
            UnlockRecommendSongMusic(false);
        }
        else
        {
            AppEventManager.m_TempBox.jewelCategory = AppEventManager.NeededJewelsForWhat.Unlock_Song;
            MonoSingleton<PlayerDataManager>.Inst.OpenJewelShopPopup(true, null);
        }
    }
}

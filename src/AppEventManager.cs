/*
 * Builds analytics events and sends them to the Facebook SDK as app events and to AppsFlyer as
 * rich events. Most Send methods follow one path: they list the shared parameter types the event
 * needs, let AppEventCommonParameters.SetCommonParamList fill a fresh dictionary from that list,
 * write the event's own keys, and hand the result to SendAppEvent. SendAppEvent stamps the client
 * content version and drops the event when the Facebook SDK is not initialized. Enum members reach
 * the Facebook logs as readable text through GetLogTypeString, while the AppsFlyer methods send
 * raw enum names and bypass SendAppEvent entirely. The initial-launch funnel keeps state in
 * pastStep so that most of its steps are sent once per instance, and Awake loads stored counters
 * into the static m_TempBox.
 */
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;
using System;

public class AppEventManager : MonoSingleton<AppEventManager>
{
    /// <summary>
    /// PlayerPrefsX storage keys; Awake reads three of them. Changing a key's text makes later
    /// reads return the default 0 instead of the value saved under the old key.
    /// </summary>
    public readonly string KEY_W_Date = "WDate";
    public readonly string KEY_DID_PLAYER_EVER_WATCH_REWARD_AD = "DidPlayerEverWatchRewardAd";
    public readonly string KEY_PLAYER_TOTAL_REWARD_AD_COUNT = "PlayerTotalRewardAdCount";
    public readonly string KEY_DID_PLAYER_EVER_PAY = "DidPlayerEverPay";
    public readonly string KEY_UNLOCKED_SONGS_COUNT = "UnlockedSongsCount";
    public readonly string KEY_PLAY_COUNT_PER_SONG = "PlayCountPerSong";

    /// <summary>
    /// The integer values of these members, 0 through 10 in declaration order, are what callers
    /// pass as stepIndex and what the label dictionary is keyed by. The 97, 98 and 99 in the names
    /// appear only in the labels, so for example _97InterstitialPlayed is 8 and maps to "97.
    /// Interstitial Played".
    /// </summary>
    public enum InitialLaunchFunnelSteps
    {
        _01AppLaunched,
        _02FirstGameScreenIsDisplayed,
        _03FirstTimeTouched,
        _04EnteredFirstGamePlayScreen,
        _05TouchedStartTile,
        _06FirstPlayFinished,
        _07BackToLobby,
        _08FirstTimeUnlockSong,

        _97InterstitialPlayed,
        _98GameStarted,
        _99GameEnded
    }

    /// <summary>
    /// Maps a funnel step's integer value to the label that is sent as STEP.
    /// SendAppEventInitialLaunchFunnel compares against these exact strings to choose its skip and
    /// dedupe rules, so any edit to a label must be matched there.
    /// </summary>
    private readonly Dictionary<int, string> IntialLaunchFunnel_Steps_Dic = new Dictionary<int, string>()
    {
        {(int)InitialLaunchFunnelSteps._01AppLaunched, "01. App Launched" },
        {(int)InitialLaunchFunnelSteps._02FirstGameScreenIsDisplayed, "02. First Game Screen is Displayed" },
        { (int)InitialLaunchFunnelSteps._03FirstTimeTouched, "03. First Time Touched" },
        { (int)InitialLaunchFunnelSteps._04EnteredFirstGamePlayScreen, "04. Entered First Game Play Screen" },
        { (int)InitialLaunchFunnelSteps._05TouchedStartTile, "05. Touched Start Tile" },
        { (int)InitialLaunchFunnelSteps._06FirstPlayFinished, "06. First Play Finished" },
        { (int)InitialLaunchFunnelSteps._07BackToLobby, "07. Back To Lobby" },
        { (int)InitialLaunchFunnelSteps._08FirstTimeUnlockSong, "08. First Time Unlock Song" },

        { (int)InitialLaunchFunnelSteps._97InterstitialPlayed, "97. Interstitial Played" },
        { (int)InitialLaunchFunnelSteps._98GameStarted, "98. Game Started" },
        { (int)InitialLaunchFunnelSteps._99GameEnded, "99. Game Ended" }
    };

    /// <summary>
    /// Holds the funnel labels already sent by this instance. This class only adds to it and never
    /// persists it, so the once-only rule lasts only as long as the object does.
    /// </summary>
    public List<string> pastStep = new List<string>();

    /// <summary>
    /// When a member is passed through GetLogTypeString, NULL is the one name that becomes "N/A";
    /// the other members only have their underscores turned into spaces.
    /// </summary>
    public enum NeededJewelsForWhat
    {
        Continue,
        Unlock_Song,
        Unlock_Tile,
        EndlessMode,
        NULL
    }

    public enum Category
    {
        Continue,
        Unlock_Song,
        Unlock_Tile,
        EndlessMode,
        ETC
    }

    /// <summary>
    /// GetLogTypeString turns each member's name into the EARNED_BY value, so Game_Reward_WatchAD
    /// is logged as "Game Reward WatchAD". Renaming a member therefore changes the logged text.
    /// </summary>
    public enum EarnedBy
    {
        Purchased_with_Real_Money,
        Game_Reward,
        Game_Reward_WatchAD,
        Reward_AD,
        Daily_Bonus,
        Daily_Quest,
        Daily_Quest_All_Complete,
        Daily_Quest_All_Complete_By_AD,
        Tile_Package,
        Music_Package,
        Jewel_Package,
        Jewel_Shop_Touch_Cat,
        ETC
    }

    /// <summary>
    /// Facebook events receive these names through GetLogTypeString, so Free_Jewel_Lobby is logged
    /// as "Free Jewel Lobby". The AppsFlyer methods send the raw name, "Free_Jewel_Lobby",
    /// unchanged.
    /// </summary>
    public enum AdPlacement
    {
        Continue,
        Song_Unlock,
        Tile_Unlock,
        Free_Jewel,
        Free_Jewel_Lobby,
        Result_Double_Jewel,
        Daily_Bonus,
        Daily_Quest,
        Kor_Thanks_Giving_Day,
        ETC
    }

    /// <summary>
    /// Declaration order is part of the logged value, because the conversion event numbers each
    /// step as its integer value plus one. Reordering or inserting members renumbers every step
    /// label.
    /// </summary>
    public enum AdRewardReachedStep
    {
        Popup_Opened,
        Clicked_ADWatching_Button,
        Completed
    }

    /// <summary>
    /// Static, so every instance shares it. Awake fills it from PlayerPrefsX, before the top menu
    /// reads the reward-ad count as it is shown, and before Awake runs it holds the defaults of a
    /// fresh AppEventTempBox.
    /// </summary>
    public static AppEventTempBox m_TempBox = new AppEventTempBox();

    /// <summary>
    /// Calls base.Awake first, then loads the stored counters into the shared m_TempBox, using 0
    /// for counts that were never saved.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        m_TempBox.UnlockedSongsCount = PlayerPrefsX.GetInt(KEY_UNLOCKED_SONGS_COUNT, 0);
        m_TempBox.PlayCountPerSong = PlayerPrefsX.GetIntArray(KEY_PLAY_COUNT_PER_SONG, 0, 0);
        m_TempBox.RewardAdCount = PlayerPrefsX.GetInt(KEY_PLAYER_TOTAL_REWARD_AD_COUNT, 0);
    }

    // 게임을 설치한 이후 갓 처음으로 접속하여 플레이했던 세션(Initial_Launch) 동안 몇 스텝 도달 하였는가?
    // Measures the initial funnel in gameplay when session is first install
    // 초기 설치후 첫 세션이며, 최초 실행만 이벤트를 전송한다.
    public void SendAppEventInitialLaunchFunnel(int stepIndex, int param=-1, string songTitle="N/A", int songNumber=-1)
    {
        // Both gates must pass before anything is built: the player must be a first player and
        // this must be the first session. Otherwise the call returns without sending.
        if (!MonoSingleton<PlayerDataManager>.Inst.IsFirstPlayer)
        {
            return;
        }

        if (!MonoSingleton<PlayerDataManager>.Inst.IsFirstSession)
        {
            return;
        }

        // Only the common parameters in this list are requested for the funnel event; keys written
        // later into args replace any entry of the same name.
        AppEventCommonParam.ParamType[] param_Enum_Array = new AppEventCommonParam.ParamType[] {
        AppEventCommonParam.ParamType.PLAYER_TOTAL_PLAY_COUNT,
        AppEventCommonParam.ParamType.IS_SOUND_ON,
        AppEventCommonParam.ParamType.PLAYER_ID,
        AppEventCommonParam.ParamType.PLATFORM
        };

        var args = new Dictionary<string, object>();
        AppEventCommonParameters.SetCommonParamList(args, param_Enum_Array);

        // If stepIndex has no entry, step stays the empty string and is still sent. Because "" is
        // also recorded in pastStep, only the first unknown index sends an event; later unknown
        // indexes return at the dedupe check.
        string step = "";
        {
            if (IntialLaunchFunnel_Steps_Dic.ContainsKey(stepIndex))
            {
                step = IntialLaunchFunnel_Steps_Dic[stepIndex];
            }
        }

        // Game Started and Game Ended are not sent at all while TotalPlayCount is exactly 1. From
        // a total play count of 2 onward they are sent.
        if (step == "98. Game Started" || step == "99. Game Ended")
        {
            if (MonoSingleton<PlayerDataManager>.Inst.TotalPlayCount == 1)
            {
                //첫 플레이때는 너무 복잡해지므로 제외시킴
                return;
            }
        }

        // 연속해서 한번만 이벤트 보내기. 도달한 step을 계속 보내면 불필요한 트래픽 발생하므로
        if (step == "97. Interstitial Played" || step == "98. Game Started" || step == "99. Game Ended") { }
        else
        {
            // Only the 97, 98 and 99 labels skip this check and are sent on every call; every
            // other label is sent the first time and returns here on later calls.
            if (pastStep.Contains(step))
            {
                return;
            }

            // Recording the label only after the check means a step that is turned away by the
            // earlier gates can still be sent once on a later call that passes them.
            pastStep.Add(step);
        }

        args["STEP"] = step;
        // The caller's param is passed on only for the First Time Unlock Song and Interstitial
        // Played steps; all other steps send the string "N/A", whatever param holds.
        args["PARAMETER"] = step == "08. First Time Unlock Song" || step == "97. Interstitial Played" ?
                            param : (object)("N/A");

        // Seconds since PlayerDataManager.AppLaunchTime. The float is passed as valueToSum, while
        // the dictionary gets it truncated to an int, so 12.7 seconds is logged as 12.
        float elapsedSecFromLaunch = (float)(DateTime.UtcNow - MonoSingleton<PlayerDataManager>.Inst.AppLaunchTime).TotalSeconds;
        args["TIME_ELAPSED_SINCE_LAUNCH_IN_SECONDS"] = (int)elapsedSecFromLaunch;

        args["SONG_TITLE"] = songTitle;
        args["SONG_NUMBER"] = songNumber;

        SendAppEvent("INITIAL_LAUNCH_FUNNEL", elapsedSecFromLaunch, args);
    }

    /// <summary>
    /// Reports how far a player got in a rewarded-ad flow for one placement. Only the Completed
    /// step adds to the sum, so summing the event's value counts completions and the event count
    /// counts every step reached.
    /// </summary>
    public void SendAppEventAdRewardConversionRate(AdPlacement placement, AdRewardReachedStep step)
    {
        AppEventCommonParam.ParamType[] param_Enum_Array = new AppEventCommonParam.ParamType[] {
        AppEventCommonParam.ParamType.PLAYER_ID,
        AppEventCommonParam.ParamType.PLATFORM,
        AppEventCommonParam.ParamType.PLAYER_TOTAL_PLAY_COUNT,
        AppEventCommonParam.ParamType.SESSION_COUNT_PLAY,
        AppEventCommonParam.ParamType.PLAYER_DAYS_SINCE_INSTALL,
        AppEventCommonParam.ParamType.PLAYER_JEWEL_BALANCE_BEFORE_EVENT
        };

        var args = new Dictionary<string, object>();
        AppEventCommonParameters.SetCommonParamList(args, param_Enum_Array);

        args["AD_PLACEMENT"] = GetLogTypeString(placement.ToString());

        float valueToSum = (step == AdRewardReachedStep.Completed) ? 1.0f : 0.0f;
        // Numbers the step from 1 and formats its name, so Clicked_ADWatching_Button, whose
        // integer value is 1, becomes "2. Clicked ADWatching Button".
        args["AD_COMPLETED_STEP_REACHED"] = (int)step + 1 + ". " + GetLogTypeString(step.ToString());

        SendAppEvent("AD_REWARD_CONVERSION_RATE", valueToSum, args);
    }

    /// <summary>
    /// Sends no value to sum, so only the event count and the placement text carry information.
    /// </summary>
    public void SendAppEventAdRewardWatchingCompleted(AdPlacement placement)
    {
        AppEventCommonParam.ParamType[] param_Enum_Array = new AppEventCommonParam.ParamType[] {
        AppEventCommonParam.ParamType.PLAYER_ID,
        AppEventCommonParam.ParamType.PLATFORM,
        AppEventCommonParam.ParamType.PLAYER_TOTAL_PLAY_COUNT,
        AppEventCommonParam.ParamType.SESSION_COUNT_PLAY,
        AppEventCommonParam.ParamType.PLAYER_DAYS_SINCE_INSTALL,
        AppEventCommonParam.ParamType.PLAYER_JEWEL_BALANCE_BEFORE_EVENT
        };

        var args = new Dictionary<string, object>();
        AppEventCommonParameters.SetCommonParamList(args, param_Enum_Array);

        args["AD_PLACEMENT"] = GetLogTypeString(placement.ToString());

        SendAppEvent("AD_REWARD_WATCHING_COMPLETED", null, args);
    }

    /// <summary>
    /// Uses the same common parameter list as the started event below, so the two can be compared
    /// parameter for parameter.
    /// </summary>
    public void SendAppEventAdInterstitialWatchingCompleted()
    {
        AppEventCommonParam.ParamType[] param_Enum_Array = new AppEventCommonParam.ParamType[] {
        AppEventCommonParam.ParamType.PLAYER_ID,
        AppEventCommonParam.ParamType.PLATFORM,
        AppEventCommonParam.ParamType.PLAYER_TOTAL_PLAY_COUNT,
        AppEventCommonParam.ParamType.SESSION_COUNT_PLAY,
        AppEventCommonParam.ParamType.PLAYER_DAYS_SINCE_INSTALL,
        AppEventCommonParam.ParamType.PLAYER_JEWEL_BALANCE_BEFORE_EVENT,
        AppEventCommonParam.ParamType.DID_PLAYER_EVER_WATCH_REWARD_AD
        };

        var args = new Dictionary<string, object>();
        AppEventCommonParameters.SetCommonParamList(args, param_Enum_Array);

        SendAppEvent("AD_INTERSTITIAL_WATCHING_COMPLETED", null, args);
    }

    public void SendAppEventAdInterstitialWatchingStarted()
    {
        AppEventCommonParam.ParamType[] param_Enum_Array = new AppEventCommonParam.ParamType[] {
        AppEventCommonParam.ParamType.PLAYER_ID,
        AppEventCommonParam.ParamType.PLATFORM,
        AppEventCommonParam.ParamType.PLAYER_TOTAL_PLAY_COUNT,
        AppEventCommonParam.ParamType.SESSION_COUNT_PLAY,
        AppEventCommonParam.ParamType.PLAYER_DAYS_SINCE_INSTALL,
        AppEventCommonParam.ParamType.PLAYER_JEWEL_BALANCE_BEFORE_EVENT,
        AppEventCommonParam.ParamType.DID_PLAYER_EVER_WATCH_REWARD_AD
        };

        var args = new Dictionary<string, object>();
        AppEventCommonParameters.SetCommonParamList(args, param_Enum_Array);

        SendAppEvent("AD_INTERSTITIAL_WATCHING_STARTED", null, args);
    }

    /// <summary>
    /// Carries no event-specific keys; WHERE here comes only from the common parameter list.
    /// </summary>
    public void SendAppEventAdBannerClicked()
    {
        AppEventCommonParam.ParamType[] param_Enum_Array = new AppEventCommonParam.ParamType[] {
        AppEventCommonParam.ParamType.PLAYER_ID,
        AppEventCommonParam.ParamType.PLATFORM,
        AppEventCommonParam.ParamType.PLAYER_TOTAL_PLAY_COUNT,
        AppEventCommonParam.ParamType.SESSION_COUNT_PLAY,
        AppEventCommonParam.ParamType.PLAYER_DAYS_SINCE_INSTALL,
        AppEventCommonParam.ParamType.WHERE,
        AppEventCommonParam.ParamType.PLAYER_JEWEL_BALANCE_BEFORE_EVENT,
        AppEventCommonParam.ParamType.DID_PLAYER_EVER_WATCH_REWARD_AD
        };

        var args = new Dictionary<string, object>();
        AppEventCommonParameters.SetCommonParamList(args, param_Enum_Array);

        SendAppEvent("AD_BANNER_CLICKED", null, args);
    }

    // 게임을 진짜로 시작했을 때(기타 시작 전 통계치는 [INITIAL_LAUNCH_FUNNEL]에 있음)
    public void SendAppEventGameStarted(string songTitle, int songNumber)
    {
        AppEventCommonParam.ParamType[] param_Enum_Array = new AppEventCommonParam.ParamType[]{
        AppEventCommonParam.ParamType.PLAYER_TOTAL_PLAY_COUNT,
        AppEventCommonParam.ParamType.PLAY_COUNT_THIS_SONG_BEFORE,
        AppEventCommonParam.ParamType.SESSION_COUNT_PLAY,
        AppEventCommonParam.ParamType.PLATFORM,
        AppEventCommonParam.ParamType.PLAYER_ID,
        AppEventCommonParam.ParamType.PLAYER_DAYS_SINCE_INSTALL,
        AppEventCommonParam.ParamType.PLAYER_JEWEL_BALANCE_BEFORE_EVENT,
        AppEventCommonParam.ParamType.IS_SOUND_ON,
        AppEventCommonParam.ParamType.TILE,
        AppEventCommonParam.ParamType.COUNT_UNLOCKED_SONGS,
        AppEventCommonParam.ParamType.DID_PLAYER_EVER_WATCH_REWARD_AD,
        AppEventCommonParam.ParamType.DID_PLAYER_EVER_PAY
        };

        var args = new Dictionary<string, object>();
        AppEventCommonParameters.SetCommonParamList(args, param_Enum_Array);

        // Reads SongParser's curMusic when the method runs, so the clear flag, BPM_BASE and
        // SONG_LIKE describe whichever song is current at that moment. A HighestScore of 0 or less
        // counts as never cleared.
        args["DID_EVER_CLEAR_BEFORE"] = MonoSingleton<SongParser>.Inst.curMusic.HighestScore <= 0 ? "NO" : "YES";
        args["BPM_BASE"] = MonoSingleton<SongParser>.Inst.bpm;
        args["SONG_TITLE"] = songTitle;
        args["SONG_NUMBER"] = songNumber;

        args["SONG_LIKE"] = MonoSingleton<SongParser>.Inst.curMusic.IsLike ? "YES" : "NO";

        SendAppEvent("GAME_STARTED", null, args);
    }

    /// <summary>
    /// Sends the score as valueToSum, so summing GAME_ENDED values totals score across plays.
    /// </summary>
    public void SendAppEventGameEnded(
        int tier,
        int score,
        int curBPM,
        int retryCount,
        int rewardedJewelCount,
        int prevHighScore,
        string songTitle,
        int songNumber)
    {
        AppEventCommonParam.ParamType[] param_Enum_Array = new AppEventCommonParam.ParamType[]{
        AppEventCommonParam.ParamType.PLAY_COUNT_THIS_SONG_BEFORE,
        AppEventCommonParam.ParamType.PLAYER_TOTAL_PLAY_COUNT,
        AppEventCommonParam.ParamType.SESSION_COUNT_PLAY,
        AppEventCommonParam.ParamType.PLATFORM,
        AppEventCommonParam.ParamType.PLAYER_ID,
        AppEventCommonParam.ParamType.PLAYER_DAYS_SINCE_INSTALL,
        AppEventCommonParam.ParamType.IS_SOUND_ON,
        AppEventCommonParam.ParamType.TILE,
        AppEventCommonParam.ParamType.COUNT_UNLOCKED_SONGS,
        AppEventCommonParam.ParamType.DID_PLAYER_EVER_WATCH_REWARD_AD,
        AppEventCommonParam.ParamType.DID_PLAYER_EVER_PAY
        };

        var args = new Dictionary<string, object>();
        AppEventCommonParameters.SetCommonParamList(args, param_Enum_Array);

        string endState = "ETC";
        // Maps tier to an end state: -1 becomes "Failed", 0 to 2 become "1 Star" to "3 Star" (tier
        // 1 gives "2 Star"), and 3 or more becomes "Endless Mode". The initial "ETC" is always
        // replaced by one of these branches.
        if (tier == -1)
            endState = "Failed";
        else if (tier < 3)
            endState = (tier + 1).ToString() + " Star";
        else
            endState = "Endless Mode";

        args["END_STATE"] = endState;
        // Any tier below 3, including -1 for a failed run, is logged as not endless.
        args["IS_ENDLESS_MODE"] = tier < 3 ? "NO" : "YES";
        args["BPM_FINAL"] = curBPM;
        args["BPM_BASE"] = MonoSingleton<SongParser>.Inst.bpm;
        args["SCORE"] = score;
        args["COUNT_CONTINUED"] = retryCount;
        // The continue flag is YES for any retryCount above 0, and the count itself is sent
        // unchanged.
        args["DID_COUNTINUE"] = (retryCount <= 0) ? "NO" : "YES";
        args["JEWEL_REWARDED"] = rewardedJewelCount;
        // A previous high score of 0 yields "N/A". Otherwise the run counts as a new high only if
        // it beats the previous score strictly: with a previous high of 500, a score of 500 gives
        // NO and 501 gives YES.
        args["IS_HIGH_SCORE"] = (prevHighScore == 0) ? "N/A" : ((prevHighScore >= score) ? "NO" : "YES");
        args["SONG_TITLE"] = songTitle;
        args["SONG_NUMBER"] = songNumber;

        SendAppEvent("GAME_ENDED", score, args);
    }

    /// <summary>
    /// Repeats the tier-to-end-state mapping of SendAppEventGameEnded; a change to one mapping has
    /// to be made in the other as well or the two events will disagree.
    /// </summary>
    public void SendAppEventGameContinued(
        int tier,
        int curBPM,
        int retryCount,
        string costType,
        int costInJewel,
        string songTitle,
        int songNumber)
    {
        AppEventCommonParam.ParamType[] param_Enum_Array = new AppEventCommonParam.ParamType[]{
        AppEventCommonParam.ParamType.PLAY_COUNT_THIS_SONG_BEFORE,
        AppEventCommonParam.ParamType.PLAYER_TOTAL_PLAY_COUNT,
        AppEventCommonParam.ParamType.PLAYER_ID,
        AppEventCommonParam.ParamType.PLATFORM,
        AppEventCommonParam.ParamType.PLAYER_DAYS_SINCE_INSTALL,
        AppEventCommonParam.ParamType.IS_SOUND_ON,
        AppEventCommonParam.ParamType.TILE,
        AppEventCommonParam.ParamType.COUNT_UNLOCKED_SONGS,
        AppEventCommonParam.ParamType.DID_PLAYER_EVER_WATCH_REWARD_AD,
        AppEventCommonParam.ParamType.DID_PLAYER_EVER_PAY
        };

        var args = new Dictionary<string, object>();
        AppEventCommonParameters.SetCommonParamList(args, param_Enum_Array);

        string endState = "ETC";
        if (tier == -1)
            endState = "Failed";
        else if (tier < 3)
            endState = (tier + 1).ToString() + " Star";
        else
            endState = "Endless Mode";

        args["END_STATE"] = endState;
        args["IS_ENDLESS_MODE"] = tier < 3 ? "NO" : "YES";
        args["BPM_CURRENT"] = curBPM;
        args["BPM_BASE"] = MonoSingleton<SongParser>.Inst.bpm;
        args["COUNT_CONTINUED_SO_FAR"] = retryCount;
        args["COST_TYPE"] = costType;
        args["COST_IN_JEWELS"] = costInJewel;
        // As in SendAppEventGameStarted, the clear flag comes from the current song in SongParser
        // when the method runs, not from the songTitle or songNumber arguments.
        args["DID_EVER_CLEAR_BEFORE"] = MonoSingleton<SongParser>.Inst.curMusic.HighestScore <= 0 ? "NO" : "YES";
        args["SONG_TITLE"] = songTitle;
        args["SONG_NUMBER"] = songNumber;

        SendAppEvent("GAME_CONTINUED", null, args);
    }

    /// <summary>
    /// WHERE is taken from the caller and is not in the common parameter list, so its value is
    /// exactly the string passed in.
    /// </summary>
    public void SendAppEventSongUnlocked(string costType, int costInJewel, string songTitle, int songNumber, string where)
    {
        AppEventCommonParam.ParamType[] param_Enum_Array = new AppEventCommonParam.ParamType[]{
        AppEventCommonParam.ParamType.PLAYER_ID,
        AppEventCommonParam.ParamType.PLATFORM,
        AppEventCommonParam.ParamType.PLAYER_TOTAL_PLAY_COUNT,
        AppEventCommonParam.ParamType.PLAYER_DAYS_SINCE_INSTALL,
        AppEventCommonParam.ParamType.IS_SOUND_ON,
        AppEventCommonParam.ParamType.TILE,
        AppEventCommonParam.ParamType.FAVORITE_SONG_TITLE,
        AppEventCommonParam.ParamType.COUNT_UNLOCKED_SONGS,
        AppEventCommonParam.ParamType.DID_PLAYER_EVER_WATCH_REWARD_AD,
        AppEventCommonParam.ParamType.DID_PLAYER_EVER_PAY
        };

        var args = new Dictionary<string, object>();
        AppEventCommonParameters.SetCommonParamList(args, param_Enum_Array);

        args["COST_TYPE"] = costType;
        args["COST_IN_JEWELS"] = costInJewel;
        args["SONG_TITLE"] = songTitle;
        args["SONG_NUMBER"] = songNumber;
        args["WHERE"] = where;

        SendAppEvent("SONG_UNLOCKED", null, args);
    }

    /// <summary>
    /// Requests COUNT_UNLOCKED_TILES instead of song counts and leaves out the TILE common
    /// parameter, so the tile being unlocked is described only by TILE_NAME and TILE_NUMBER.
    /// </summary>
    public void SendAppEventTileUnlocked(string costType, int costInJewel, string tileTitle, int tileNumber)
    {
        AppEventCommonParam.ParamType[] param_Enum_Array = new AppEventCommonParam.ParamType[]{
        AppEventCommonParam.ParamType.PLAYER_ID,
        AppEventCommonParam.ParamType.PLATFORM,
        AppEventCommonParam.ParamType.PLAYER_TOTAL_PLAY_COUNT,
        AppEventCommonParam.ParamType.PLAYER_DAYS_SINCE_INSTALL,
        AppEventCommonParam.ParamType.IS_SOUND_ON,
        AppEventCommonParam.ParamType.FAVORITE_SONG_TITLE,
        AppEventCommonParam.ParamType.COUNT_UNLOCKED_TILES,
        AppEventCommonParam.ParamType.DID_PLAYER_EVER_WATCH_REWARD_AD,
        AppEventCommonParam.ParamType.DID_PLAYER_EVER_PAY
        };

        var args = new Dictionary<string, object>();
        AppEventCommonParameters.SetCommonParamList(args, param_Enum_Array);

        args["COST_TYPE"] = costType;
        args["COST_IN_JEWELS"] = costInJewel;
        args["TILE_NAME"] = tileTitle;
        args["TILE_NUMBER"] = tileNumber;

        SendAppEvent("TILE_UNLOCKED", null, args);
    }

    /// <summary>
    /// The previous and new tiles are sent as raw indexes, with no name lookup.
    /// </summary>
    public void SendAppEventTileChanged(int prevTileIndex, int curTileIndex)
    {
        AppEventCommonParam.ParamType[] param_Enum_Array = new AppEventCommonParam.ParamType[]{
        AppEventCommonParam.ParamType.PLAYER_TOTAL_PLAY_COUNT,
        AppEventCommonParam.ParamType.SESSION_COUNT_PLAY,
        AppEventCommonParam.ParamType.PLATFORM,
        AppEventCommonParam.ParamType.PLAYER_ID,
        AppEventCommonParam.ParamType.PLAYER_DAYS_SINCE_INSTALL,
        AppEventCommonParam.ParamType.PLAYER_JEWEL_BALANCE_BEFORE_EVENT,
        AppEventCommonParam.ParamType.IS_SOUND_ON,
        AppEventCommonParam.ParamType.FAVORITE_SONG_TITLE,
        AppEventCommonParam.ParamType.COUNT_UNLOCKED_SONGS,
        AppEventCommonParam.ParamType.DID_PLAYER_EVER_WATCH_REWARD_AD,
        AppEventCommonParam.ParamType.DID_PLAYER_EVER_PAY
        };

        var args = new Dictionary<string, object>();
        AppEventCommonParameters.SetCommonParamList(args, param_Enum_Array);

        args["TILE_TYPE_BEFORE"] = prevTileIndex;
        args["TILE_TYPE_NEW"] = curTileIndex;

        SendAppEvent("TILE_CHANGED", null, args);
    }

    /// <summary>
    /// Jewel count goes both into the parameters and into valueToSum, so summing JEWEL_EARNED
    /// values totals jewels earned; the source is logged as formatted text from the EarnedBy name.
    /// </summary>
    public void SendAppEventJewelEarned(EarnedBy earnedBy, int howManyJewels)
    {
        AppEventCommonParam.ParamType[] param_Enum_Array = new AppEventCommonParam.ParamType[]{
        AppEventCommonParam.ParamType.PLAYER_ID,
        AppEventCommonParam.ParamType.PLATFORM,
        AppEventCommonParam.ParamType.PLAYER_TOTAL_PLAY_COUNT,
        AppEventCommonParam.ParamType.IS_SOUND_ON,
        AppEventCommonParam.ParamType.TILE,
        AppEventCommonParam.ParamType.FAVORITE_SONG_TITLE,
        AppEventCommonParam.ParamType.COUNT_UNLOCKED_SONGS,
        AppEventCommonParam.ParamType.DID_PLAYER_EVER_WATCH_REWARD_AD,
        AppEventCommonParam.ParamType.DID_PLAYER_EVER_PAY,
        AppEventCommonParam.ParamType.PLAYER_JEWEL_BALANCE_BEFORE_EVENT,
        AppEventCommonParam.ParamType.PLAYER_JEWEL_BALANCE_AFTER_EVENT,
        AppEventCommonParam.ParamType.PLAYER_DAYS_SINCE_INSTALL
        };

        var args = new Dictionary<string, object>();
        AppEventCommonParameters.SetCommonParamList(args, param_Enum_Array);

        args["HOW_MANY_JEWELS"] = howManyJewels;
        args["EARNED_BY"] = GetLogTypeString(earnedBy.ToString());

        SendAppEvent("JEWEL_EARNED", howManyJewels, args);
    }

    /// <summary>
    /// Mirrors the earned event: summing JEWEL_CONSUMED values totals jewels spent, grouped by the
    /// formatted Category name.
    /// </summary>
    public void SendAppEventJewelConsumed(Category category, int howManyJewels)
    {
        AppEventCommonParam.ParamType[] param_Enum_Array = new AppEventCommonParam.ParamType[]{
        AppEventCommonParam.ParamType.PLAYER_ID,
        AppEventCommonParam.ParamType.PLATFORM,
        AppEventCommonParam.ParamType.PLAYER_TOTAL_PLAY_COUNT,
        AppEventCommonParam.ParamType.PLAYER_DAYS_SINCE_INSTALL,
        AppEventCommonParam.ParamType.PLAYER_JEWEL_BALANCE_BEFORE_EVENT,
        AppEventCommonParam.ParamType.PLAYER_JEWEL_BALANCE_AFTER_EVENT,
        AppEventCommonParam.ParamType.IS_SOUND_ON,
        AppEventCommonParam.ParamType.TILE,
        AppEventCommonParam.ParamType.FAVORITE_SONG_TITLE,
        AppEventCommonParam.ParamType.COUNT_UNLOCKED_SONGS,
        AppEventCommonParam.ParamType.DID_PLAYER_EVER_WATCH_REWARD_AD,
        AppEventCommonParam.ParamType.DID_PLAYER_EVER_PAY
        };

        var args = new Dictionary<string, object>();
        AppEventCommonParameters.SetCommonParamList(args, param_Enum_Array);

        args["CATEGORY"] = GetLogTypeString(category.ToString());
        args["HOW_MANY_JEWELS"] = howManyJewels;

        SendAppEvent("JEWEL_CONSUMED", howManyJewels, args);
    }

    /// <summary>
    /// Sends the dollar price as valueToSum, so summing PURCHASES values totals revenue in dollars.
    /// </summary>
    public void SendAppEventPurchases(
        int howManyJewels,
        float priceInDollar,
        bool isFirstPay,
        IAPManager.StoreProductType storeProductType)
    {
        AppEventCommonParam.ParamType[] param_Enum_Array = new AppEventCommonParam.ParamType[]{
        AppEventCommonParam.ParamType.NEEDED_JEWELS_FOR_WHAT,
        AppEventCommonParam.ParamType.PLAYER_ID,
        AppEventCommonParam.ParamType.PLATFORM,
        AppEventCommonParam.ParamType.PLAYER_TOTAL_PLAY_COUNT,
        AppEventCommonParam.ParamType.PLAYER_TOTAL_REWARD_AD_COUNT,
        AppEventCommonParam.ParamType.PLAYER_DAYS_SINCE_INSTALL,
        AppEventCommonParam.ParamType.DID_PLAYER_EVER_PAY,
        AppEventCommonParam.ParamType.IS_FIRST_SESSION,
        AppEventCommonParam.ParamType.IS_SOUND_ON,
        AppEventCommonParam.ParamType.TILE,
        AppEventCommonParam.ParamType.FAVORITE_SONG_TITLE,
        AppEventCommonParam.ParamType.COUNT_UNLOCKED_SONGS
        };

        var args = new Dictionary<string, object>();
        AppEventCommonParameters.SetCommonParamList(args, param_Enum_Array);

        args["HOW_MANY_JEWELS"] = howManyJewels;
        args["PRICE_IN_DOLLAR"] = priceInDollar;
        args["IS_FIRST_TIME_PURCHASE"] = isFirstPay ? "YES" : "NO";

        string purchaseType = string.Empty;
        // Turns a store product type into a readable purchase label. Each numbered package, its
        // Sale variant and its Sale2 variant share one label, so the three are not told apart in
        // this event.
        switch (storeProductType)
        {
            case IAPManager.StoreProductType.Jewel1:
                {
                    purchaseType = "Jewel_1";
                }
                break;

            case IAPManager.StoreProductType.Jewel2:
                {
                    purchaseType = "Jewel_2";
                }
                break;

            case IAPManager.StoreProductType.Jewel3:
                {
                    purchaseType = "Jewel_3";
                }
                break;

            case IAPManager.StoreProductType.Jewel4:
                {
                    purchaseType = "Jewel_4";
                }
                break;

            case IAPManager.StoreProductType.Package_1:
            case IAPManager.StoreProductType.Package_Sale_1:
            case IAPManager.StoreProductType.Package_Sale2_1:
                {
                    purchaseType = "TilePack GlobalAnimal";
                }
                break;

            case IAPManager.StoreProductType.Package_2:
            case IAPManager.StoreProductType.Package_Sale_2:
            case IAPManager.StoreProductType.Package_Sale2_2:
                {
                    purchaseType = "TilePack Sale GlobalAnimal";
                }
                break;

            case IAPManager.StoreProductType.Package_3:
            case IAPManager.StoreProductType.Package_Sale_3:
            case IAPManager.StoreProductType.Package_Sale2_3:
                {
                    purchaseType = "TilePack Sale GlobalAnimal & Jewel";
                }
                break;

            case IAPManager.StoreProductType.Package_4:
            case IAPManager.StoreProductType.Package_Sale_4:
            case IAPManager.StoreProductType.Package_Sale2_4:
                {
                    purchaseType = "SongPack";
                }
                break;

            case IAPManager.StoreProductType.Package_5:
            case IAPManager.StoreProductType.Package_Sale_5:
            case IAPManager.StoreProductType.Package_Sale2_5:
                {
                    purchaseType = "SongPack Sale";
                }
                break;

            case IAPManager.StoreProductType.Package_6:
            case IAPManager.StoreProductType.Package_Sale_6:
            case IAPManager.StoreProductType.Package_Sale2_6:
                {
                    purchaseType = "SongPack Sale Jewel";
                }
                break;

            case IAPManager.StoreProductType.Package_7:
            case IAPManager.StoreProductType.Package_Sale_7:
            case IAPManager.StoreProductType.Package_Sale2_7:
                {
                    purchaseType = "JewelPack";
                }
                break;
        }
        // A product type with no case above leaves purchaseType as the empty string, and that
        // empty string is what gets sent.
        args["PURCHASE_TYPE"] = purchaseType;

        SendAppEvent("PURCHASES", priceInDollar, args);
    }

    /// <summary>
    /// Central exit for every Facebook event built in this class. With no parameters dictionary the
    /// event goes out without the version key.
    /// </summary>
    public void SendAppEvent(string appEventName, float? valueToSum = null, Dictionary<string, object> parameters = null)
    {
        // Events raised before the Facebook SDK finishes initializing are dropped, not queued.
        if (!FB.IsInitialized)
            return;

        if (null != parameters)
        {
            // Writes into the caller's dictionary, so the version key stays in that object after
            // the call.
            parameters["VERSION_MOBILE_CLIENT"] = GlobalSetting.ConfigData.AppContentVersion;
        }
        FB.LogAppEvent(appEventName,
                       valueToSum,
                       parameters);
    }

    /// <summary>
    /// Formats an enum name for logging. "NULL" becomes "N/A"; otherwise underscores become spaces,
    /// and any x, y or z standing alone between two underscores then becomes ":", "-" or "+".
    /// </summary>
    public string GetLogTypeString(string enumString)
    {
        // string.Compare is case-sensitive here, so only the exact text "NULL" is mapped to "N/A".
        if (string.Compare(enumString, "NULL") == 0)
            return "N/A";

        var enumLogString = enumString.Replace('_', ' ');
        // These replacements run after the underscores have become spaces, so "A_x_B" first
        // becomes "A x B" and then "A:B"; an x inside a word, as in "Box_B", is left alone.
        enumLogString = enumLogString.Replace(" x ", ":");
        enumLogString = enumLogString.Replace(" y ", "-");
        enumLogString = enumLogString.Replace(" z ", "+");
        return enumLogString;
    }

    /// <summary>
    /// The AppsFlyer methods send one ca_scene value, the raw enum name, under a fixed event name;
    /// they skip the Facebook initialization check and the version key that SendAppEvent adds.
    /// </summary>
    public void SendAppsFlyerEventRewardADPrompt(AdPlacement adPlacement)
    {
        var eventValues = new Dictionary<string, string>();
        eventValues.Add("ca_scene", adPlacement.ToString());
        AppsFlyer.trackRichEvent("ca_ad_rv_prompt", eventValues);
    }

    public void SendAppsFlyerEventRewardADInitiated(AdPlacement adPlacement)
    {
        var eventValues = new Dictionary<string, string>();
        eventValues.Add("ca_scene", adPlacement.ToString());
        AppsFlyer.trackRichEvent("ca_ad_rv_initiated", eventValues);
    }

    public void SendAppsFlyerEventRewardADRequest(AdPlacement adPlacement)
    {
        var eventValues = new Dictionary<string, string>();
        eventValues.Add("ca_scene", adPlacement.ToString());
        AppsFlyer.trackRichEvent("ca_ad_rv_requested", eventValues);
    }

    public void SendAppsFlyerEventRewardADCompleted(AdPlacement adPlacement)
    {
        var eventValues = new Dictionary<string, string>();
        eventValues.Add("ca_scene", adPlacement.ToString());
        AppsFlyer.trackRichEvent("ca_ad_rv_completed", eventValues);
    }

    /// <summary>
    /// GameResult is the only interstitial placement, so ca_scene is always "GameResult" in the
    /// three interstitial events below.
    /// </summary>
    public enum InterstitialADPlcacement
    {
        GameResult
    }

    public void SendAppsFlyerEventInterstitalADReqeust(InterstitialADPlcacement adPlacement)
    {
        var eventValues = new Dictionary<string, string>();
        eventValues.Add("ca_scene", adPlacement.ToString());
        AppsFlyer.trackRichEvent("ca_ad_interstitial_requested", eventValues);
    }

    public void SendAppsFlyerEventInterstitalADCompleted(InterstitialADPlcacement adPlacement)
    {
        var eventValues = new Dictionary<string, string>();
        eventValues.Add("ca_scene", adPlacement.ToString());
        // The completed call is logged under the impression event name, so it is counted when
        // AppsFlyer reports that event.
        AppsFlyer.trackRichEvent("ca_ad_interstitial_impression", eventValues);
    }

    public void SendAppsFlyerEventInterstitalADExit(InterstitialADPlcacement adPlacement)
    {
        var eventValues = new Dictionary<string, string>();
        eventValues.Add("ca_scene", adPlacement.ToString());
        AppsFlyer.trackRichEvent("ca_ad_interstitial_exit", eventValues);
    }
}

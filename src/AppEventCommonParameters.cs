/*
 * Fills an analytics parameter dictionary for app events: each requested parameter type becomes a
 * key named after its enum value. The value is read at call time from player data, the session
 * counters in AppEventManager.m_TempBox, saved preferences, the current scene, the loaded song or
 * tile data. SetCommonParamList passes each listed type to SetParam in order, and the helper
 * methods turn dates, store market, scene type and play counts into reported values.
 */
using UnityEngine;
using System.Collections.Generic;

public class AppEventCommonParameters
{

    /// <summary>
    /// A null list leaves the dictionary untouched. A type listed twice is written twice and the
    /// later value wins, so a second PLAYER_JEWEL_BALANCE_BEFORE_EVENT reports the live balance,
    /// because the first one cleared the cache.
    /// </summary>
    public static void SetCommonParamList(Dictionary<string, object> dicParam, AppEventCommonParam.ParamType[] paramList)
    {
        if (paramList != null)
        {
            for (int i = 0; i < paramList.Length; i++)
            {
                SetParam(dicParam, paramList[i]);
            }
        }
    }

    /// <summary>
    /// Writes through the indexer, so an existing key of the same name is replaced rather than
    /// rejected.
    /// </summary>
    public static void SetParam(Dictionary<string, object> dicParam, AppEventCommonParam.ParamType paramType)
    {
        string strParamType = paramType.ToString();

        switch (paramType)
        {
            case AppEventCommonParam.ParamType.PLATFORM:
                dicParam[strParamType] = GetPlatformName();
                break;
            case AppEventCommonParam.ParamType.PLAYER_ID:
                dicParam[strParamType] = MonoSingleton<PlayerDataManager>.Inst.GetDeviceID();
                break;
            case AppEventCommonParam.ParamType.PLAYER_TOTAL_PLAY_COUNT:
                dicParam[strParamType] = MonoSingleton<PlayerDataManager>.Inst.TotalPlayCount;
                break;
            case AppEventCommonParam.ParamType.PLAYER_TOTAL_REWARD_AD_COUNT:
                dicParam[strParamType] = AppEventManager.m_TempBox.RewardAdCount;
                break;
            case AppEventCommonParam.ParamType.PLAYER_JEWEL_BALANCE_BEFORE_EVENT:
                // Prefers the balance cached before the event; -1 means nothing was cached, so the
                // live jewel count is used. With a cached 120 and a live 90, 120 is reported.
                dicParam[strParamType] = (AppEventManager.m_TempBox.jewelBalanceBeforeEvent != -1 ?
                                          AppEventManager.m_TempBox.jewelBalanceBeforeEvent :
                                          MonoSingleton<PlayerDataManager>.Inst.JewelCount);
                // Cleared after one use so a later event does not report a stale pre-event
                // balance.
                AppEventManager.m_TempBox.jewelBalanceBeforeEvent = -1;
                break;
            case AppEventCommonParam.ParamType.PLAYER_JEWEL_BALANCE_AFTER_EVENT:
                dicParam[strParamType] = MonoSingleton<PlayerDataManager>.Inst.JewelCount;
                break;

            case AppEventCommonParam.ParamType.PLAYER_DAYS_SINCE_INSTALL:
                dicParam[strParamType] = GetDurationAfterAccountCreated();
                break;
            case AppEventCommonParam.ParamType.PLAYER_HOURS_SINCE_LAST_SESSION_END:
                break;
            case AppEventCommonParam.ParamType.PLAYER_DAYS_SINCE_LAST_SESSION_END:
                break;
            case AppEventCommonParam.ParamType.DID_PLAYER_EVER_WATCH_REWARD_AD:
                // Saved flags become YES or NO; an unset key reads as false and reports NO.
                dicParam[strParamType] = (PlayerPrefsX.GetBool(MonoSingleton<AppEventManager>.Inst.KEY_DID_PLAYER_EVER_WATCH_REWARD_AD, false) == false ? "NO" : "YES");
                break;
            case AppEventCommonParam.ParamType.DID_PLAYER_EVER_PAY:
                dicParam[strParamType] = (PlayerPrefsX.GetBool(MonoSingleton<AppEventManager>.Inst.KEY_DID_PLAYER_EVER_PAY, false) == false ? "NO" : "YES");
                break;

            case AppEventCommonParam.ParamType.IS_FIRST_SESSION:
                dicParam[strParamType] = (MonoSingleton<PlayerDataManager>.Inst.IsFirstSession == false ? "NO" : "YES");
                break;
            case AppEventCommonParam.ParamType.SESSION_TIME_IN_SECONDS:
                break;
            case AppEventCommonParam.ParamType.SESSION_TIME_IN_MINUTES:
                break;
            case AppEventCommonParam.ParamType.SESSION_COUNT_PLAY:
                dicParam[strParamType] = AppEventManager.m_TempBox.sessionGamePlayCount;
                break;

            case AppEventCommonParam.ParamType.ORIENTATION:
                break;
            case AppEventCommonParam.ParamType.NEEDED_JEWELS_FOR_WHAT:
                dicParam[strParamType] = MonoSingleton<AppEventManager>.Inst.GetLogTypeString(AppEventManager.m_TempBox.jewelCategory.ToString());
                break;
            case AppEventCommonParam.ParamType.WHERE:
                dicParam[strParamType] = GetWhereSceneType(MonoSingleton<SceneControlManager>.Inst.CurrentSceneType);
                break;
            case AppEventCommonParam.ParamType.IS_SOUND_ON:
                // Google Play reports the sound-effect setting, App Store reports N/A, and any
                // other market adds no key.
                if (GlobalSetting.storeMarket == StoreMarket.GooglePlay)
                {
                    dicParam[strParamType] = ((MonoSingleton<PlayerDataManager>.Inst.IsOnSoundEffect == false) ? "NO" : "YES");
                }
                else if (GlobalSetting.storeMarket == StoreMarket.AppStore)
                {
                    dicParam[strParamType] = "N/A";
                }
                break;
            case AppEventCommonParam.ParamType.TILE:
                dicParam[strParamType] = MonoSingleton<PlayerDataManager>.Inst.TileIndex;
                break;
            case AppEventCommonParam.ParamType.FAVORITE_SONG_TITLE:
                dicParam[strParamType] = GetFavoriteSongsTitle();
                break;

            case AppEventCommonParam.ParamType.COUNT_UNLOCKED_SONGS:
                dicParam[strParamType] = AppEventManager.m_TempBox.UnlockedSongsCount;
                break;
            case AppEventCommonParam.ParamType.PLAY_COUNT_THIS_SONG_BEFORE:
                // Subtracts one from the current song's play count, so a song now at 5 plays
                // reports 4.
                dicParam[strParamType] = MonoSingleton<SongParser>.Inst.curMusic.playCount - 1;
                break;

            case AppEventCommonParam.ParamType.COUNT_UNLOCKED_TILES:
                // Counts tiles across all sheets whose lock type is Free; every other lock type is
                // left out.
                int unlockedTilesCount = 0;
                foreach (TileSheetCustomData td in MonoSingleton<TileData>.Inst.dicTileSheetData.Values)
                {
                    if (td.LockType == TileData.TileLockType.Free)
                    {
                        unlockedTilesCount++;
                    }
                }
                dicParam[strParamType] = unlockedTilesCount;    
                break;
            default:
                break;
        }

    }

    /// <summary>
    /// Returns -1 when no positive creation timestamp is stored, 0 when the stored moment is in the
    /// future or on today's local date, and otherwise truncated whole days: created on the 10th at
    /// 23:00 and read on the 12th at 08:00 is 33 hours, 1.375 days, reported as 1.
    /// </summary>
    public static int GetDurationAfterAccountCreated()
    {
        int unixTimeStamp = PlayerPrefsX.GetInt(MonoSingleton<AppEventManager>.Inst.KEY_W_Date, 0);

        if (unixTimeStamp <= 0)
        {
            return -1;
        }

        // Converted to local time so it compares with DateTime.Now, which is local.
        System.DateTime localDateTime = Utils.UnixTimeStampToDateTime(unixTimeStamp).ToLocalTime();
        System.DateTime currentDateTime = System.DateTime.Now;

        if (localDateTime >= currentDateTime ||
            (localDateTime.Year == currentDateTime.Year && localDateTime.Month == currentDateTime.Month && localDateTime.Day == currentDateTime.Day))
        {
            return 0;
        }

        return Mathf.Max(0, (int)(System.DateTime.Now - localDateTime).TotalDays);
    }

    static string GetPlatformName()
    {
        if (GlobalSetting.storeMarket == StoreMarket.GooglePlay)
        {
            return "Mobile Android";
        }
        else if (GlobalSetting.storeMarket == StoreMarket.AppStore)
        {
            return "Mobile iOS";
        }

        return "N/A";
    }

    /// <summary>
    /// Only Game and Lobby have their own labels; every other scene type reports Etc.
    /// </summary>
    public static string GetWhereSceneType(SceneType sceneType)
    {
        switch (sceneType)
        {
            case SceneType.Game:
                return "In-game";
            case SceneType.Lobby:
                return "Lobby";
            default:
                return "Etc";
        }
    }

    /// <summary>
    /// The strict comparison keeps the first song met in dictionary order on a tie; if no song has
    /// played at all, the title stays empty.
    /// </summary>
    public static string GetFavoriteSongsTitle()
    {
        int maxPlayCount = 0;
        string result = string.Empty;

        foreach (Music music in MonoSingleton<SongData>.Inst.dicMusic.Values)
        {
            if (maxPlayCount < music.playCount)
            {
                maxPlayCount = music.playCount;
                result = music.musicTitle;
            }
        }
        return result;
    }
}

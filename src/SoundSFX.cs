/*
 * Maps sound effect ids to clip names and plays them through SoundManager. SFXIndex lists each
 * clip once in sequence, then adds alias names that reuse those values, so gameplay names and clip
 * names share one table. A static constructor fills that table once. Play and PlayCap look up the
 * clip name and forward it with fixed extra arguments, and PlayCapDelay runs PlayCap later on a
 * coroutine borrowed from a caller's MonoBehaviour.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public enum SFXIndex
{
    /// <summary>
    /// Clip entries run from 0 upward without gaps, and each needs a matching line in the SoundSFX
    /// constructor, or Play logs and returns null for it.
    /// </summary>
    COMMON_CLICK = 0, //
    LOBBY_PLAY,
    LOBBY_PLUS_JEWEL_1, 
    LOBBY_PLUS_JEWEL_2,
    LOBBY_PLUS_JEWEL_3,  //
    LOBBY_MINUS_JEWEL, //
    INGAME_POPUP_REVIVE,
    INGAME_START_BOARD_FLIP,
    INGAME_RANDOM_BOARD_FLIP,
    RESULT_POPUP_DEFAULT,
    RESULT_POPUP_STAR_1,
    RESULT_POPUP_STAR_2,
    RESULT_POPUP_STAR_3,
    RESULT_POPUP_CROWN_1,
    RESULT_POPUP_CROWN_2,
    RESULT_POPUP_CROWN_3,

    START_CAT, START_DOG, START_CAT_2, START_CAT_3, START_CAT_4,
    START_HAMSTER, START_PANDA, START_RABBIT, START_SHARK, START_TURTLE,
    START_CAT_5, START_CAT_6, START_CAT_7, START_DOG_2, START_DOG_3, START_CAT_8,
    START_BIRD,
    SIGNAL,
    SIGNALL_XMAS,

    // Names the game plays under, joined to the clips above.
    Click = COMMON_CLICK,
    /// <summary>
    /// Aliases take the value of an existing entry, so they add no clips and need no table line;
    /// ClickNote1, Block1 and GameStartButton_0 all share START_CAT. Because values repeat,
    /// converting one of them to a string can give any name that has that value.
    /// </summary>
    GamePlayInLobby = LOBBY_PLAY,
    UseJewelInLobby = LOBBY_MINUS_JEWEL,
    UseJewelInGame = LOBBY_MINUS_JEWEL,
    GetJewelInShop2 = LOBBY_PLUS_JEWEL_2,
    ResultPopupDefault = RESULT_POPUP_DEFAULT,
    ResultPopup_RankIcon_1 = RESULT_POPUP_STAR_1,
    ResultPopup_RankIcon_4 = RESULT_POPUP_CROWN_1,
    LobbySignal = SIGNAL,
    LobbySignalChristmas = SIGNALL_XMAS,
    BonusTimeStart = INGAME_START_BOARD_FLIP,
    GetBonusJewel = INGAME_RANDOM_BOARD_FLIP,
    ClickNote1 = START_CAT,
    Block1 = START_CAT,
    GameStartButton_0 = START_CAT,
    Fail = INGAME_POPUP_REVIVE
}

public class SoundSFX
{
    /// <summary>
    /// Keyed by the int value of SFXIndex and filled once by the static constructor before first
    /// use; nothing here changes it afterward, so every lookup sees the same 35 clips.
    /// </summary>
    static Dictionary<int, string> dicString;
    
    static SoundSFX()
    {
        dicString = new Dictionary<int, string>();
        dicString.Add((int)SFXIndex.COMMON_CLICK, "mcpt_common_click");
        dicString.Add((int)SFXIndex.LOBBY_PLAY, "mcpt_lobby_play");
        dicString.Add((int)SFXIndex.LOBBY_PLUS_JEWEL_1, "mcpt_lobby_jewel_get_01");
        dicString.Add((int)SFXIndex.LOBBY_PLUS_JEWEL_2, "mcpt_lobby_jewel_get_02");
        dicString.Add((int)SFXIndex.LOBBY_PLUS_JEWEL_3, "mcpt_lobby_jewel_get_03");
        dicString.Add((int)SFXIndex.LOBBY_MINUS_JEWEL, "mcpt_lobby_use_jewel");
        dicString.Add((int)SFXIndex.INGAME_POPUP_REVIVE, "mcpt_ingame_popup_revive");
        dicString.Add((int)SFXIndex.INGAME_START_BOARD_FLIP, "mcpt_ingame_bonus_time_start");
        dicString.Add((int)SFXIndex.INGAME_RANDOM_BOARD_FLIP, "mcpt_ingame_bonus_time_tile_get");
        dicString.Add((int)SFXIndex.RESULT_POPUP_DEFAULT, "mcpt_result_popup_default");
        dicString.Add((int)SFXIndex.RESULT_POPUP_STAR_1, "mcpt_result_popup_star_01");
        dicString.Add((int)SFXIndex.RESULT_POPUP_STAR_2, "mcpt_result_popup_star_02");
        dicString.Add((int)SFXIndex.RESULT_POPUP_STAR_3, "mcpt_result_popup_star_03");
        dicString.Add((int)SFXIndex.RESULT_POPUP_CROWN_1, "mcpt_result_popup_crown_01");
        dicString.Add((int)SFXIndex.RESULT_POPUP_CROWN_2, "mcpt_result_popup_crown_02");
        dicString.Add((int)SFXIndex.RESULT_POPUP_CROWN_3, "mcpt_result_popup_crown_03");
        dicString.Add((int)SFXIndex.START_CAT, "mcpt_ingame_start_cat");
        dicString.Add((int)SFXIndex.START_DOG, "mcpt_ingame_start_dog");
        dicString.Add((int)SFXIndex.START_CAT_2, "mcpt_ingame_start_cat_2");
        dicString.Add((int)SFXIndex.START_CAT_3, "mcpt_ingame_start_cat_3");
        dicString.Add((int)SFXIndex.START_CAT_4, "mcpt_ingame_start_cat_4");
        dicString.Add((int)SFXIndex.START_HAMSTER, "mcpt_ingame_start_hamster");
        dicString.Add((int)SFXIndex.START_PANDA, "mcpt_ingame_start_panda");
        dicString.Add((int)SFXIndex.START_RABBIT, "mcpt_ingame_start_rabbit");
        dicString.Add((int)SFXIndex.START_SHARK, "mcpt_ingame_start_shark");
        dicString.Add((int)SFXIndex.START_TURTLE, "mcpt_ingame_start_turtle");
        dicString.Add((int)SFXIndex.START_CAT_5, "mcpt_ingame_start_cat_5");
        dicString.Add((int)SFXIndex.START_CAT_6, "mcpt_ingame_start_cat_6");
        dicString.Add((int)SFXIndex.START_CAT_7, "mcpt_ingame_start_cat_7");
        dicString.Add((int)SFXIndex.START_DOG_2, "mcpt_ingame_start_dog_2");
        dicString.Add((int)SFXIndex.START_DOG_3, "mcpt_ingame_start_dog_3");
        dicString.Add((int)SFXIndex.START_CAT_8, "mcpt_ingame_start_cat_8");
        dicString.Add((int)SFXIndex.START_BIRD, "mcpt_ingame_start_bird");
        dicString.Add((int)SFXIndex.SIGNAL, "mcpt_lobby_signal");
        dicString.Add((int)SFXIndex.SIGNALL_XMAS, "mcpt_lobby_signal_xmas");
    }

    public static AudioSource Play(SFXIndex index, bool loop = false, float delay = 0f,
        
        SoundManager.SongCallBack endCallBack = null)
    {
        // Each named SFXIndex member has a table entry, so only a value cast from an int outside
        // the table takes this path.
        if (!dicString.ContainsKey((int)index))
        {
            Debug.Log("not set sound index");
            return null;
        }

        // Always passes DoNotDuck and the same fixed trailing arguments, which callers cannot
        // change through this method.
        return SoundManager.PlaySFX(dicString[(int)index], loop, delay, float.MaxValue, float.MaxValue, default(Vector3), endCallBack, SoundDuckingSetting.DoNotDuck, 0, 1);
    }

    public static AudioSource Play(string clipName, bool loop = false, float delay = 0f, SoundManager.SongCallBack endCallBack = null)
    {
        // Takes a clip name directly and skips the table, for clips that SFXIndex does not list.
        return SoundManager.PlaySFX(clipName, loop, delay, float.MaxValue, float.MaxValue, default(Vector3), endCallBack, SoundDuckingSetting.DoNotDuck, 0, 1);
    }

    /// <summary>
    /// Capped과 Limit은 SFX만 적용된다.
    /// Limit =>  동일 사운드가 제한된 회수보다 더 호출 되었을때 마지막 재생 사운드를 중지하고 새로운 사운드를 재생한다.
    /// Capped => 동일한 사운드가 제한된 회수보다 하나씩 추가해서 다시 호출 되었을때 새로운 사운드 재생이 재생되지 않는다. 
    /// </summary>
    /// <param name="cappedId"></param>
    public static AudioSource PlayCap(SFXIndex index, string cappedId = null)
    {
        if (!dicString.ContainsKey((int)index))
        {
            Debug.Log("not set sound index");
            return null;
        }
        // With no cappedId, the clip's group name from SoundManager is used, so clips in one group
        // share a cap.
        if (string.IsNullOrEmpty(cappedId))
            cappedId = SoundManager.Instance.GetGroupName(dicString[(int)index]);

        return SoundManager.PlayCappedSFX(dicString[(int)index], cappedId, float.MaxValue, float.MaxValue, default(Vector3));
    }

    static IEnumerator ProcessPlayCapDelay(float delay, SFXIndex index, string cappedId = null)
    {
        yield return new WaitForSeconds(delay);
        PlayCap(index, cappedId);
    }

    public static void PlayCapDelay(MonoBehaviour mono, float delay, SFXIndex index, string cappedId = null)
    {
        // SoundSFX is not a MonoBehaviour, so the delay runs on the caller's object; if that
        // object is destroyed or deactivated before the delay ends, the sound does not play.
        mono.StartCoroutine(ProcessPlayCapDelay(delay, index, cappedId));
    }
}

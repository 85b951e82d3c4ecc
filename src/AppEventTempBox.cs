/*
 * Holds counters and pending jewel-event context that AppEventCommonParameters reads; -1 marks no
 * cached balance.
 */
using UnityEngine;

public class AppEventTempBox
{
    public int sessionGamePlayCount = 0;
    public int interstitialPlayCount = 0;
    public int UnlockedSongsCount = 0;
    public int[] PlayCountPerSong;
    public int RewardAdCount = 0;

    public int jewelBalanceBeforeEvent = -1;
    public AppEventManager.NeededJewelsForWhat jewelCategory = AppEventManager.NeededJewelsForWhat.NULL;

}

/*
 * Keeps three daily quests, one per quest type, together with their progress. Start loads the
 * QuestSheet asset into a dictionary keyed by quest index, then either rolls a new set when the
 * saved date is on another day or restores the saved set from JSON in ObscuredPrefs; resuming the
 * app repeats the day check. ClearQuest advances progress from gameplay events, the reward methods
 * pay jewels through PlayerDataManager, and each change is saved at once. objDailyQuestClearAlarm
 * mirrors ExistRecvReward.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using UnityEngine;

public class QuestManager : MonoSingleton<QuestManager>
{
    public GameObject objDailyQuestClearAlarm;
    private TodayQuestData todayQuestData;
    private readonly string KEY_DAILY_QUEST_DATE = "LastDailyQuestDate";
    /// <summary>
    /// Keyed by the sheet's Index column, so a duplicate index makes Add in Start throw.
    /// </summary>
    private Dictionary<int, QuestSheetCustomData> dicQuestSheetDatas = new Dictionary<int, QuestSheetCustomData>();
    public TodayQuestData TodayQuestData { get { return todayQuestData; } }

    private void Start()
    {
        var questSheet = Resources.Load<QuestSheet>("QuestSheet");
        for (int i = 0; i < questSheet.dataArray.Length; i++)
        {
            dicQuestSheetDatas.Add(questSheet.dataArray[i].Index, new QuestSheetCustomData(questSheet.dataArray[i]));
        }
        CheckRefreshQuest();
        objDailyQuestClearAlarm.SetActive(ExistRecvReward());
    }

    private void SetNewQuest()
    {
        // Written and read back in the invariant format, so a change of the device's language or
        // region still parses it.
        ObscuredPrefs.SetString(KEY_DAILY_QUEST_DATE, System.DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture));
        todayQuestData = new TodayQuestData();
        // Types 1 to 3 each get one quest, picked at random from the sheet's quests of that type;
        // a type with no quests falls back to quest index 1.
        for (int i = 0; i < 3; i++)
        {
            List<int> listIndex = new List<int>();
            foreach (var item in dicQuestSheetDatas.Values)
            {
                if (item.Type == i + 1)
                    listIndex.Add(item.Index);
            }
            int questIndex = 1;
            if (listIndex.Count > 0)
                questIndex = listIndex[Random.Range(0, listIndex.Count)];

            todayQuestData.questDatas.Add(new QuestData(questIndex));
        }
        SaveQuestProgress();
    }

    private void CheckRefreshQuest(bool isResume = false)
    {
        // With no saved date, the default is one day back, which gives the day check a time from
        // the previous day.
        var lastDate = System.Convert.ToDateTime(ObscuredPrefs.GetString(KEY_DAILY_QUEST_DATE, System.DateTime.Now.AddDays(-1).ToString(System.Globalization.CultureInfo.InvariantCulture)), System.Globalization.CultureInfo.InvariantCulture);
        if (Utils.IsDifferentDay(lastDate))
        {
            SetNewQuest();
            // A daily quest popup that is open across the rollover is closed, so it does not keep
            // showing the old set.
            if (MonoSingleton<PopupManager>.Inst.CurrentPopupType == PopupType.PopupDailyQuest)
            {
                MonoSingleton<PopupManager>.Inst.CurrentPopup.OnEventClose();
            }
        }
        else if (!isResume)
        {
            todayQuestData = JsonUtility.FromJson<TodayQuestData>(ObscuredPrefs.GetString("DailyQuestProgress", string.Empty));
        }
    }

    private void OnApplicationPause(bool pause)
    {
        if (pause == false)
        {
            CheckRefreshQuest(true);
        }
    }

    private void SaveQuestProgress()
    {
        Debug.Log(JsonUtility.ToJson(todayQuestData));
        ObscuredPrefs.SetString("DailyQuestProgress", JsonUtility.ToJson(todayQuestData));
    }

    /// <summary>
    /// Adds clearCount to every quest of this clear type, capped at Param1. Example: Param1 10,
    /// progress 8, clearCount 5 gives 10. Prefs are written at each step.
    /// </summary>
    public void ClearQuest(QuestClearType clearType, int clearCount = 1)
    {
        int count = 0;
        for (int i = 0; i < todayQuestData.questDatas.Count; i++)
        {
            if (dicQuestSheetDatas[todayQuestData.questDatas[i].index].questClearType == clearType)
            {
                if (todayQuestData.questDatas[i].progress < dicQuestSheetDatas[todayQuestData.questDatas[i].index].Param1)
                {
                    todayQuestData.questDatas[i].progress = System.Math.Min(dicQuestSheetDatas[todayQuestData.questDatas[i].index].Param1, todayQuestData.questDatas[i].progress + clearCount);
                    SaveQuestProgress();
                    if (todayQuestData.questDatas[i].isRecvReward == false)
                    {
                        if (todayQuestData.questDatas[i].progress == dicQuestSheetDatas[todayQuestData.questDatas[i].index].Param1)
                        {
                            // count limits the banner and alarm to the first quest that reaches
                            // its goal in this call.
                            if (count++ == 0)
                            {
                                BannerQuestProgress banner = MonoSingleton<BannerManager>.Inst.Open(BannerType.QuestProgress) as BannerQuestProgress;
                                banner.SetQuestIndex(dicQuestSheetDatas[todayQuestData.questDatas[i].index], todayQuestData.questDatas[i].progress);
                                objDailyQuestClearAlarm.SetActive(true);
                            }
                        }
                    }
                }
            }
        }
    }
    public QuestSheetCustomData GetQuestSheetCustomData(int questIndex)
    {
        return dicQuestSheetDatas[questIndex];
    }
    public void RecvReward(int listIndex)
    {
        // Pays the quest's jewel value and marks it claimed, then recomputes the alarm, since
        // other rewards may still be open.
        MonoSingleton<PlayerDataManager>.Inst.IncreaseJewel(dicQuestSheetDatas[todayQuestData.questDatas[listIndex].index].Jewel, AppEventManager.EarnedBy.Daily_Quest);
        todayQuestData.questDatas[listIndex].isRecvReward = true;
        SaveQuestProgress();
        objDailyQuestClearAlarm.SetActive(ExistRecvReward());
    }

    public void RecvAllCompleteReward(bool byAD)
    {
        // Watching an ad doubles the all-clear reward, so 10 becomes 20.
        if (byAD)
            MonoSingleton<PlayerDataManager>.Inst.IncreaseJewel(MonoSingleton<PlayerDataManager>.Inst.dailyQuestAllClearRewardJewelCount * 2, AppEventManager.EarnedBy.Daily_Quest_All_Complete_By_AD);
        else
            MonoSingleton<PlayerDataManager>.Inst.IncreaseJewel(MonoSingleton<PlayerDataManager>.Inst.dailyQuestAllClearRewardJewelCount,AppEventManager.EarnedBy.Daily_Quest_All_Complete);
        todayQuestData.isAllCompleteRecvReward = true;
        SaveQuestProgress();
        // The alarm is switched off directly, without recomputing ExistRecvReward.
        objDailyQuestClearAlarm.SetActive(false);
    }

    public bool ExistRecvReward()
    {
        // Returns true for any finished quest whose reward is unclaimed, or when all quests are
        // finished and the all-clear reward is unclaimed. An empty quest list counts as all
        // finished.
        int completeCount = 0;
        foreach (var item in todayQuestData.questDatas)
        {
            if (item.progress >= dicQuestSheetDatas[item.index].Param1)
            {
                completeCount++;
                if (item.isRecvReward == false)
                {
                    return true;
                }
            }
        }
        if (completeCount == todayQuestData.questDatas.Count && todayQuestData.isAllCompleteRecvReward == false)
        {
            return true;
        }
        return false;
    }
}

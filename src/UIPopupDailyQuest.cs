/*
 * Shows today's three daily quests and the all-clear reward. Start fills the texts once and counts
 * finished quests for the summary, then RefreshView sets the claim buttons, completed marks, share
 * button and all-clear widgets from the quest data. RefreshView runs again after each single claim
 * and when the app resumes. A single claim keeps the popup open, but the all-clear reward, normal
 * or doubled through an ad, closes it before the reward popup opens.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPopupDailyQuest : Popup
{
    /// <summary>
    /// The per-quest arrays and every loop assume today's quest list has exactly this many entries.
    /// </summary>
    static int NUM_MISSION = 3;

    public Text TextAllCompleteRewardJewelCount;
    public Text TextAllMissionProgress;
    public GameObject[] ObjsActiveByAllComplete;
    public GameObject ObjInfoAllCompleted;
    public Button ButtonAllCompleteReward;
    public GameObject ObjShareButton;

    // 퀘스트 1 ~ 3
    public Text[] TextTitle = new Text[NUM_MISSION];
    public Text[] TextDesc = new Text[NUM_MISSION];
    public Text[] TextRewardJewelCount = new Text[NUM_MISSION];
    public Text[] TextMissionProgress = new Text[NUM_MISSION];

    public GameObject[] ObjButtonsClaim = new GameObject[NUM_MISSION];
    public GameObject[] ObjInfoCompleted = new GameObject[NUM_MISSION];

    void Start()
    {
        // The all-clear widgets and the share button start hidden; later code turns them on only
        // when their condition holds.
        for (int i = 0; i < ObjsActiveByAllComplete.Length; ++i)
            ObjsActiveByAllComplete[i].SetActive(false);

        ObjShareButton.SetActive(false);
        // Set Texts
        int numClearMission = 0;
        for (int i = 0; i < NUM_MISSION; ++i)
        {
            QuestData questData = MonoSingleton<QuestManager>.Inst.TodayQuestData.questDatas[i];
            QuestSheetCustomData customData = MonoSingleton<QuestManager>.Inst.GetQuestSheetCustomData(questData.index);

            MonoSingleton<LocalizingStringManager>.Inst.SetFont(TextTitle[i]);
            MonoSingleton<LocalizingStringManager>.Inst.SetFont(TextDesc[i]);
            MonoSingleton<LocalizingStringManager>.Inst.SetFont(TextMissionProgress[i]);
            TextTitle[i].text = MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("QUEST_TITLE_" + customData.Cleartype);
            TextDesc[i].text = string.Format(MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("QUEST_DESC_" + customData.Cleartype), customData.Param1);
            TextRewardJewelCount[i].text = customData.Jewel.ToString();
            TextMissionProgress[i].text = string.Format("{0} / {1}", questData.progress, customData.Param1);

            // A share quest moves the single share button onto that quest's claim button position.
            if (customData.questClearType == QuestClearType.SHARE_WITH_FRIENDS)
            {
                ObjShareButton.SetActive(true);
                ObjShareButton.transform.position = ObjButtonsClaim[i].transform.position;
            }

            // Here a quest counts as done once progress reaches Param1, claimed or not.
            // RefreshView counts only claimed quests.
            if (questData.progress >= customData.Param1)
            {
                ++numClearMission;
            }
        }

        TextAllCompleteRewardJewelCount.text = MonoSingleton<PlayerDataManager>.Inst.dailyQuestAllClearRewardJewelCount.ToString();
        TextAllMissionProgress.text = string.Format("{0} / {1}", numClearMission, NUM_MISSION);

        // Set props
        RefreshView();
    }

    /// <summary>
    /// Rebuilds the view from the quest data, so it can run repeatedly. A claim button shows only
    /// for an unclaimed quest whose progress reaches Param1. The share button hides once the share
    /// quest reaches that point or is claimed.
    /// </summary>
    private void RefreshView()
    {
        int numClearMission = 0;

        for (int i = 0; i < NUM_MISSION; ++i)
        {
            QuestData questData = MonoSingleton<QuestManager>.Inst.TodayQuestData.questDatas[i];
            QuestSheetCustomData customData = MonoSingleton<QuestManager>.Inst.GetQuestSheetCustomData(questData.index);

            // The completed mark shows exactly when the quest's reward has been received.
            ObjInfoCompleted[i].SetActive(questData.isRecvReward);
            
            if (questData.isRecvReward == true)
            {
                ObjButtonsClaim[i].SetActive(false);
                ++numClearMission;

                if (customData.questClearType == QuestClearType.SHARE_WITH_FRIENDS)
                    ObjShareButton.SetActive(false);
            }
            else
            {
                // 수령조건 완료
                if (questData.progress >= customData.Param1)
                {
                    ObjButtonsClaim[i].SetActive(true);

                    if (customData.questClearType == QuestClearType.SHARE_WITH_FRIENDS)
                        ObjShareButton.SetActive(false);
                }
            }
        }

        // The all-clear marker is reset on each pass and comes back only when every quest is
        // claimed and the all-clear reward is taken.
        ObjInfoAllCompleted.SetActive(false);

        // 전체보상이 가능한 상태일 때
        if (numClearMission == NUM_MISSION)
        {
            for (int i = 0; i < ObjsActiveByAllComplete.Length; ++i)
                ObjsActiveByAllComplete[i].SetActive(true);

            // After the all-clear reward is claimed its button is disabled; until then the ad
            // offer shows and its prompt is logged.
            if (MonoSingleton<QuestManager>.Inst.TodayQuestData.isAllCompleteRecvReward)
            {
                ObjInfoAllCompleted.SetActive(true);
                ButtonAllCompleteReward.interactable = false;
            }
            else
                MonoSingleton<AppEventManager>.Inst.SendAppsFlyerEventRewardADPrompt(AppEventManager.AdPlacement.Daily_Quest);
        }
    }

    void Update() 
    {
    }


    /// <summary>
    /// Rebuilds the view when the app resumes (pause is false), not when it pauses.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (pause == false)
        {
            RefreshView();
        }
    }

    public void OnPressButtonShare()
    {
        SoundSFX.Play(SFXIndex.Click);
        MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupShareWithFriends, MonoSingleton<UIManager>.Inst.OnShareWithFriends);
    }

    /// <summary>
    /// The quest's sheet data is read before RecvReward and supplies the jewel amount shown. The
    /// view refreshes before the reward popup opens, so the claim button is already hidden.
    /// </summary>
    public void OnPressRecvRewardQuest(int index)
    {
        QuestData questData = MonoSingleton<QuestManager>.Inst.TodayQuestData.questDatas[index];
        QuestSheetCustomData customData = MonoSingleton<QuestManager>.Inst.GetQuestSheetCustomData(questData.index);

        MonoSingleton<QuestManager>.Inst.RecvReward(index);
        RefreshView();

        UIPopupRewardJewel popupRewardJewel = MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupRewardJewel) as UIPopupRewardJewel;
        popupRewardJewel.SetData(customData.Jewel, UIPopupRewardJewel.ByWhere.RewardDailyQuest);
    }

    /// <summary>
    /// Claims the all-clear reward with false and closes before opening the reward popup with the
    /// base amount.
    /// </summary>
    public void OnPressRecvRewardAllComplete()
    {
        MonoSingleton<QuestManager>.Inst.RecvAllCompleteReward(false);
        OnEventClose();

        UIPopupRewardJewel popupRewardJewel = MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupRewardJewel) as UIPopupRewardJewel;
        popupRewardJewel.SetData(MonoSingleton<PlayerDataManager>.Inst.dailyQuestAllClearRewardJewelCount, UIPopupRewardJewel.ByWhere.RewardDailyQuest);
    }

    public void OnPressRecvRewardAllCompleteByAD()
    {
        MonoSingleton<AdNetworkManager>.Inst.ShowRewardVideoAd(AppEventManager.AdPlacement.Daily_Quest,
            () =>
            {
                MonoSingleton<QuestManager>.Inst.RecvAllCompleteReward(true);
                OnEventClose();
                // reward popup
                UIPopupRewardJewel popupRewardJewel = MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupRewardJewel) as UIPopupRewardJewel;
                // The ad path claims with true and shows twice the base all-clear amount.
                popupRewardJewel.SetData(MonoSingleton<PlayerDataManager>.Inst.dailyQuestAllClearRewardJewelCount * 2, UIPopupRewardJewel.ByWhere.ETC);
            }
            );
    }

    /// <summary>
    /// Plays the click sound before the base close.
    /// </summary>
    public override void OnEventClose()
    {
        SoundSFX.Play(SFXIndex.Click);
        base.OnEventClose();
    }
}

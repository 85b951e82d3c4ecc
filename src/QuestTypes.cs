using UnityEngine;
using System.Collections.Generic;
using System;

public enum QuestClearType
{
    NONE,

    /// <summary>
    /// P1 : 클리어해야 하는 플레이수 기입
    /// 내용 : 타일뒤집기 게임 playing 이벤트 카운트
    /// </summary>
    PLAY,

    /// <summary>
    /// P1 : 날짜 기입
    /// (번외, 퀘스트 진행 로컬 적용에서 날짜 바뀌었을시 퀘스트 초기화.)
    /// 내용 : 게임 끄고 다음날 처음 // 일일 초기화
    /// </summary>
    LOGIN_DAY,

    /// <summary>
    /// P1 : 클리어해야 하는 타일 셋트 기입
    /// 내용 : 타일셋트 선택시 이벤트 카운트
    /// </summary>
    SKIN_CHANGE,

    /// <summary>
    /// P1 : 리뷰에 대한 체크값 초기값은 0 이며, 리뷰 제출시 1로 만들어서 클리어 처리한다. ex)값이 1 이상일때 클리어처리..
    /// </summary>
    APP_RATE,


    /// <summary>
    /// P1 : 무시하는 문자열 ex) CLEAN
    /// 
    /// 내용 : 일일 퀘스트 전체 완료후 보상 받기
    /// </summary>
    QUEST_ALL_CLEAR,

    /// <summary>
    /// 퀘스트 바로 완료
    /// </summary>
    JUST_CLEAR,

    /// <summary>
    /// p1 : mission_XXX /// set 최신화
    /// 
    /// 
    /// p2 : all clear 
    /// 
    /// 미션팩 전부 클리어 체크
    /// 
    /// </summary>
    MISSION_COMPLETE_COUNT,

    /// <summary>
    /// 음악 프리뷰 플레이 횟수
    /// </summary>
    MISSION_PACK_PREVIEW,

    SHARE_WITH_FRIENDS,

    PLAY_SONG_NORMAL,
    PLAY_SONG_HARD,
    GET_SONG_STAR_COUNT,
    GET_SONG_CROWN_COUNT,

    PLAY_SONG = PLAY
}

/// <summary>
/// Serialized progress for one quest row.
/// </summary>
[Serializable]
public class QuestData
{
    ///해당 색인은 Quest.xls 참조.
    public int index;

    ///해당 색인에 대한 처리 현황                                                                                                              
    public int progress;

    /// <summary>
    /// 인식을 제외하지 않은 True, False로 뜨거나 처리가 안일어 나게 하는 설계
    /// </summary>
    public bool isRecvReward;
    /// <summary>
    /// A new record starts with no progress and no reward received.
    /// </summary>
    public QuestData(int index)
    {
        this.index = index;
        this.progress = 0;
        this.isRecvReward = false;
    }
}

/// <summary>
/// One day's quest records plus the flag for the all-clear reward.
/// </summary>
[Serializable]
public class TodayQuestData
{
    public bool isAllCompleteRecvReward;
    public List<QuestData> questDatas = new List<QuestData>();
}

[Serializable]
public class QuestSheetCustomData : QuestSheetData
{
    public QuestClearType questClearType;

    public QuestSheetCustomData(QuestSheetData sheet)
    {
        Index = sheet.Index;
        Type = sheet.Type;
        Cleartype = sheet.Cleartype;
        Jewel = sheet.Jewel;
        Param1 = sheet.Param1;
        // Parsing ignores case but throws when Cleartype names no QuestClearType member.
        questClearType = (QuestClearType)Enum.Parse(typeof(QuestClearType), sheet.Cleartype, true);
    }
}

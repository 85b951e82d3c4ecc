/*
 * Signs the player in to Google Play Games through Unity's Social API, then caches which
 * achievements are already completed so each one is reported at most once. IsLogin mirrors the
 * last sign-in result. loginCallBack holds one action that runs after the next successful sign-in,
 * which is how ShowLeaderBoard resumes itself. Scores and achievements are only sent while IsLogin
 * is true.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using System;

public class GPGSManager : MonoSingleton<GPGSManager>
{
    public bool IsLogin = false;
    /// <summary>
    /// Keyed by achievement id and filled only by LoadAchievementsCallBack, so an id missing from
    /// the last load is never reported.
    /// </summary>
    public Dictionary<string, bool> dicAchievementsCompleted = new Dictionary<string, bool>();
    private Action loginCallBack;

    public void Init()
    {
        IsLogin = false;
        PlayGamesPlatform.Activate();
    }

    public void Login()
    {
        // Activate runs before authenticating whenever no sign-in has succeeded yet, because
        // LogOut later casts Social.Active to PlayGamesPlatform.
        if (!IsLogin)
            Init();

        if (!Social.localUser.authenticated)
        {
            Social.localUser.Authenticate(LoginCallBack);
        }
    }

    public void LogOut()
    {
        if (Social.localUser.authenticated)
        {
            PlayGamesPlatform myClient = (PlayGamesPlatform)Social.Active;
            myClient.SignOut();
            IsLogin = false;
        }
    }

    public void LoginOrLogout()
    {
        if (Social.localUser.authenticated)
        {
            LogOut();
        }
        else
        {
            Login();
        }
    }

    public void LoginCallBack(bool result)
    {
        Debug.Log("GPGS LoginCallBack : result = " + result);
        // A failed sign-in leaves loginCallBack set, so the pending action waits for the next
        // successful one.
        IsLogin = result;
        if (result == true)
        {
            Social.LoadAchievements(LoadAchievementsCallBack);

            if (loginCallBack != null)
            {
                loginCallBack();
                // Cleared after it runs so the action fires only once.
                loginCallBack = null;
            }
        }
    }


    public string GetUserName()
    {
        string strResult = string.Empty;

        if (Social.localUser.authenticated)
        {
            strResult = Social.localUser.userName;
        }

        return strResult;
    }

    public void ShowLeaderBoard()
    {
        if (Social.localUser.authenticated)
        {
            Social.ShowLeaderboardUI();
        }
        else
        {
            // Re-enters this method after sign-in, when the authenticated branch opens the UI.
            loginCallBack = ShowLeaderBoard;
            Login();
        }
    }

    public void ShowAchievement()
    {
        if (Social.localUser.authenticated)
        {
            Social.ShowAchievementsUI();
        }
        else
        {
            Login();
        }
    }

    public void DoAchievement(string achievementID)
    {
        // Reports only ids that the loaded list marks as incomplete; marking them true on success
        // stops repeat reports.
        if (IsLogin && dicAchievementsCompleted.ContainsKey(achievementID) && dicAchievementsCompleted[achievementID] == false)
        {
            Social.ReportProgress(achievementID, 100.0, (bool success) =>
            {
                Debug.Log("DoAchievement result : " + success);
                if (success == true)
                {
                    if (dicAchievementsCompleted.ContainsKey(achievementID))
                        dicAchievementsCompleted[achievementID] = true;
                }
            });
        }
    }

    void LoadAchievementsCallBack(IAchievement[] result)
    {
        // A null result keeps the previous entries instead of clearing them.
        if (result != null)
        {
            dicAchievementsCompleted.Clear();

            foreach (IAchievement achievement in result)
            {
                dicAchievementsCompleted.Add(achievement.id, achievement.completed);
            }
        }
    }

    public void UpdateScoreRank()
    {
        if (IsLogin == true)
        {
            Social.ReportScore(SongData.Inst.GetTotalScore(), "YOUR_LEADERBOARD_ID", (bool success) =>
            {
                Debug.Log("UpdateStarLeaderBoard result : " + success);
            });
        }
    }
}

// Stand-in for Google Play Games Services for Unity (GooglePlayGames). Not the real plugin and no
// network: sign-in gives a local player, and scores and achievement progress are kept for the
// run. The "screens" it would open are written to the log.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesAchievement : IAchievement
    {
        public string id { get; set; }
        public double percentCompleted { get; set; }
        public bool completed { get { return percentCompleted >= 100.0; } }
    }

    public class PlayGamesLocalUser : ILocalUser
    {
        internal bool signedIn;

        public string userName { get { return signedIn ? "Local Player" : string.Empty; } }
        public string id { get { return signedIn ? "g00000000000000000001" : string.Empty; } }
        public bool authenticated { get { return signedIn; } }

        /// <summary>
        /// Sign-in here succeeds at once and calls back before returning; the real plugin signs in
        /// through Google Play and can fail or answer later.
        /// </summary>
        public void Authenticate(Action<bool> callback)
        {
            signedIn = true;
            Debug.Log("Play Games signed in as Local Player");
            if (callback != null) callback(true);
        }
    }

    public class PlayGamesPlatform : ISocialPlatform
    {
        static PlayGamesPlatform instance = new PlayGamesPlatform();

        readonly PlayGamesLocalUser user = new PlayGamesLocalUser();
        readonly Dictionary<string, long> scores = new Dictionary<string, long>();
        readonly Dictionary<string, double> achievements = new Dictionary<string, double>();

        PlayGamesPlatform() { }

        public static PlayGamesPlatform Instance { get { return instance; } }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = instance;
            return instance;
        }

        // The best score reported per leaderboard id this run.
        public IReadOnlyDictionary<string, long> Scores { get { return scores; } }

        public ILocalUser localUser { get { return user; } }

        public void SignOut()
        {
            user.signedIn = false;
            Debug.Log("Play Games signed out");
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!user.signedIn)
            {
                if (callback != null) callback(false);
                return;
            }
            long best;
            // Only the highest score per board is kept here; the real call sends each reported
            // score to the service.
            if (!scores.TryGetValue(board, out best) || score > best) scores[board] = score;
            if (callback != null) callback(true);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (!user.signedIn)
            {
                if (callback != null) callback(false);
                return;
            }
            double kept;
            if (!achievements.TryGetValue(achievementID, out kept) || progress > kept) achievements[achievementID] = progress;
            if (callback != null) callback(true);
        }

        /// <summary>
        /// Only achievements reported this run are listed here, unlike the real service, which
        /// lists every achievement of the game.
        /// </summary>
        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            IAchievement[] result = !user.signedIn ? new IAchievement[0] : achievements
                .Select(a => (IAchievement)new PlayGamesAchievement { id = a.Key, percentCompleted = a.Value })
                .ToArray();
            if (callback != null) callback(result);
        }

        public void ShowLeaderboardUI()
        {
            if (!user.signedIn)
            {
                Debug.LogError("ShowLeaderboardUI can only be called after authentication.");
                return;
            }
            Debug.Log("Play Games leaderboard screen opened {" +
                string.Join(", ", scores.OrderBy(s => s.Key, StringComparer.Ordinal).Select(s => s.Key + "=" + s.Value)) + "}");
        }

        public void ShowAchievementsUI()
        {
            if (!user.signedIn)
            {
                Debug.LogError("ShowAchievementsUI can only be called after authentication.");
                return;
            }
            Debug.Log("Play Games achievements screen opened {" +
                string.Join(", ", achievements.OrderBy(a => a.Key, StringComparer.Ordinal)
                    .Select(a => a.Key + "=" + a.Value.ToString(CultureInfo.InvariantCulture) + "%")) + "}");
        }
    }
}

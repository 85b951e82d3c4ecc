// Stand-in for the Unity engine's UnityEvent, SceneManager and social platform interfaces. Not
// Unity: plain replacements. Persistent listeners are the calls a scene wires in the editor;
// they are copied (and re-pointed) when an object is instantiated, runtime listeners are not.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        sealed class PersistentCall
        {
            public Object target;
            public string method;
            public object[] arguments;
        }

        readonly List<PersistentCall> persistent = new List<PersistentCall>();

        // Wires target.method as the editor would; fixed arguments are passed instead of the event's.
        public void AddPersistentListener(Object target, string methodName, params object[] fixedArguments)
        {
            persistent.Add(new PersistentCall { target = target, method = methodName, arguments = fixedArguments.Length > 0 ? fixedArguments : null });
        }

        // Whether target.method is wired here; a call wired with fixed arguments only for those.
        public bool Calls(Object target, string methodName, object[] arguments)
        {
            return persistent.Any(call => ReferenceEquals(call.target, target) && call.method == methodName
                && (call.arguments == null || call.arguments.SequenceEqual(arguments)));
        }

        internal UnityEventBase CloneWith(Func<Object, Object> remap)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (PersistentCall call in persistent)
                copy.persistent.Add(new PersistentCall { target = remap(call.target), method = call.method, arguments = call.arguments });
            return copy;
        }

        protected void InvokePersistent(object[] eventArguments)
        {
            foreach (PersistentCall call in persistent.ToArray())
            {
                if (!call.target) continue;
                object[] args = call.arguments ?? eventArguments;
                if (EngineHost.HasMethod(call.target, call.method, args.Length)) EngineHost.CallMessage(call.target, call.method, args);
                else EngineHost.CallMessage(call.target, call.method);
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { calls.Add(call); }

        public void Invoke()
        {
            InvokePersistent(new object[0]);
            foreach (UnityAction call in calls.ToArray()) call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { calls.Add(call); }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
            foreach (UnityAction<T0> call in calls.ToArray()) call(arg0);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Scene is a sealed class in this stub, so a Scene can be null and two Scene objects compare
    /// by reference, unlike Unity, where Scene is a struct.
    /// </summary>
    public sealed class Scene
    {
        public Scene(string name) { this.name = name; }
        public string name { get; private set; }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { EngineHost.LoadScene(sceneName); }
    }
}

namespace UnityEngine.SocialPlatforms
{
    /// <summary>
    /// Unity's IUserProfile also declares isFriend, state and image, which this stub leaves out.
    /// </summary>
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    /// <summary>
    /// Unity's IAchievement also has ReportProgress, hidden and lastReportedDate, which this stub
    /// leaves out.
    /// </summary>
    public interface IAchievement
    {
        string id { get; set; }
        double percentCompleted { get; set; }
        bool completed { get; }
    }

    /// <summary>
    /// Unity's ISocialPlatform also declares user, leaderboard and description loading, which this
    /// stub does not have.
    /// </summary>
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void LoadAchievements(Action<IAchievement[]> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }
}

namespace UnityEngine
{
    // The engine's social API forwards to the active platform. Before a platform is activated
    // there is no signed-in user and every call fails.
    public static class Social
    {
        sealed class NoPlatform : ISocialPlatform, ILocalUser
        {
            public ILocalUser localUser { get { return this; } }
            public string userName { get { return string.Empty; } }
            public string id { get { return string.Empty; } }
            public bool authenticated { get { return false; } }
            public void Authenticate(Action<bool> callback) { callback(false); }
            public void LoadAchievements(Action<IAchievement[]> callback) { callback(null); }
            public void ReportProgress(string achievementID, double progress, Action<bool> callback) { callback(false); }
            public void ReportScore(long score, string board, Action<bool> callback) { callback(false); }
            public void ShowAchievementsUI() { }
            public void ShowLeaderboardUI() { }
        }

        internal static void Reset() { Active = new NoPlatform(); }

        public static ISocialPlatform Active { get; set; } = new NoPlatform();
        public static ILocalUser localUser { get { return Active.localUser; } }
        public static void LoadAchievements(Action<IAchievement[]> callback) { Active.LoadAchievements(callback); }
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
        public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
        public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
    }
}

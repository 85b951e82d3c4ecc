// Stand-in for the Facebook SDK for Unity (Facebook.Unity). Not the real SDK and no network:
// init succeeds on a later frame, and app events are written to the log, one line each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public static class FB
    {
        sealed class State
        {
            public bool initialized;
            public FBDriver driver;
        }

        static State state = new State();

        public static bool IsInitialized { get { return state.initialized; } }

        // Answers on a later frame, as the SDK does: IsInitialized turns true, then the callback runs.
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
        {
            if (state.driver == null)
            {
                state.driver = EngineHost.Hidden<FBDriver>("FacebookSDK");
            }
            state.driver.Later(() =>
            {
                state.initialized = true;
                if (onInitComplete != null) onInitComplete();
            });
        }

        public static void ActivateApp()
        {
            RequireInit();
            Debug.Log("Facebook app activated");
        }

        // One log line: "Facebook event NAME value=V {KEY=value, ...}", parameters sorted by key.
        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            RequireInit();
            string value = valueToSum.HasValue ? valueToSum.Value.ToString(CultureInfo.InvariantCulture) : "none";
            IEnumerable<string> pairs = (parameters ?? new Dictionary<string, object>())
                .OrderBy(p => p.Key, StringComparer.Ordinal)
                .Select(p => p.Key + "=" + (p.Value == null ? "null" : Convert.ToString(p.Value, CultureInfo.InvariantCulture)));
            Debug.Log("Facebook event " + logEvent + " value=" + value + " {" + string.Join(", ", pairs) + "}");
        }

        static void RequireInit()
        {
            if (!state.initialized)
                throw new NullReferenceException("Facebook object is not yet loaded.  Did you call FB.Init()?");
        }
    }

    // Runs the SDK's queued answers in Update, each on a frame after the one it was queued in.
    sealed class FBDriver : MonoBehaviour
    {
        readonly List<KeyValuePair<int, Action>> queue = new List<KeyValuePair<int, Action>>();

        internal void Later(Action action) { queue.Add(new KeyValuePair<int, Action>(Time.frameCount, action)); }

        void Update()
        {
            foreach (var p in queue.ToArray())
            {
                if (p.Key >= Time.frameCount) continue;
                queue.Remove(p);
                try { p.Value(); }
                catch (Exception e) { EngineHost.HandleException(e); }
            }
        }
    }
}

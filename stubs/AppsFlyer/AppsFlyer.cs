// Stand-in for the AppsFlyer attribution SDK for Unity. Not the real SDK and no network: each
// tracked event is written to the log, one line each.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AppsFlyer
{
    sealed class State
    {
        public string devKey;
        public string appId;
    }

    static State state = new State();

    public static void setAppsFlyerKey(string key) { state.devKey = key; }

    public static void setAppID(string appID) { state.appId = appID; }

    public static void init(string devKey)
    {
        state.devKey = devKey;
        Debug.Log("AppsFlyer started (app id " + (state.appId ?? "none") + ")");
    }

    // One log line: "AppsFlyer event NAME {key=value, ...}", values sorted by key.
    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        IEnumerable<string> pairs = (eventValues ?? new Dictionary<string, string>())
            .OrderBy(p => p.Key, StringComparer.Ordinal)
            .Select(p => p.Key + "=" + p.Value);
        Debug.Log("AppsFlyer event " + eventName + " {" + string.Join(", ", pairs) + "}");
    }
}

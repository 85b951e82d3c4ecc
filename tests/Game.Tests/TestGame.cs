/*
 * Boots the game in-process through Player.Program.Boot after handing its settings to EngineHost,
 * and moves it only by whole frames, 60 per game second. Static fields of the game's and
 * EngineHost's assemblies are recorded when this class is first used and are put back by
 * ResetStatics before each boot, so many boots can run in one process. The assembly attribute
 * turns off parallel test runs because all tests share these statics and the engine. Boot keeps
 * its arguments in a closure, so Relaunch starts again with the same save folder. The remaining
 * helpers read the current scene objects, popups and log lines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Boots the game as the player does, from a fresh save folder, and runs frames.
    /// </summary>
    static class TestGame
    {
        /// <summary>
        /// Types whose namespace equals one of these exactly are skipped; Contains compares whole
        /// strings, so any namespace not listed is recorded.
        /// </summary>
        static readonly string[] EngineNamespaces = { "UnityEngine", "UnityEngine.UI", "UnityEngine.EventSystems", "UnityEngine.Events", "UnityEngine.SceneManagement", "UnityEngine.SocialPlatforms" };

        // The statics of the game and the stand-ins as a new process has them (the engine resets
        // its own): initial values, with whether a collection started empty.
        static readonly List<Tuple<FieldInfo, object, bool>> initialStatics = Snapshot();

        /// <summary>
        /// Runs each class constructor first, so the recorded value is the initialized one. Open
        /// generic types are skipped because their statics cannot be read without type arguments,
        /// and constants have no field to reset. DeclaredOnly keeps inherited statics from being
        /// recorded twice. The third item is true when the value was an ICollection with Count 0.
        /// </summary>
        static List<Tuple<FieldInfo, object, bool>> Snapshot()
        {
            var list = new List<Tuple<FieldInfo, object, bool>>();
            foreach (Assembly assembly in new[] { typeof(GameManager).Assembly, typeof(EngineHost).Assembly })
                foreach (Type type in assembly.GetTypes())
                {
                    if (type.ContainsGenericParameters || EngineNamespaces.Contains(type.Namespace)) continue;
                    RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                    foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsLiteral)
                        {
                            object value = f.GetValue(null);
                            list.Add(Tuple.Create(f, value, value is ICollection c && c.Count == 0));
                        }
                }
            return list;
        }

        /// <summary>
        /// Readonly fields are never reassigned: only those that started as an empty list or
        /// dictionary are cleared, and the rest stay as they are. Other fields get their recorded
        /// value back when it is null, a value type, a string, a delegate, or an object of a
        /// foreign type that did not start as an empty collection. Own-type objects and collections
        /// that started empty get a new instance built with a non-public constructor allowed, so a
        /// static List that started empty becomes a new empty List.
        /// </summary>
        static void ResetStatics()
        {
            foreach (var initial in initialStatics)
            {
                FieldInfo f = initial.Item1;
                object value = initial.Item2;
                bool emptyCollection = initial.Item3;
                if (f.IsInitOnly)
                {
                    if (emptyCollection && f.GetValue(null) is IList list) list.Clear();
                    else if (emptyCollection && f.GetValue(null) is IDictionary map) map.Clear();
                }
                else if (value == null || value is ValueType || value is string || value is Delegate || !(emptyCollection || IsOwnType(value.GetType())))
                    f.SetValue(null, value);
                else
                    f.SetValue(null, Activator.CreateInstance(value.GetType(), true));
            }
        }

        static bool IsOwnType(Type type)
        {
            return type.Assembly == typeof(GameManager).Assembly || type.Assembly == typeof(EngineHost).Assembly;
        }

        /// <summary>
        /// The save folder of the latest Boot.
        /// </summary>
        public static string DataPath { get; private set; }
        /// <summary>
        /// Null until the first Boot; afterwards it holds that Boot's arguments.
        /// </summary>
        static Action relaunch;

        public static void Boot(string scene = "FirstLoad", string dataPath = null, SystemLanguage language = SystemLanguage.English,
            bool offline = false, string stubServer = null, RuntimePlatform platform = RuntimePlatform.Android, int? seed = 0)
        {
            // Without a path, each Boot gets a new "game-test-" temp folder and so starts with no
            // save.
            DataPath = dataPath ?? Directory.CreateTempSubdirectory("game-test-").FullName;
            // The closure captures this local, so a later Relaunch keeps this folder.
            string path = DataPath;
            relaunch = () => Boot(scene, path, language, offline, stubServer, platform, seed);
            EngineHost.PersistentDataPath = DataPath;
            EngineHost.Language = language;
            EngineHost.Platform = platform;
            EngineHost.Offline = offline;
            EngineHost.StubServer = stubServer;
            // Fixed draws for the tests; null draws anew, as the player does at each launch.
            EngineHost.RandomSeed = seed;
            EngineHost.LogSink = null;
            ResetStatics();
            Player.Program.Boot(scene);
        }

        /// <summary>Boots and waits out the splash, so the lobby is shown.</summary>
        public static void ToLobby(string dataPath = null, SystemLanguage language = SystemLanguage.English, bool offline = false, string stubServer = null)
        {
            Boot("FirstLoad", dataPath, language, offline, stubServer);
            // 210 frames pass the splash handover, which comes between 2.9 and 3.1 seconds.
            Seconds(3.5f);
        }

        /// <summary>Quits as the app does and starts again with the same settings and save folder.</summary>
        public static void Relaunch()
        {
            EngineHost.ApplicationQuit();
            relaunch();
            Seconds(3.5f);
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++) EngineHost.Frame();
        }

        public static void Seconds(float seconds)
        {
            // Rounds to the nearest whole frame: 0.5 gives 30 frames and 2.9 gives 174.
            Frames((int)Math.Round(seconds * 60f));
        }

        /// <summary>Runs frames until the condition holds, within the given game time.</summary>
        public static void WaitFor(Func<bool> condition, float seconds)
        {
            // Checks before each frame, so an already true condition runs no frame; it fails once
            // the frame count reaches seconds × 60.
            for (int frame = 0; !condition(); frame++)
            {
                Assert.True(frame < seconds * 60f, "it did not happen in time");
                Frames(1);
            }
        }

        /// <summary>Runs frames, in real time too, until a web answer has arrived.</summary>
        public static void Until(Func<bool> condition, float timeoutSeconds = 10f)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!condition())
            {
                // The limit is wall-clock time, and the 5 ms sleep between frames gives background
                // web work time to finish.
                Assert.True(clock.Elapsed.TotalSeconds < timeoutSeconds, "timed out waiting");
                System.Threading.Thread.Sleep(5);
                Frames(1);
            }
        }

        public static T Find<T>() where T : UnityEngine.Object
        {
            // Gives the first active object of the type, or null when there is none.
            return UnityEngine.Object.FindObjectOfType<T>();
        }

        public static T Popup<T>() where T : Popup
        {
            // Null when no popup is open or the current one is of another type.
            return MonoSingleton<PopupManager>.Inst.CurrentPopup as T;
        }

        public static PopupType[] OpenPopups()
        {
            // The order is whatever FindObjectsOfType returns, yet tests compare these arrays in
            // order.
            return UnityEngine.Object.FindObjectsOfType<Popup>().Select(p => p.popupType).ToArray();
        }

        public static void Back()
        {
            EngineHost.PressKey(KeyCode.Escape);
            // One frame lets the game handle the key.
            Frames(1);
        }

        /// <summary>Closes the popups the lobby opened at its show.</summary>
        public static void CloseAllPopups()
        {
            // Loops until no popup is current, so a popup opened by another's close is closed too;
            // each close gets 60 frames.
            while (MonoSingleton<PopupManager>.Inst.CurrentPopup != null)
            {
                MonoSingleton<PopupManager>.Inst.CurrentPopup.OnEventClose();
                Seconds(1f);
            }
        }

        public static int Logged(string text)
        {
            // Matches by substring, so a prefix such as "STEP=02." counts every line that contains
            // it.
            return EngineHost.LogLines.Count(l => l.Contains(text));
        }
    }
}

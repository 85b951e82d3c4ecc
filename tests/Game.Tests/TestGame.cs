using System;
using System.IO;
using System.Linq;
using System.Reflection;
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
        public static string DataPath { get; private set; }

        public static void Boot(string scene = "FirstLoad", string dataPath = null, SystemLanguage language = SystemLanguage.English,
            bool offline = false, string stubServer = null)
        {
            DataPath = dataPath ?? Directory.CreateTempSubdirectory("game-test-").FullName;
            EngineHost.PersistentDataPath = DataPath;
            EngineHost.Language = language;
            EngineHost.Platform = RuntimePlatform.Android;
            EngineHost.Offline = offline;
            EngineHost.StubServer = stubServer;
            EngineHost.LogSink = null;
            // A new process starts with fresh statics: the game's and the stand-ins'.
            foreach (Assembly assembly in new[] { typeof(GameManager).Assembly, typeof(EngineHost).Assembly })
                foreach (Type type in assembly.GetTypes())
                    if (!type.ContainsGenericParameters && type.TypeInitializer != null && !(type.Namespace ?? "").StartsWith("UnityEngine"))
                        type.TypeInitializer.Invoke(null, null);
            Player.Program.Boot(scene);
        }

        /// <summary>Boots and waits out the splash, so the lobby is shown.</summary>
        public static void ToLobby(string dataPath = null, SystemLanguage language = SystemLanguage.English, bool offline = false, string stubServer = null)
        {
            Boot("FirstLoad", dataPath, language, offline, stubServer);
            Seconds(3.5f);
        }

        /// <summary>Quits as the app does and starts again on the same save folder.</summary>
        public static void Relaunch()
        {
            EngineHost.ApplicationQuit();
            ToLobby(DataPath);
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++) EngineHost.Frame();
        }

        public static void Seconds(float seconds)
        {
            Frames((int)Math.Round(seconds * 60f));
        }

        public static T Find<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectOfType<T>();
        }

        public static T Popup<T>() where T : Popup
        {
            return MonoSingleton<PopupManager>.Inst.CurrentPopup as T;
        }

        /// <summary>Closes the popups the lobby opened at its show.</summary>
        public static void CloseAllPopups()
        {
            while (MonoSingleton<PopupManager>.Inst.CurrentPopup != null)
            {
                MonoSingleton<PopupManager>.Inst.CurrentPopup.OnEventClose();
                Seconds(1f);
            }
        }

        public static int Logged(string text)
        {
            return EngineHost.LogLines.Count(l => l.Contains(text));
        }
    }
}

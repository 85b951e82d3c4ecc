using System;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// The start: does what the Unity player would do. It reads the settings, loads the first
    /// scene and then reads commands from standard input until quit.
    /// </summary>
    public static class Program
    {
        /// <summary>Applies the settings and loads the first scene (the tests boot the same way).</summary>
        public static void Boot(string scene)
        {
            EngineHost.Reset();
            Scenes.Register();
            EngineHost.BuildScene(scene);
        }

        public static int Main()
        {
            EngineHost.PersistentDataPath = Environment.GetEnvironmentVariable("GAME_DATA") ?? "./save";
            EngineHost.Language = Setting("GAME_LANGUAGE", SystemLanguage.English);
            EngineHost.Platform = Setting("GAME_PLATFORM", RuntimePlatform.Android);
            EngineHost.Offline = Environment.GetEnvironmentVariable("GAME_OFFLINE") == "1";
            EngineHost.StubServer = Environment.GetEnvironmentVariable("STUB_SERVER");
            string scene = Environment.GetEnvironmentVariable("GAME_SCENE") ?? "FirstLoad";

            Boot(scene);
            Console.WriteLine("started at scene " + scene + "; commands: show [filter], press <number|ComponentType> [Method [args]], wait <seconds>, pause, resume, back, quit");
            var commands = new Commands(Console.Out);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (!commands.Execute(line)) return 0;
            }
            commands.Quit();
            return 0;
        }

        static T Setting<T>(string name, T fallback) where T : struct
        {
            string value = Environment.GetEnvironmentVariable(name);
            T parsed;
            if (string.IsNullOrEmpty(value)) return fallback;
            if (Enum.TryParse(value, true, out parsed)) return parsed;
            Console.Error.WriteLine(name + "=" + value + " is not known; using " + fallback);
            return fallback;
        }
    }
}

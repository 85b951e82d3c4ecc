// Stand-in for the Unity engine's runtime services: Time, Debug, Application, SystemInfo, Input,
// PlayerPrefs, Resources and the plain asset types. Not Unity: settings come from EngineHost.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
        Hungarian = Hugarian
    }

    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, Menu = 319 }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase;
    }

    public static class Time
    {
        internal static double now;
        internal static int frames;
        public const float FrameTime = 1f / 60f;
        public static float timeScale = 1f;
        /// <summary>
        /// Every frame counts as exactly 1/60 s scaled by timeScale, while Unity measures the real
        /// time between frames.
        /// </summary>
        public static float deltaTime { get { return FrameTime * timeScale; } }
        public static float time { get { return (float)now; } }
        public static int frameCount { get { return frames; } }
    }

    public static class Debug
    {
        public static void Log(object message) { EngineHost.WriteLog("Log", message); }
        public static void LogWarning(object message) { EngineHost.WriteLog("Warning", message); }
        public static void LogError(object message) { EngineHost.WriteLog("Error", message); }
    }

    public static class Application
    {
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        public static RuntimePlatform platform { get { return EngineHost.Platform; } }
        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
        public static SystemLanguage systemLanguage { get { return EngineHost.Language; } }
        public static NetworkReachability internetReachability
        {
            get { return EngineHost.Offline ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; }
        }
        public static string persistentDataPath { get { return EngineHost.PersistentDataPath; } }
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
        public static string identifier { get { return "com.example.pawrhythm"; } }
        public static string version { get { return "1.0"; } }
        public static int targetFrameRate { get; set; } = -1;
        public static bool isPlaying { get { return true; } }

        /// <summary>
        /// Only logs the URL; nothing is opened, unlike Unity.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

        public static void Quit() { EngineHost.QuitRequested = true; }

        // As on a device, the id arrives on a later frame.
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback callback)
        {
            EngineHost.Hidden<MonoBehaviour>("[AdvertisingIdentifier]").StartCoroutine(CallBackLater(callback));
            return true;
        }

        static System.Collections.IEnumerator CallBackLater(AdvertisingIdentifierCallback callback)
        {
            yield return null;
            callback(SystemInfo.deviceUniqueIdentifier, true, string.Empty);
        }
    }

    public static class SystemInfo
    {
        // Stable for a save folder, as a device id is stable for a device.
        public static string deviceUniqueIdentifier
        {
            get
            {
                byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "|" + Path.GetFullPath(EngineHost.PersistentDataPath)));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }
        }
        public static string deviceModel { get { return "Stand-in Device"; } }
        public static string operatingSystem { get { return "Android OS (stand-in)"; } }
    }

    public static class Input
    {
        internal static KeyCode keyUp;
        internal static bool touched;

        /// <summary>
        /// Only one key per frame can read as released here, while Unity tracks each key
        /// separately.
        /// </summary>
        public static bool GetKeyUp(KeyCode key) { return key != KeyCode.None && keyUp == key; }
        public static int touchCount { get { return touched ? 1 : 0; } }
        /// <summary>
        /// At most one touch exists here, and it is always in the Began phase, with no position
        /// data.
        /// </summary>
        public static Touch GetTouch(int index)
        {
            if (!touched || index != 0) throw new ArgumentException("Index out of bounds.");
            return new Touch { phase = TouchPhase.Began };
        }
    }

    public static class Screen
    {
        public static int width { get { return 720; } }
        public static int height { get { return 1280; } }
    }

    // Kept in memory; loaded from persistentDataPath/PlayerPrefs.json at start, written by Save.
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();

        static string FilePath { get { return Path.Combine(EngineHost.PersistentDataPath, "PlayerPrefs.json"); } }

        internal static void Load()
        {
            values.Clear();
            if (!File.Exists(FilePath)) return;
            var stored = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath));
            foreach (var pair in stored) values[pair.Key] = pair.Value;
        }

        public static void Save()
        {
            Directory.CreateDirectory(EngineHost.PersistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true }));
        }

        static string Get(string key, char type)
        {
            string v;
            return values.TryGetValue(key, out v) && v.Length > 1 && v[0] == type ? v.Substring(2) : null;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string v = Get(key, 'i');
            return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Get(key, 's') ?? defaultValue;
        }

        public static void SetInt(string key, int value) { values[key] = "i:" + value.ToString(CultureInfo.InvariantCulture); }
        public static void SetString(string key, string value) { values[key] = "s:" + (value ?? string.Empty); }
        public static bool HasKey(string key) { return values.ContainsKey(key); }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        internal static void Clear() { loaded.Clear(); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type type)
        {
            if (type == typeof(GameObject) || type == typeof(Object))
            {
                GameObject prefab = EngineHost.GetPrefab(path);
                if (prefab != null || type == typeof(GameObject)) return prefab;
            }
            string key = type.FullName + ":" + path;
            Object asset;
            if (loaded.TryGetValue(key, out asset)) return asset;
            string basePath = Path.Combine(Application.dataPath, "Resources", path);
            string file = new[] { basePath + ".json", basePath + ".txt" }.FirstOrDefault(File.Exists);
            if (file == null) return null;
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                var so = ScriptableObject.CreateInstance(type);
                so.name = Path.GetFileName(path);
                JsonUtility.FromJsonOverwrite(File.ReadAllText(file), so);
                JsonUtility.EmptyNullStrings(so);
                EngineHost.CallMessage(so, "OnEnable");
                asset = so;
            }
            else if (type == typeof(TextAsset) || type == typeof(Object))
            {
                asset = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            }
            else
            {
                // Assets of other types, such as sprites, audio clips or fonts, give null here,
                // whereas Unity loads them from Resources.
                return null;
            }
            loaded[key] = asset;
            return asset;
        }
    }

    public class TextAsset : Object
    {
        readonly string content;
        public TextAsset() : this(string.Empty) { }
        public TextAsset(string text) { content = text; }
        public string text { get { return content; } }
        /// <summary>
        /// The bytes are encoded again from the text rather than being the file's raw bytes as in
        /// Unity, so a byte-order mark or non-UTF-8 content is not kept.
        /// </summary>
        public byte[] bytes { get { return Encoding.UTF8.GetBytes(content); } }
    }

    public class Sprite : Object
    {
        public Rect rect { get; set; } = new Rect(0f, 0f, 100f, 100f);
    }

    public class Font : Object { }

    public class AudioClip : Object { }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        // Reads the size from a PNG header; anything else is refused, as the engine does.
        public bool LoadImage(byte[] bytes)
        {
            byte[] signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
            // Only the size is read from the PNG header and no pixels are decoded; JPEG data is
            // refused here, though Unity's LoadImage also decodes JPEG.
            if (bytes == null || bytes.Length < 24 || !bytes.Take(8).SequenceEqual(signature)) return false;
            width = (bytes[16] << 24) | (bytes[17] << 16) | (bytes[18] << 8) | bytes[19];
            height = (bytes[20] << 24) | (bytes[21] << 16) | (bytes[22] << 8) | bytes[23];
            return true;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// No sound plays: isPlaying only follows whether a clip is set and stays true until Stop
        /// is called, while in Unity it turns false when a non-looping clip ends.
        /// </summary>
        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
        /// <summary>
        /// Only logs the clip's name; no sound plays, unlike Unity.
        /// </summary>
        public void PlayOneShot(AudioClip audioClip) { Debug.Log("Sound: " + (audioClip ? audioClip.name : "none")); }
    }

    public class Animator : Behaviour
    {
        public string currentState { get; private set; } = string.Empty;
        public void Play(string stateName) { currentState = stateName; }
    }
}

// Stand-in for the Anti-Cheat Toolkit by Code Stage (ObscuredTypes and Detectors). Not the real
// library: a plain replacement that keeps ints masked in memory and prefs encoded on disk.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    // An int kept XOR-masked with a key picked at random each time a value is stored, so the plain
    // value is never in memory. The default value (key 0, masked 0) reads as 0.
    [Serializable]
    public struct ObscuredInt : IEquatable<ObscuredInt>
    {
        readonly int currentCryptoKey;
        readonly int hiddenValue;

        ObscuredInt(int value)
        {
            currentCryptoKey = System.Random.Shared.Next(1, int.MaxValue);
            hiddenValue = value ^ currentCryptoKey;
        }

        int Decrypt() { return hiddenValue ^ currentCryptoKey; }

        public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
        public static implicit operator int(ObscuredInt value) { return value.Decrypt(); }

        public bool Equals(ObscuredInt other) { return Decrypt() == other.Decrypt(); }
        public override bool Equals(object obj) { return obj is ObscuredInt o ? Equals(o) : obj is int i && Decrypt() == i; }
        public override int GetHashCode() { return Decrypt().GetHashCode(); }
        public override string ToString() { return Decrypt().ToString(); }
    }

    // Prefs stored through UnityEngine.PlayerPrefs with the key and the value encoded (XOR with a
    // fixed key, then Base64); the value carries a type tag, so a value read as another type gives
    // the default.
    public static class ObscuredPrefs
    {
        const string Secret = "stand-in-obscured-prefs";

        static string Encode(string plain)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(plain);
            for (int i = 0; i < bytes.Length; i++) bytes[i] ^= (byte)Secret[i % Secret.Length];
            return Convert.ToBase64String(bytes);
        }

        static string Decode(string encoded)
        {
            try
            {
                byte[] bytes = Convert.FromBase64String(encoded);
                for (int i = 0; i < bytes.Length; i++) bytes[i] ^= (byte)Secret[i % Secret.Length];
                return Encoding.UTF8.GetString(bytes);
            }
            catch (FormatException)
            {
                return null;
            }
        }

        static void Set(string key, char type, string value)
        {
            PlayerPrefs.SetString(Encode(key), Encode(type + ":" + value));
        }

        static string Get(string key, char type)
        {
            string stored = PlayerPrefs.GetString(Encode(key), null);
            if (stored == null) return null;
            string plain = Decode(stored);
            if (plain == null || plain.Length < 2 || plain[0] != type || plain[1] != ':') return null;
            return plain.Substring(2);
        }

        public static void SetInt(string key, int value) { Set(key, 'i', value.ToString(CultureInfo.InvariantCulture)); }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int value;
            string s = Get(key, 'i');
            return s != null && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public static void SetBool(string key, bool value) { Set(key, 'b', value ? "1" : "0"); }

        public static bool GetBool(string key, bool defaultValue = false)
        {
            string s = Get(key, 'b');
            return s == null ? defaultValue : s == "1";
        }

        public static void SetString(string key, string value) { Set(key, 's', value ?? string.Empty); }

        public static string GetString(string key, string defaultValue = "")
        {
            return Get(key, 's') ?? defaultValue;
        }
    }
}

namespace CodeStage.AntiCheat.Detectors
{
    // The game only imports this namespace; no detector is started, so nothing is detected.
    public static class ObscuredCheatingDetector
    {
    }
}

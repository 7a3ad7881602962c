// Stand-in for Unity's UnityEngine.PlayerPrefs: a key store persisted as JSON in Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> s_Values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (s_Values == null)
                {
                    s_Values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, JsonElement>();
                }
                return s_Values;
            }
        }

        // Forgets the cached values so that the next read comes from the file (a new run of the player).
        internal static void Reload() { s_Values = null; }

        /// <summary>
        /// Each set writes the whole file at once, and DeleteKey does too when it removes a key,
        /// unlike Unity, which keeps changes in memory until Save is called or the player quits.
        /// </summary>
        static void Put(string key, object value) { Values[key] = JsonSerializer.SerializeToElement(value); Save(); }
        public static void SetFloat(string key, float value) { Put(key, value); }
        public static void SetString(string key, string value) { Put(key, value); }
        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : defaultValue;
        }
        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }
    }
}

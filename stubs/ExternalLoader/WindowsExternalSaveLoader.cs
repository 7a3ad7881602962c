// Stand-in for the ExternalLoader plug-in's WindowsExternalSaveLoader: reads another product's saved PlayerPrefs, here from that product's PlayerPrefs.json in its company/product folder beside ours.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace ExternalLoader
{
    public static class WindowsExternalSaveLoader
    {
        static string s_Root;

        // Finds the folder that holds the company folders: ours is persistentDataPath/../..
        public static void Init()
        {
            string ours = Path.GetFullPath(Application.persistentDataPath).TrimEnd(Path.DirectorySeparatorChar);
            s_Root = Path.GetDirectoryName(Path.GetDirectoryName(ours));
        }

        // The saved value of a key in the given product's prefs, or "" when that product or key has none.
        public static string LoadSavedPlayerPref(string company, string product, string key)
        {
            if (s_Root == null) Init();
            string file = Path.Combine(s_Root, company, product, "PlayerPrefs.json");
            if (!File.Exists(file)) return "";
            var values = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file));
            if (!values.TryGetValue(key, out var value)) return "";
            return value.ValueKind == JsonValueKind.String ? value.GetString() : value.ToString();
        }
    }
}

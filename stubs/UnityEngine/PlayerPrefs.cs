// Stand-in for the engine's PlayerPrefs: typed key/values kept in a JSON file under Application.persistentDataPath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static string file;
        static Dictionary<string, string> values;

        // Each value is stored with its kind first: 'i' int, 's' string. Read lazily
        // from the file of the current data path; every change is written straight back.
        static Dictionary<string, string> Values
        {
            get
            {
                var f = Path.Combine(Application.persistentDataPath, "playerprefs.json");
                if (f != file)
                {
                    file = f;
                    values = File.Exists(f) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(f)) : new Dictionary<string, string>();
                }
                return values;
            }
        }

        static string Get(string key, char kind)
        {
            string v;
            return Values.TryGetValue(key, out v) && v[0] == kind ? v.Substring(1) : null;
        }

        static void Set(string key, char kind, string value)
        {
            Values[key] = kind + value;
            Save();
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            var v = Get(key, 'i');
            return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
        }

        public static string GetString(string key, string defaultValue = "") => Get(key, 's') ?? defaultValue;

        public static void SetInt(string key, int value) => Set(key, 'i', value.ToString(CultureInfo.InvariantCulture));

        public static void SetString(string key, string value) => Set(key, 's', value);

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void Save()
        {
            var v = Values;
            File.WriteAllText(file, JsonSerializer.Serialize(v));
        }
    }
}

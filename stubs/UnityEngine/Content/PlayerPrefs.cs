// Stand-in for UnityEngine's PlayerPrefs: typed key/value pairs kept in PlayerPrefs.json under Application.persistentDataPath, written on each change.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static readonly object s_Lock = new object();
        private static string s_File;
        // Values carry their type as a prefix: "s:", "i:" or "f:".
        private static Dictionary<string, string> s_Values;

        public static string GetString(string key, string defaultValue = "")
        {
            return Get(key, "s:") ?? defaultValue;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string value = Get(key, "i:");
            return value == null ? defaultValue : int.Parse(value, CultureInfo.InvariantCulture);
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            string value = Get(key, "f:");
            return value == null ? defaultValue : float.Parse(value, CultureInfo.InvariantCulture);
        }

        public static void SetString(string key, string value)
        {
            Set(key, "s:" + value);
        }

        public static void SetInt(string key, int value)
        {
            Set(key, "i:" + value.ToString(CultureInfo.InvariantCulture));
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, "f:" + value.ToString("R", CultureInfo.InvariantCulture));
        }

        public static bool HasKey(string key)
        {
            lock (s_Lock)
            {
                return Values().ContainsKey(key);
            }
        }

        public static void DeleteKey(string key)
        {
            lock (s_Lock)
            {
                if (Values().Remove(key))
                {
                    Write();
                }
            }
        }

        public static void Save()
        {
            lock (s_Lock)
            {
                Values();
                Write();
            }
        }

        private static string Get(string key, string type)
        {
            lock (s_Lock)
            {
                string value;
                if (Values().TryGetValue(key, out value) && value.StartsWith(type, System.StringComparison.Ordinal))
                {
                    return value.Substring(type.Length);
                }
                return null;
            }
        }

        private static void Set(string key, string value)
        {
            lock (s_Lock)
            {
                Values()[key] = value;
                Write();
            }
        }

        // Loads the file of the current persistent data path (tests may change the path).
        private static Dictionary<string, string> Values()
        {
            string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
            if (file != s_File)
            {
                s_File = file;
                s_Values = new Dictionary<string, string>();
                if (File.Exists(file))
                {
                    try
                    {
                        s_Values = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) ?? s_Values;
                    }
                    catch (JsonException e)
                    {
                        Debug.LogError("PlayerPrefs: unreadable " + file + ": " + e.Message);
                    }
                }
            }
            return s_Values;
        }

        private static void Write()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(s_File));
            File.WriteAllText(s_File, JsonSerializer.Serialize(s_Values));
        }
    }
}

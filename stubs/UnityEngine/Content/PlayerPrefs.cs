// Stand-in for UnityEngine's PlayerPrefs: key/value strings kept in PlayerPrefs.json under Application.persistentDataPath, written on each change.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static readonly object s_Lock = new object();
        private static string s_File;
        private static Dictionary<string, string> s_Values;

        public static string GetString(string key, string defaultValue = "")
        {
            lock (s_Lock)
            {
                string value;
                return Values().TryGetValue(key, out value) ? value : defaultValue;
            }
        }

        public static void SetString(string key, string value)
        {
            lock (s_Lock)
            {
                Values()[key] = value;
                // Each change rewrites the whole JSON file at once, unlike Unity, which keeps
                // changes in memory and writes them to its platform store on PlayerPrefs.Save or a
                // normal quit.
                Write();
            }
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

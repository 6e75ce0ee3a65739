// Stand-in for UnityEngine.PlayerPrefs: strings kept in memory, written to one JSON file by Save() and read back at first use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string path;

        /// <summary>
        /// Stand-in only (host hook, not Unity's): points the store at another file and forgets what is in memory;
        /// the file is read at the next use. Tests pass a temporary file.
        /// </summary>
        public static void Use(string file)
        {
            path = file;
            values = null;
        }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    Load();
                }
                return values;
            }
        }

        static string FilePath
        {
            get
            {
                if (path == null)
                {
                    path = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS");
                    if (string.IsNullOrEmpty(path))
                    {
                        string data = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                        path = Path.Combine(data, "unity-standin", "playerprefs.json");
                    }
                }
                return path;
            }
        }

        static void Load()
        {
            values = new Dictionary<string, string>();
            if (File.Exists(FilePath))
            {
                values = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? values;
            }
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static string GetString(string key)
        {
            string value;
            return Values.TryGetValue(key, out value) ? value : string.Empty;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
        }

        public static void DeleteAll()
        {
            Values.Clear();
        }

        public static void Save()
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
            Directory.CreateDirectory(dir);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }
}

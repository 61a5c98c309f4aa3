// Stand-in for the Unity engine: PlayerPrefs, kept in persistentDataPath/PlayerPrefs.json so values survive a restart.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        // Values (int or string) read from the file at _path; null until read.
        static Dictionary<string, object> _values;
        static string _path;

        static PlayerPrefs()
        {
            EngineHost.ResetHooks.Add(Reload);
        }

        // Drops the cache: the next call reads the file again.
        internal static void Reload()
        {
            _values = null;
        }

        static Dictionary<string, object> Values
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (_values == null || path != _path)
                {
                    _path = path;
                    _values = new Dictionary<string, object>();
                    if (File.Exists(path))
                    {
                        foreach (var pair in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path)))
                        {
                            _values[pair.Key] = pair.Value.ValueKind == JsonValueKind.Number ? pair.Value.GetInt32() : pair.Value.GetString();
                        }
                    }
                }
                return _values;
            }
        }

        public static bool HasKey(string k)
        {
            return Values.ContainsKey(k);
        }

        public static int GetInt(string k)
        {
            return GetInt(k, 0);
        }

        public static int GetInt(string k, int d)
        {
            object v;
            return Values.TryGetValue(k, out v) && v is int ? (int)v : d;
        }

        public static string GetString(string k, string d)
        {
            object v;
            return Values.TryGetValue(k, out v) && v is string ? (string)v : d;
        }

        public static void SetInt(string k, int v)
        {
            Values[k] = v;
            // Each set writes the file at once; Unity keeps changes in memory until Save or quit.
            Save();
        }

        public static void SetString(string k, string v)
        {
            Values[k] = v;
            Save();
        }

        public static void Save()
        {
            string json = JsonSerializer.Serialize(Values);
            File.WriteAllText(_path, json);
        }
    }
}

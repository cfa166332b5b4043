// Stand-in for the game engine: PlayerPrefs, string values by key, kept as JSON in the file
// playerprefs.json in the host's data folder (EngineHost.DataPath). The file is read on first use and
// written after every change, so a restart keeps the values. A failed write throws
// PlayerPrefsException, as the engine does when its store is full.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using LitJson;

namespace UnityEngine
{
    public class PlayerPrefsException : Exception
    {
        public PlayerPrefsException(string error) : base(error) { }
    }

    public static class PlayerPrefs
    {
        private static readonly object sync = new object();
        private static Dictionary<string, string> values;
        private static string loadedFrom;

        private static string FilePath { get { return Path.Combine(EngineHost.DataFolder(), "playerprefs.json"); } }

        // Loads the file the first time, and again if the host moved the data folder.
        private static Dictionary<string, string> Values()
        {
            string path = FilePath;
            if (values != null && loadedFrom == path) return values;
            values = new Dictionary<string, string>();
            loadedFrom = path;
            if (File.Exists(path))
            {
                try
                {
                    string json = File.ReadAllText(path, Encoding.UTF8);
                    if (json.Trim().Length > 0) values = JsonMapper.ToObject<Dictionary<string, string>>(json);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("[Warning] PlayerPrefs: unreadable file " + path + " (" + e.Message + "), starting empty");
                }
            }
            return values;
        }

        private static void Write()
        {
            string path = FilePath;
            try
            {
                string tmp = path + ".tmp";
                File.WriteAllText(tmp, JsonMapper.ToJson(values), new UTF8Encoding(false));
                if (File.Exists(path)) File.Delete(path);
                File.Move(tmp, path);
            }
            catch (Exception e)
            {
                throw new PlayerPrefsException("Could not store preferences in " + path + ": " + e.Message);
            }
        }

        public static void SetString(string key, string value)
        {
            if (key == null) throw new ArgumentNullException("key");
            lock (sync)
            {
                Values()[key] = value ?? string.Empty;
                Write();
            }
        }

        public static string GetString(string key, string defaultValue)
        {
            if (key == null) return defaultValue;
            lock (sync)
            {
                string v;
                return Values().TryGetValue(key, out v) ? v : defaultValue;
            }
        }

        public static string GetString(string key) { return GetString(key, string.Empty); }

        public static bool HasKey(string key)
        {
            if (key == null) return false;
            lock (sync) return Values().ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            if (key == null) return;
            lock (sync)
            {
                if (Values().Remove(key)) Write();
            }
        }

        public static void DeleteAll()
        {
            lock (sync)
            {
                Values().Clear();
                Write();
            }
        }

        // Every change is already on disk; this writes the file once more.
        public static void Save()
        {
            lock (sync)
            {
                Values();
                Write();
            }
        }
    }
}

// Stand-in for the Unity engine (UnityEngine): PlayerPrefs kept in memory, saved to a file under persistentDataPath
// on Save() and, as Unity does when the game quits, when the program ends.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        /// <summary>Writes the values in memory when the program ends. They came from the current folder: a new
        /// persistentDataPath (and Host.Reset) forgets them.</summary>
        static PlayerPrefs()
        {
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => { if (values != null) Save(); };
        }

        /// <summary>Values are read back from the file on first use; each line is "type key value", escaped.</summary>
        private static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                if (!File.Exists(FilePath)) return values;
                foreach (string line in File.ReadAllLines(FilePath))
                {
                    string[] parts = line.Split(' ');
                    if (parts.Length != 3) continue;
                    string key = Uri.UnescapeDataString(parts[1]), value = Uri.UnescapeDataString(parts[2]);
                    if (parts[0] == "i" && int.TryParse(value, out int i)) values[key] = i;
                    else if (parts[0] == "s") values[key] = value;
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        }

        public static void SetInt(string key, int value) { Values[key] = value; }

        public static string GetString(string key, string defaultValue)
        {
            return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        }

        public static void SetString(string key, string value) { Values[key] = value ?? ""; }

        public static void DeleteAll() { Values.Clear(); }

        public static void Save()
        {
            List<string> lines = new List<string>();
            foreach (var pair in Values)
                lines.Add((pair.Value is int ? "i " : "s ") + Uri.EscapeDataString(pair.Key) + " " + Uri.EscapeDataString(pair.Value.ToString()));
            File.WriteAllLines(FilePath, lines);
        }

        /// <summary>Forgets the in-memory values; the file is read again on next use.</summary>
        internal static void Reset() { values = null; }
    }
}

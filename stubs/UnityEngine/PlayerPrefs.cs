// Stand-in for the Unity engine: PlayerPrefs, kept in a file (PlayerPrefs.txt) under
// Application.persistentDataPath, read lazily so a later start with the same folder reads it back.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                string path = FilePath;
                if (values != null && loadedFrom == path) return values;
                values = new Dictionary<string, object>();
                loadedFrom = path;
                if (File.Exists(path))
                    foreach (var line in File.ReadAllLines(path))
                    {
                        var parts = line.Split('\t');
                        if (parts.Length != 3) continue;
                        string key = Decode(parts[1]);
                        if (parts[0] == "i") values[key] = int.Parse(parts[2], CultureInfo.InvariantCulture);
                        else if (parts[0] == "f") values[key] = float.Parse(parts[2], CultureInfo.InvariantCulture);
                        else values[key] = Decode(parts[2]);
                    }
                return values;
            }
        }

        static string Encode(string text) { return Convert.ToBase64String(Encoding.UTF8.GetBytes(text ?? "")); }
        static string Decode(string text) { return Encoding.UTF8.GetString(Convert.FromBase64String(text)); }

        public static void Save()
        {
            var lines = new List<string>();
            foreach (var pair in Values)
            {
                if (pair.Value is int i) lines.Add("i\t" + Encode(pair.Key) + "\t" + i.ToString(CultureInfo.InvariantCulture));
                else if (pair.Value is float f) lines.Add("f\t" + Encode(pair.Key) + "\t" + f.ToString("R", CultureInfo.InvariantCulture));
                else lines.Add("s\t" + Encode(pair.Key) + "\t" + Encode((string)pair.Value));
            }
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllLines(FilePath, lines);
        }

        /// <summary>
        /// Every SetInt and SetString rewrites the whole file at once, whereas Unity keeps changes
        /// in memory until Save is called or the application quits.
        /// </summary>
        static void Set(string key, object value) { Values[key] = value; Save(); }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        /// <summary>
        /// A key that is removed is saved to disk at once, and a key that is absent leaves the file
        /// untouched.
        /// </summary>
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
    }
}

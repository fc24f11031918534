// Stand-in for Unity (UnityEngine.PlayerPrefs): settings kept across starts in a file, one "key=type:value"
// a line, under the local application data folder, or at the path in STARDYNASTIES_PLAYERPREFS.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static partial class PlayerPrefs
    {
        static Dictionary<string, string> values;

        static string FilePath => Environment.GetEnvironmentVariable("STARDYNASTIES_PLAYERPREFS") is { Length: > 0 } p ? p
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "StarDynasties", "playerprefs.txt");

        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (var line in File.ReadAllLines(FilePath))
                        if (line.IndexOf('=') is > 0 and var i) values[line[..i]] = line[(i + 1)..];
                return values;
            }
        }

        /// <summary>
        /// Writes the file on every set, and DeleteAll does too, unlike Unity, which writes its
        /// stored prefs on quit or on PlayerPrefs.Save.
        /// </summary>
        static void Set(string key, string value)
        {
            Values[key] = value;
            Save();
        }

        static string Get(string key, string type) => Values.TryGetValue(key, out var v) && v.StartsWith(type + ":") ? v[(type.Length + 1)..] : null;

        public static void SetInt(string key, int value) => Set(key, "int:" + value.ToString(CultureInfo.InvariantCulture));
        public static int GetInt(string key, int defaultValue = 0) => Get(key, "int") is { } v ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static void SetFloat(string key, float value) => Set(key, "float:" + value.ToString("R", CultureInfo.InvariantCulture));
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, "float") is { } v ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static void DeleteAll() { Values.Clear(); Save(); }

        static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            File.WriteAllLines(FilePath, Values.Select(kv => kv.Key + "=" + kv.Value));
        }
    }
}

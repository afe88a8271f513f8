// Stand-in for the Unity engine, which these machines don't have: PlayerPrefs kept in a file, the
// application and system facts, and Debug.Log, printing what a device would show.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static string filePath = "PlayerPrefs.txt";
        static Dictionary<string, int> values;

        /// <summary>
        /// The file that keeps the values, one "key=value" a line; setting it forgets what was read.
        /// </summary>
        public static string FilePath
        {
            get { return filePath; }
            set { filePath = value; values = null; }
        }

        static Dictionary<string, int> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, int>();
                    if (File.Exists(filePath))
                    {
                        foreach (string line in File.ReadAllLines(filePath))
                        {
                            string[] parts = line.Split('=');
                            values[parts[0]] = int.Parse(parts[1]);
                        }
                    }
                }
                return values;
            }
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static int GetInt(string key)
        {
            int value;
            return Values.TryGetValue(key, out value) ? value : 0;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        public static void Save()
        {
            File.WriteAllLines(filePath, Values.Select(pair => pair.Key + "=" + pair.Value));
        }
    }

    public enum RuntimePlatform
    {
        LinuxPlayer,
        Android,
        IPhonePlayer
    }

    public enum SystemLanguage
    {
        Unknown,
        Chinese,
        Dutch,
        English,
        French,
        German,
        Italian,
        Japanese,
        Polish,
        Portuguese,
        Russian,
        Spanish
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; }
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

        /// <summary>
        /// The language of the machine's culture, Unknown where the enum has no such name.
        /// </summary>
        public static SystemLanguage systemLanguage { get; set; } = languageOf(CultureInfo.CurrentUICulture);

        public static void OpenURL(string url)
        {
            Console.WriteLine("Opened URL: " + url);
        }

        static SystemLanguage languageOf(CultureInfo culture)
        {
            SystemLanguage language;
            string name = (culture.IsNeutralCulture ? culture : culture.Parent).EnglishName;
            return Enum.TryParse(name, out language) ? language : SystemLanguage.Unknown;
        }
    }

    public static class SystemInfo
    {
        public static int graphicsMemorySize { get { return 0; } }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }
}

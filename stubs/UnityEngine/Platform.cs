/*
 * Stand-in for the engine's view of the device: saved preferences (kept in a file in
 * persistentDataPath), the system language, the screen, touches and keys (set by the host for
 * one frame), the log, and the frame time. URLs are printed, since no browser is here.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "prefs.txt");

        static Dictionary<string, string> Values
        {
            get
            {
                string path = FilePath;
                if (loadedFrom != path)
                {
                    loadedFrom = path;
                    values = File.Exists(path)
                        ? File.ReadAllLines(path).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1])
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Values.TryGetValue(key, out string value) && int.TryParse(value, out int number) ? number : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            SetString(key, value.ToString(CultureInfo.InvariantCulture));
        }

        public static string GetString(string key, string defaultValue)
        {
            return Values.TryGetValue(key, out string value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            File.WriteAllLines(FilePath, values.Select(p => p.Key + "=" + p.Value));
        }
    }

    public enum SystemLanguage
    {
        English,
        Japanese,
    }

    public static class Application
    {
        static string dataPath;

        /// <summary>A folder for saved data, made when first asked for; tests may point it elsewhere.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null)
                {
                    dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "panel-puzzle");
                    Directory.CreateDirectory(dataPath);
                }
                return dataPath;
            }
            set => dataPath = value;
        }

        public static SystemLanguage systemLanguage =>
            CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "ja" ? SystemLanguage.Japanese : SystemLanguage.English;

        public static void OpenURL(string url)
        {
            Console.WriteLine("open url: " + url);
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 640;
        public static int height { get; set; } = 1136;
    }

    public enum KeyCode
    {
        A,
    }

    public static class Input
    {
        static bool mouseDown;
        static KeyCode? keyDown;

        public static Vector3 mousePosition { get; private set; }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && mouseDown;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keyDown == key;
        }

        /// <summary>Holds the main mouse button down at a screen point for the next frame.</summary>
        public static void Press(Vector3 position)
        {
            mouseDown = true;
            mousePosition = position;
        }

        /// <summary>Holds a key down for the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            keyDown = key;
        }

        internal static void Clear()
        {
            mouseDown = false;
            keyDown = null;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }
}

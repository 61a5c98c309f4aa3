// Stand-in for the Unity engine: Application, SystemLanguage, Screen, SystemInfo and Input hold values the host sets.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        static string _persistentDataPath = Path.Combine(Directory.GetCurrentDirectory(), "UnityData", "persistent");
        static string _streamingAssetsPath = Path.Combine(Directory.GetCurrentDirectory(), "UnityData", "streaming");

        // URLs the scripts opened (there is no browser).
        internal static readonly List<string> OpenedUrls = new List<string>();

        static Application()
        {
            EngineHost.ResetHooks.Add(OpenedUrls.Clear);
        }

        // The folders are created on demand.
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(_persistentDataPath); return _persistentDataPath; }
            internal set { _persistentDataPath = value; }
        }

        public static string streamingAssetsPath
        {
            get { Directory.CreateDirectory(_streamingAssetsPath); return _streamingAssetsPath; }
            internal set { _streamingAssetsPath = value; }
        }

        public static string loadedLevelName { get; internal set; } = "";

        public static SystemLanguage systemLanguage { get; internal set; } = SystemLanguage.English;

        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
            Debug.Log("OpenURL: " + url);
        }

        // Unity's level load: the engine tears the scene down at the end of the frame.
        public static void LoadLevel(string name)
        {
            EngineHost.LoadLevel(name);
        }
    }

    // Unity 4's order, so the values match.
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English,
        Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian,
        Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian,
        Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, Unknown
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1024;
        public static int height { get; internal set; } = 768;
    }

    public static class SystemInfo
    {
        public static string deviceModel { get; internal set; } = "PC";
        public static string operatingSystem { get; internal set; } = "Linux";
        public static int systemMemorySize { get; internal set; } = 2048;
        public static int maxTextureSize { get; internal set; } = 4096;
    }

    public static class Input
    {
        // Held buttons with the frame in which they went down.
        static readonly Dictionary<string, int> Held = new Dictionary<string, int>();

        static Input()
        {
            EngineHost.ResetHooks.Add(Held.Clear);
        }

        public static bool GetButton(string n)
        {
            return Held.ContainsKey(n);
        }

        public static bool GetButtonDown(string n)
        {
            int frame;
            return Held.TryGetValue(n, out frame) && frame == EngineHost.Frame;
        }

        // A press between frames counts as down in the next frame (EngineHost.Frame is that of the last frame run).
        internal static void HoldButton(string name, bool held)
        {
            if (!held)
            {
                Held.Remove(name);
            }
            else if (!Held.ContainsKey(name))
            {
                Held[name] = EngineHost.Frame + 1;
            }
        }
    }
}

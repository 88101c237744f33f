// Stand-in for Unity's Application, Screen and QualitySettings (settings from environment variables).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static bool isPlaying => true;

        public static int targetFrameRate { get; set; } = -1;

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                path = Path.GetFullPath(string.IsNullOrEmpty(path) ? ".persistent" : path);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string version
        {
            get
            {
                string v = Environment.GetEnvironmentVariable("UNITY_APP_VERSION");
                return string.IsNullOrEmpty(v) ? "1.0.0" : v;
            }
        }

        /// <summary>
        /// Only prints a line; Unity's Quit ends the player.
        /// </summary>
        public static void Quit()
        {
            Engine.Print("[quit]");
        }

        /// <summary>
        /// Only prints a line; Unity opens the URL.
        /// </summary>
        public static void OpenURL(string url)
        {
            Engine.Print("[url] open " + url);
        }
    }

    /// <summary>
    /// Fixed size here; Unity reports the real screen.
    /// </summary>
    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
        public static Rect safeArea => new Rect(0f, 0f, width, height);
    }

    public static class QualitySettings
    {
        public static int antiAliasing { get; set; }
    }
}

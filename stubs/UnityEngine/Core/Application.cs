// Stand-in for Unity's UnityEngine.Application, Screen, Cursor and QualitySettings: they keep what the game sets.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, LinuxPlayer = 13, PS4 = 25, XboxOne = 27, LinuxEditor = 16 }
    public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }
    public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }

    public static class Application
    {
        /// <summary>
        /// Fixed values here: isPlaying is always true, isEditor always false and platform always
        /// LinuxPlayer, where Unity reports the running player.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static int targetFrameRate { get; set; } = -1;
        public static string version { get; set; } = "1.0";
        public static string companyName { get; set; } = "DefaultCompany";
        public static string productName { get; set; } = "Game";
        public static string dataPath { get { return AppContext.BaseDirectory; } }
        public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
        public static string persistentDataPath
        {
            get
            {
                // A GAME_DATA_DIR environment variable, when set, replaces the path Unity would
                // build.
                var dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", companyName, productName);
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
        public static void Quit() { Debug.Log("Application.Quit"); EngineLoop.QuitRequested = true; }
        /// <summary>
        /// Only logs the address, where Unity opens it in the system's browser.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
    }

    public struct Resolution
    {
        public int width, height;
        public int refreshRate;
        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    public static class Screen
    {
        static Resolution s_Current = new Resolution { width = 1920, height = 1080, refreshRate = 60 };
        public static int width { get { return s_Current.width; } }
        public static int height { get { return s_Current.height; } }
        public static bool fullScreen { get; set; } = true;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;
        public static Resolution currentResolution { get { return s_Current; } }
        public static Resolution[] resolutions
        {
            get
            {
                // A fixed list of three modes, where Unity lists the modes the display supports.
                return new[] { new Resolution { width = 1280, height = 720, refreshRate = 60 }, new Resolution { width = 1600, height = 900, refreshRate = 60 }, new Resolution { width = 1920, height = 1080, refreshRate = 60 } };
            }
        }
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            s_Current.width = width; s_Current.height = height; fullScreen = fullscreen;
        }
        public static void SetResolution(int width, int height, FullScreenMode mode)
        {
            s_Current.width = width; s_Current.height = height; fullScreenMode = mode; fullScreen = mode != FullScreenMode.Windowed;
        }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public static class QualitySettings
    {
        static int s_Level = 2;
        public static string[] names { get; } = { "Low", "Medium", "High", "Ultra" };
        public static int vSyncCount { get; set; } = 1;
        public static int GetQualityLevel() { return s_Level; }
        public static void SetQualityLevel(int index) { s_Level = Mathf.Clamp(index, 0, names.Length - 1); }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { SetQualityLevel(index); }
    }
}

// Stand-in for Unity's Application: Quit ends the loop after OnApplicationQuit, persistentDataPath is
// the folder the Host sets, and the platform is the one this program runs on.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, PS4 = 25, XboxOne = 27, Switch = 32 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        internal static string DataFolder = Path.Combine(AppContext.BaseDirectory, "data");

        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static bool isFocused { get; internal set; } = true;
        public static bool isConsolePlatform { get { return false; } }
        public static string version { get; internal set; } = "1.0";
        public static string identifier { get { return "com.DefaultCompany.Game"; } }
        public static RuntimePlatform platform
        {
            get
            {
                if (OperatingSystem.IsWindows()) return RuntimePlatform.WindowsPlayer;
                if (OperatingSystem.IsMacOS()) return RuntimePlatform.OSXPlayer;
                return RuntimePlatform.LinuxPlayer;
            }
        }
        public static string persistentDataPath { get { Directory.CreateDirectory(DataFolder); return DataFolder; } }
        public static string dataPath { get { return Path.Combine(AppContext.BaseDirectory, "Game_Data"); } }
        public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }

        public static event LogCallback logMessageReceived;
        public static event Action quitting;

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback cb = logMessageReceived;
            if (cb != null) cb(condition, stackTrace, type);
        }

        public static void Quit()
        {
            if (PlayerLoop.QuitRequested) return;
            PlayerLoop.QuitRequested = true;
            quitting?.Invoke();
        }

        internal static void ResetEvents() { logMessageReceived = null; quitting = null; isFocused = true; }
    }
}

// Stand-in for Unity's Screen, SystemInfo and QualitySettings: a fixed 1920x1080 screen, a
// machine identifier, one quality level.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
        public static float dpi { get { return 96f; } }
        public static bool fullScreen { get; set; } = true;
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }
        }
    }

    public static class QualitySettings
    {
        private static int _level;
        public static string[] names { get { return new[] { "Default" }; } }
        public static int GetQualityLevel() { return _level; }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) { _level = Mathf.Clamp(index, 0, names.Length - 1); }
    }
}

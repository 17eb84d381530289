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
        public static string[] names { get { return new[] { "Default" }; } }
        public static int GetQualityLevel() { return 0; }
    }
}

// Stand-in for UnityEngine.Application: the data folder and the platform.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, LinuxPlayer = 13, LinuxEditor = 16
    }

    public static class Application
    {
        private static string s_DataPath;

        // <temp>/TorneMex/data unless SetPersistentDataPath has given another folder (tests and the example do).
        public static string persistentDataPath
        {
            get
            {
                string path = s_DataPath;
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "TorneMex", "data");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        // Stand-in API.
        public static void SetPersistentDataPath(string path) => s_DataPath = path;

        public static bool isEditor => false;

        private static RuntimePlatform? s_Platform;

        // Stand-in API: run as on another platform (null: this machine's player).
        public static void SetPlatform(RuntimePlatform? platform) => s_Platform = platform;

        public static RuntimePlatform platform => s_Platform ??
            (OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer
            : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer
            : RuntimePlatform.LinuxPlayer);
    }
}

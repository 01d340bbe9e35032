// Stand-in for the game engine's Application, Screen, SleepTimeout, NetworkReachability and
// RuntimePlatform (UnityEngine): folders and platform from EngineSettings; a desktop (Linux) player.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>
        /// Unity builds this folder from the platform and the company and product names; this stub
        /// returns whatever EngineSettings.PersistentPath holds.
        /// </summary>
        public static string persistentDataPath
        {
            get { return EngineSettings.PersistentPath; }
        }

        public static string streamingAssetsPath
        {
            get { return Path.Combine(EngineSettings.DataPath, "StreamingAssets"); }
        }

        public static string dataPath
        {
            get { return EngineSettings.DataPath; }
        }

        public static RuntimePlatform platform
        {
            get { return EngineSettings.Platform; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static string version
        {
            get { return EngineSettings.Version; }
        }

        public static NetworkReachability internetReachability
        {
            get { return EngineSettings.InternetReachability; }
        }

        public static int targetFrameRate { get; set; } = -1;

        /// <summary>Records the URL in EngineSettings.OpenedUrls (no browser here).</summary>
        public static void OpenURL(string url)
        {
            EngineSettings.OpenedUrls.Add(url);
        }

        /// <summary>Sends OnApplicationQuit and sets EngineSettings.QuitRequested; the process keeps running.</summary>
        public static void Quit()
        {
            if (!EngineSettings.QuitRequested)
            {
                EngineSettings.QuitRequested = true;
                LifeCycle.Broadcast("OnApplicationQuit", null);
            }
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Unity reports the size of the current window or display; this stub returns only what
        /// EngineSettings.ScreenWidth and ScreenHeight hold.
        /// </summary>
        public static int width
        {
            get { return EngineSettings.ScreenWidth; }
        }

        public static int height
        {
            get { return EngineSettings.ScreenHeight; }
        }

        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int SystemSetting = -2;
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17,
        tvOS = 31
    }
}

// Stand-in specific (no engine counterpart): the settings a test or the start program gives the
// engine stand-in — server address, folders, screen size, reachability, and a few records of calls.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class EngineSettings
    {
        private static string serverUrl = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
        private static string persistentPath = Environment.GetEnvironmentVariable("GAME_PERSISTENT_PATH");
        private static string dataPath = Environment.GetEnvironmentVariable("GAME_DATA_PATH");

        /// <summary>Address every http(s) request is sent to instead (null = unset).</summary>
        public static string ServerUrl
        {
            get { return string.IsNullOrEmpty(serverUrl) ? null : serverUrl; }
            set { serverUrl = value; }
        }

        /// <summary>Writable folder (Application.persistentDataPath, PlayerPrefs file).</summary>
        public static string PersistentPath
        {
            get
            {
                if (string.IsNullOrEmpty(persistentPath))
                {
                    persistentPath = Path.Combine(Path.GetTempPath(), "game-persistent-" + Guid.NewGuid().ToString("N"));
                }
                Directory.CreateDirectory(persistentPath);
                return persistentPath;
            }
            set { persistentPath = value; }
        }

        /// <summary>Folder holding the shipped "StreamingAssets" and "Resources" folders.</summary>
        public static string DataPath
        {
            get { return string.IsNullOrEmpty(dataPath) ? AppContext.BaseDirectory : dataPath; }
            set { dataPath = value; }
        }

        public static string Version = "1.0.0";
        public static RuntimePlatform Platform = RuntimePlatform.LinuxPlayer;
        public static NetworkReachability InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int ScreenWidth = 1920;
        public static int ScreenHeight = 1080;

        /// <summary>Scene names in build order (SceneManager build indices); empty = every index is -1.</summary>
        public static List<string> BuildScenes = new List<string>();

        /// <summary>Every URL passed to Application.OpenURL, in order.</summary>
        public static List<string> OpenedUrls = new List<string>();

        /// <summary>Set once Application.Quit has been called.</summary>
        public static bool QuitRequested;

        /// <summary>When true, Debug.Log/LogWarning write nothing (errors still go to stderr).</summary>
        public static bool Quiet;
    }
}

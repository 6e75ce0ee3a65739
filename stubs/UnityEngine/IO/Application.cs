// Stand-in for UnityEngine.Application: network reachability (switchable from the device console), paths, OpenURL, permissions, log messages.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        static NetworkReachability reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        static string dataFolder;

        public static NetworkReachability internetReachability
        {
            get { return reachability; }
        }

        /// <summary>Stand-in only (host hook for the device console's `network on|off`, not Unity's).</summary>
        public static void SetReachable(bool reachable)
        {
            reachability = reachable ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
        }

        public static string loadedLevelName
        {
            get { return SceneManagement.SceneManager.GetActiveScene().name; }
        }

        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        /// <summary>Raised for each Debug log, with the stack of the call that logged.</summary>
        public static event LogCallback logMessageReceived;

        internal static void Logged(string condition, LogType type)
        {
            LogCallback handlers = logMessageReceived;
            if (handlers != null)
            {
                handlers(condition, new System.Diagnostics.StackTrace(3, true).ToString(), type);
            }
        }

        public static int targetFrameRate { get; set; } = -1;

        public static string productName
        {
            // A fixed name in this stub; Unity gives the product name set in the player settings.
            get { return "App"; }
        }

        public static SystemLanguage systemLanguage
        {
            // Always English in this stub; Unity reports the language of the device.
            get { return SystemLanguage.English; }
        }

        public static int loadedLevel
        {
            get { return SceneManagement.SceneManager.GetActiveScene().buildIndex; }
        }

        public static void LoadLevel(int index)
        {
            SceneManagement.SceneManager.LoadScene(index);
        }

        public static void LoadLevel(string name)
        {
            SceneManagement.SceneManager.LoadScene(name);
        }

        public static bool isPlaying
        {
            // Always true in this stub; Unity gives false in the editor outside play mode.
            get { return true; }
        }

        /// <summary>Env UNITY_PERSISTENT_DATA, or a folder under the temp dir; created at first use.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (dataFolder == null)
                {
                    string folder = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA");
                    if (string.IsNullOrEmpty(folder))
                    {
                        folder = Path.Combine(Path.GetTempPath(), "unity-standin", "persistent");
                    }
                    Directory.CreateDirectory(folder);
                    dataFolder = folder;
                }
                return dataFolder;
            }
        }

        public static void OpenURL(string url)
        {
            // Only logs the address in this stub; Unity opens it in the device's browser or
            // handler.
            Debug.Log("OpenURL: " + url);
        }

        /// <summary>Granted at once: the request is already done.</summary>
        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode)
        {
            return new ResourceRequest(null);
        }

        public static bool HasUserAuthorization(UserAuthorization mode)
        {
            // Always true in this stub; Unity gives true only once the user has granted that
            // access.
            return true;
        }
    }

    // Stand-in for UnityEngine.NetworkReachability.
    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    // Stand-in for UnityEngine.UserAuthorization.
    public enum UserAuthorization
    {
        WebCam = 1,
        Microphone = 2
    }
}

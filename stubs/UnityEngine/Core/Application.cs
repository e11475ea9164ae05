// Stand-in for UnityEngine's Application and Screen: paths, platform and screen size come from StandIn's settings.
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static string dataPath
        {
            // Always the data root plus "/Assets", as in the Unity editor; Unity's built players
            // use a platform-specific data folder instead.
            get { return StandIn.DataRoot.Replace('\\', '/').TrimEnd('/') + "/Assets"; }
        }

        public static string streamingAssetsPath
        {
            get { return dataPath + "/StreamingAssets"; }
        }

        public static string persistentDataPath
        {
            get
            {
                string path = StandIn.PersistentDataPath.Replace('\\', '/').TrimEnd('/');
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static RuntimePlatform platform { get { return StandIn.Platform; } }
        public static string version { get { return StandIn.Version; } }
        public static NetworkReachability internetReachability { get { return StandIn.InternetReachability; } }
        public static bool runInBackground { get; set; }

        // The frame loop sends OnApplicationQuit and StandIn.Run stops.
        public static void Quit()
        {
            StandIn.QuitRequested = true;
        }
    }

    public static class Screen
    {
        public static int width { get { return StandIn.ScreenWidth; } }
        public static int height { get { return StandIn.ScreenHeight; } }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }
}

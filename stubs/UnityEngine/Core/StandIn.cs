// Stand-in for the engine's player loop: the stand-in's settings, the paced frame step, the run loop and the input feed.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace UnityEngine
{
    public static partial class StandIn
    {
        public static RuntimePlatform Platform = RuntimePlatform.Android;

        // Application.dataPath is DataRoot + "/Assets".
        public static string DataRoot = Directory.GetCurrentDirectory();
        public static string PersistentDataPath = Path.Combine(Path.GetTempPath(), "standin-persistent");
        public static string Version = "1.0";
        public static int ScreenWidth = 1920;
        public static int ScreenHeight = 1080;
        public static NetworkReachability InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        const double FrameSeconds = 1.0 / 60.0;
        const double MaximumDeltaTime = 1.0 / 3.0;

        static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        static double s_LastFrame = -1.0;
        static double s_UnscaledTime;
        static bool s_QuitRequested;
        static bool s_QuitSent;

        // Scaled game time in double precision; Time.time is its float view.
        internal static double s_Time;

        // Set by Application.Quit(); the loop then sends OnApplicationQuit once. Clearing it allows another.
        public static bool QuitRequested
        {
            get
            {
                return s_QuitRequested;
            }
            set
            {
                s_QuitRequested = value;
                if (!value)
                {
                    s_QuitSent = false;
                }
            }
        }

        // One frame: Start for new scripts, FixedUpdate steps, Update, invokes, coroutines,
        // LateUpdate, OnGUI, then the frame's Destroy calls. Frames are paced to about 60 a second;
        // deltaTime is the real time since the last frame (at most 1/3 s) times Time.timeScale.
        public static void Step()
        {
            double now = s_Clock.Elapsed.TotalSeconds;
            if (s_LastFrame < 0.0)
            {
                s_LastFrame = now - FrameSeconds;
            }
            double wait = s_LastFrame + FrameSeconds - now;
            if (wait > 0.0)
            {
                Thread.Sleep(TimeSpan.FromSeconds(wait));
                now = s_Clock.Elapsed.TotalSeconds;
            }
            double real = now - s_LastFrame;
            s_LastFrame = now;
            double scaled = Math.Min(real, MaximumDeltaTime) * Time.timeScale;
            s_UnscaledTime += real;
            s_Time += scaled;
            Time.unscaledDeltaTime = (float)real;
            Time.unscaledTime = (float)s_UnscaledTime;
            Time.deltaTime = (float)scaled;
            Time.time = (float)s_Time;
            Time.frameCount++;
            Input.BeginFrame();
            CoreScene.RunFrame();
            SendQuitOnce();
        }

        // Steps until Application.Quit(), the time limit (real seconds) or until() is true;
        // returns until's result, or false when quit or time ended the run.
        public static bool Run(float seconds, Func<bool> until = null)
        {
            double end = s_Clock.Elapsed.TotalSeconds + seconds;
            while (true)
            {
                if (until != null && until())
                {
                    return true;
                }
                if (s_QuitRequested)
                {
                    SendQuitOnce();
                    return false;
                }
                if (s_Clock.Elapsed.TotalSeconds >= end)
                {
                    return false;
                }
                Step();
            }
        }

        static void SendQuitOnce()
        {
            if (s_QuitRequested && !s_QuitSent)
            {
                s_QuitSent = true;
                CoreScene.SendToAll("OnApplicationQuit", null);
            }
        }

        // Sends OnApplicationPause(paused) to every live script.
        public static void Pause(bool paused)
        {
            CoreScene.SendToAll("OnApplicationPause", paused);
        }

        // Input.GetKey follows at once; GetKeyDown/GetKeyUp show in the next frame only.
        public static void SetKey(KeyCode key, bool down)
        {
            Input.Feed(key, down);
        }

        public static void SetAxis(string name, float value)
        {
            Input.FeedAxis(name, value);
        }

        public static void SetMousePosition(Vector3 p)
        {
            Input.mousePosition = p;
        }
    }
}

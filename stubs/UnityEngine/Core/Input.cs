// Stand-in for UnityEngine's Input: no device; keys, axes and the mouse position are fed through StandIn.SetKey/SetAxis/SetMousePosition.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_FedDown = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_FedUp = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetKey(KeyCode key)
        {
            return s_Held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_Down.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return s_Up.Contains(key);
        }

        public static float GetAxis(string axisName)
        {
            float value;
            // An axis name that was never fed gives 0 in this stub, unlike Unity, which throws an
            // ArgumentException for an axis not set up in the Input Manager.
            return s_Axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        internal static void Feed(KeyCode key, bool down)
        {
            if (down && s_Held.Add(key))
            {
                s_FedDown.Add(key);
            }
            else if (!down && s_Held.Remove(key))
            {
                s_FedUp.Add(key);
            }
        }

        internal static void FeedAxis(string axisName, float value)
        {
            s_Axes[axisName] = value;
        }

        // Edges fed since the last frame show in this frame only.
        internal static void BeginFrame()
        {
            s_Down.Clear();
            s_Up.Clear();
            s_Down.UnionWith(s_FedDown);
            s_Up.UnionWith(s_FedUp);
            s_FedDown.Clear();
            s_FedUp.Clear();
        }
    }
}

// Stand-in for UnityEngine's immediate-mode GUI (GUI, GUISkin, GUIStyle): nothing is drawn and there is no pointer to press.
namespace UnityEngine
{
    public class GUIStyle
    {
        public int fontSize { get; set; }
    }

    public class GUISkin
    {
        public GUIStyle label { get; set; } = new GUIStyle();
    }

    public static class GUI
    {
        private static GUISkin s_Skin = new GUISkin();

        public static GUISkin skin
        {
            get { return s_Skin; }
            set { s_Skin = value ?? new GUISkin(); }
        }

        // Draws a label in Unity; without a screen there is nothing to do.
        public static void Label(Rect position, string text)
        {
        }

        // No pointer can press it, so it never reports a click.
        public static bool Button(Rect position, string text)
        {
            return false;
        }

        // No keyboard can edit it, so the text comes back unchanged.
        public static string TextField(Rect position, string text)
        {
            return text;
        }
    }
}

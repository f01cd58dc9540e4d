// Stand-in for the Unity engine (UnityEngine): Input, KeyCode and IMGUI (GUI.Button answers clicks the host queued).
namespace UnityEngine
{
    public enum KeyCode { None = 0, B = 98 }

    public static class Input
    {
        // There is no keyboard: no key goes down.
        public static bool GetKeyDown(KeyCode key) => false;
    }

    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

    public class GUIStyle
    {
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
    }

    public static class GUI
    {
        internal static readonly List<string> clicks = new List<string>();

        public static bool Button(Rect position, string text, GUIStyle style) => clicks.Remove(text);
    }
}

// Stand-in for Unity's immediate-mode UnityEngine.GUI and GUIContent: nothing is drawn; a button or toggle is pressed when the
// host's click names the caption it was drawn with in the last frame (UIScreen.Click), once, on its next draw.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIContent
    {
        public string text;

        public GUIContent(string text) { this.text = text; }
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        // The frame each caption was last drawn in, and the caption of the click waiting for its control's next draw.
        static readonly Dictionary<string, int> s_Drawn = new Dictionary<string, int>();
        static string s_Clicked;

        public static Color color { get; set; } = Color.white;

        // Unity calls the window's function while it lays the window out; no window is shown here.
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
        {
            func(id);
            return clientRect;
        }

        public static bool Button(Rect position, GUIContent content) { return Pressed(content.text); }
        public static bool Toggle(Rect position, bool value, string text) { return Pressed(text) ? !value : value; }
        public static void Label(Rect position, string text) { }
        public static string TextField(Rect position, string text) { return text; }

        static bool Pressed(string caption)
        {
            s_Drawn[caption] = EngineLoop.Frame;
            if (caption != s_Clicked) return false;
            s_Clicked = null;
            return true;
        }

        // A click on the control drawn with this caption in the last frame.
        internal static bool Click(string caption)
        {
            if (!s_Drawn.TryGetValue(caption, out int frame) || frame != EngineLoop.Frame) return false;
            s_Clicked = caption;
            return true;
        }
    }
}

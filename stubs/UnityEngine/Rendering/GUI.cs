// Stand-in for Unity's immediate-mode UnityEngine.GUI and GUIContent: nothing is drawn or clicked, so controls return what they were given.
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

        public static Color color { get; set; } = Color.white;

        // Unity calls the window's function while it lays the window out; no window is shown here.
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
        {
            func(id);
            return clientRect;
        }

        public static bool Button(Rect position, GUIContent content) { return false; }
        public static bool Toggle(Rect position, bool value, string text) { return value; }
        public static void Label(Rect position, string text) { }
        public static string TextField(Rect position, string text) { return text; }
    }
}

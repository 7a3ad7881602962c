// Stand-in for Unity's UnityEngine.Display: one display, the size of the stand-in Screen.
namespace UnityEngine
{
    public class Display
    {
        public static Display[] displays { get; } = { new Display() };

        Display() { }

        public int renderingWidth { get { return Screen.width; } }
        public int renderingHeight { get { return Screen.height; } }
    }
}

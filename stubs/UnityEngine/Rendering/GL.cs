// Stand-in for Unity's UnityEngine.GL immediate-mode drawing: accepts the calls, draws nothing.
namespace UnityEngine
{
    public static class GL
    {
        public const int QUADS = 7;

        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Color(Color c) { }
        public static void Vertex3(float x, float y, float z) { }
    }
}

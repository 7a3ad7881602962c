// Stand-in for Unity's UnityEngine.Light: keeps its type and intensity, lights nothing.
namespace UnityEngine
{
    public enum LightType { Point = 2 }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public float intensity { get; set; } = 1f;
    }
}

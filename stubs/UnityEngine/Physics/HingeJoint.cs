// Stand-in for Unity's UnityEngine.HingeJoint: keeps its settings; no joint is simulated.
namespace UnityEngine
{
    public class HingeJoint : Component
    {
        public bool useSpring { get; set; }
    }
}

// Stand-in for Unity's physics step (placeholder until the physics stand-in lands).
namespace UnityEngine
{
    public static partial class Physics
    {
        static partial void StepBodies(float dt);
        internal static void Step(float dt) { StepBodies(dt); }
    }
}

// Stand-in for the decal system's ProjectorRotationUtility (DecalSystem.Runtime.Scripts.Generic): the rotation of a projector that projects along its local -Y axis.
using UnityEngine;

namespace DecalSystem.Runtime.Scripts.Generic
{
    public static class ProjectorRotationUtility
    {
        // Local -Y points along projectionDirection; local Z leans toward upHint (or world forward/right when upHint is parallel).
        public static Quaternion ProjectorRotation(Vector3 projectionDirection, Vector3 upHint)
        {
            Vector3 yAxis = -projectionDirection.normalized;
            Vector3 zAxis = Vector3.ProjectOnPlane(upHint, yAxis);
            if (zAxis.sqrMagnitude < 1e-6f) zAxis = Vector3.ProjectOnPlane(Vector3.forward, yAxis);
            if (zAxis.sqrMagnitude < 1e-6f) zAxis = Vector3.ProjectOnPlane(Vector3.right, yAxis);
            return Quaternion.LookRotation(zAxis, yAxis);
        }
    }
}

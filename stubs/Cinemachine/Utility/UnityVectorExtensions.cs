// Stand-in for Cinemachine.Utility's vector extension methods used by the game.
using UnityEngine;

namespace Cinemachine.Utility
{
    public static class UnityVectorExtensions
    {
        public static Vector3 ProjectOntoPlane(this Vector3 vector, Vector3 planeNormal)
        {
            float sqr = planeNormal.sqrMagnitude;
            // Dividing by the normal's squared length allows non-unit normals, unlike Cinemachine,
            // which assumes a unit normal.
            if (sqr < 1e-12f) return vector;
            return vector - planeNormal * (Vector3.Dot(vector, planeNormal) / sqr);
        }
    }
}

/*
 * Bundles a raycast hit with its distances from camera and target, and lists three camera modes.
 */
using UnityEngine;

namespace ThirdPersonCamera
{
    public struct RayCastWithMags
    {
        public RaycastHit hit;
        public float distanceFromCamera;
        public float distanceFromTarget;
    }

    public enum CameraMode { Always, Hold, Toggle }

}

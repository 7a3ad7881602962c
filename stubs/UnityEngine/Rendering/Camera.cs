// Stand-in for Unity's UnityEngine.Camera: keeps its settings, does real perspective maths over the stand-in Screen, and runs its culling groups each frame; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags]
    public enum DepthTextureMode { DepthNormals = 2 }

    public class Camera : Behaviour
    {
        static readonly List<Camera> s_Enabled = new List<Camera>();

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public int cullingMask { get; set; } = -1;
        public DepthTextureMode depthTextureMode { get; set; }

        // The first enabled camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                s_Enabled.RemoveAll(c => !c);
                foreach (var c in s_Enabled)
                    if (c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        internal float aspect { get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; } }
        internal float tanHalfFov { get { return (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

        // A world point in the camera's own axes (x right, y up, z forward = depth).
        internal Vector3 ToCameraSpace(Vector3 world) { return Quaternion.Inverse(transform.rotation) * (world - transform.position); }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var p = ToCameraSpace(position);
            float t = tanHalfFov;
            return new Vector3(0.5f + 0.5f * p.x / (p.z * t * aspect), 0.5f + 0.5f * p.y / (p.z * t), p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        // The ray from the near plane through a screen pixel (the point's z is ignored, as in Unity).
        public Ray ScreenPointToRay(Vector3 position)
        {
            float t = tanHalfFov;
            float nx = 2f * position.x / Screen.width - 1f, ny = 2f * position.y / Screen.height - 1f;
            var local = new Vector3(nx * t * aspect, ny * t, 1f);
            var rotation = transform.rotation;
            return new Ray(transform.position + rotation * (local * nearClipPlane), rotation * local);
        }

        void OnEnable() { if (!s_Enabled.Contains(this)) s_Enabled.Add(this); }
        void OnDisable() { s_Enabled.Remove(this); }

        // Unity culls after LateUpdate; the stand-in camera does its culling groups here.
        void LateUpdate() { CullingGroup.Evaluate(this); }
    }
}

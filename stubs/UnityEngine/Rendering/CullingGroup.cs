// Stand-in for Unity's UnityEngine.CullingGroup, CullingGroupEvent and BoundingSphere: spheres are tested against the target camera's frustum and distance bands each frame, and changes are reported.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct BoundingSphere
    {
        /// <summary>
        /// These fields are internal here, while Unity's BoundingSphere exposes position and radius
        /// as public fields.
        /// </summary>
        internal Vector3 position;
        internal float radius;

        public BoundingSphere(Vector3 pos, float rad) { position = pos; radius = rad; }
    }

    /// <summary>
    /// Unity's event also carries index, wasVisible, previousDistance and the hasBecomeVisible and
    /// hasBecomeInvisible flags. This stub fills only the new visibility and distance band, so a
    /// handler gets no sphere index.
    /// </summary>
    public struct CullingGroupEvent
    {
        internal bool m_Visible;
        internal int m_Distance;

        public bool isVisible { get { return m_Visible; } }
        public int currentDistance { get { return m_Distance; } }
    }

    public class CullingGroup : IDisposable
    {
        public delegate void StateChanged(CullingGroupEvent sphere);

        static readonly List<CullingGroup> s_Groups = new List<CullingGroup>();

        BoundingSphere[] m_Spheres;
        int m_Count;
        float[] m_Distances;
        Transform m_ReferenceTransform;
        bool[] m_Visible = new bool[0];
        int[] m_Band = new int[0];

        public StateChanged onStateChanged;
        public Camera targetCamera { get; set; }
        public bool enabled { get; set; } = true;

        public CullingGroup() { s_Groups.Add(this); }

        public void Dispose() { s_Groups.Remove(this); onStateChanged = null; }

        // The array is kept by reference, as in Unity: moving a sphere in it moves it here.
        public void SetBoundingSpheres(BoundingSphere[] array) { m_Spheres = array; }
        public void SetBoundingSphereCount(int count) { m_Count = count; }
        public void SetBoundingDistances(float[] distances) { m_Distances = distances == null ? null : (float[])distances.Clone(); }
        public void SetDistanceReferencePoint(Transform point) { m_ReferenceTransform = point; }

        public bool IsVisible(int index) { return index < m_Visible.Length && m_Visible[index]; }
        public int GetDistance(int index) { return index < m_Band.Length ? m_Band[index] : 0; }

        internal static void Evaluate(Camera camera)
        {
            foreach (var group in s_Groups.ToArray())
                if (group.enabled && group.targetCamera == camera) group.Update(camera);
        }

        void Update(Camera camera)
        {
            int count = m_Spheres == null ? 0 : Math.Min(m_Count, m_Spheres.Length);
            if (m_Visible.Length < count)
            {
                Array.Resize(ref m_Visible, count);
                Array.Resize(ref m_Band, count);
            }
            Vector3 reference = m_ReferenceTransform ? m_ReferenceTransform.position : camera.transform.position;
            for (int i = 0; i < count; i++)
            {
                var sphere = m_Spheres[i];
                bool visible = InFrustum(camera, sphere);
                int band = Band(Mathf.Max(0f, Vector3.Distance(reference, sphere.position) - sphere.radius));
                if (visible == m_Visible[i] && band == m_Band[i]) continue;
                m_Visible[i] = visible;
                m_Band[i] = band;
                onStateChanged?.Invoke(new CullingGroupEvent { m_Visible = visible, m_Distance = band });
            }
        }

        // Index of the first band whose outer distance lies beyond d; past the last one is the band after it.
        int Band(float d)
        {
            if (m_Distances == null) return 0;
            for (int i = 0; i < m_Distances.Length; i++)
                if (d < m_Distances[i]) return i;
            return m_Distances.Length;
        }

        static bool InFrustum(Camera camera, BoundingSphere sphere)
        {
            var p = camera.ToCameraSpace(sphere.position);
            float r = sphere.radius, ty = camera.tanHalfFov, tx = ty * camera.aspect;
            if (p.z < camera.nearClipPlane - r || p.z > camera.farClipPlane + r) return false;
            float ny = Mathf.Sqrt(1f + ty * ty), nx = Mathf.Sqrt(1f + tx * tx);
            return (p.z * ty - p.y) / ny >= -r && (p.z * ty + p.y) / ny >= -r
                && (p.z * tx - p.x) / nx >= -r && (p.z * tx + p.x) / nx >= -r;
        }
    }
}

// Stand-in for Unity's Collider family (Collider, BoxCollider, SphereCollider, CapsuleCollider, MeshCollider) and PhysicMaterial: shapes in world space.
using System;
using System.Linq;

namespace UnityEngine
{
    public class PhysicMaterial : Object
    {
    }

    public class Collider : Component
    {
        bool m_Enabled = true;

        bool m_IsTrigger;

        public bool enabled { get { return m_Enabled; } set { if (m_Enabled && !value) WakeTouching(); m_Enabled = value; } }
        public bool isTrigger { get { return m_IsTrigger; } set { if (!m_IsTrigger && value) WakeTouching(); m_IsTrigger = value; } }
        /// <summary>
        /// Reading material here just returns the stored reference, which may be null, unlike
        /// Unity, which duplicates a material shared with other colliders on read so that edits
        /// stay on this collider.
        /// </summary>
        public PhysicMaterial material { get; set; }
        /// <summary>
        /// The box is computed even for a disabled collider or an inactive object, unlike Unity,
        /// which gives an empty bounding box in those cases.
        /// </summary>
        public Bounds bounds { get { return GetShape().bounds; } }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.m_Parent)
                    foreach (var c in t.gameObject.m_Components)
                        if (c is Rigidbody rb && rb) return rb;
                return null;
            }
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            if (!Physics.IsLive(this)) return false;
            if (!GetShape().Raycast(ray.origin, ray.direction, maxDistance, 0f, out var distance, out var normal)) return false;
            hitInfo = new RaycastHit(this, ray.origin + ray.direction * distance, normal, distance);
            return true;
        }

        // As PhysX does when a shape stops being solid: the sleeping bodies touching it wake up (and may fall).
        void WakeTouching()
        {
            if (m_GameObject == null || m_IsTrigger) return;
            var b = bounds;
            foreach (var go in EngineLoop.AllGameObjects.ToArray())
                foreach (var c in go.m_Components)
                    if (c is Collider other && other != this && other.attachedRigidbody is Rigidbody rb && rb.IsSleeping()
                        && PhysicsShape.BoundsTouch(b, other.bounds, 0.05f)) rb.WakeUp();
        }

        // A plain collider (and a MeshCollider, whose mesh is not read) is taken as the unit box around its object.
        internal virtual PhysicsShape GetShape() { return BoxShape(Vector3.zero, Vector3.one); }

        internal PhysicsShape BoxShape(Vector3 localCenter, Vector3 size)
        {
            var t = transform;
            var s = t.lossyScale;
            var half = new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)) * 0.5f;
            return PhysicsShape.Box(t.TransformPoint(localCenter), t.rotation, half);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        internal override PhysicsShape GetShape() { return BoxShape(center, size); }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;

        internal override PhysicsShape GetShape()
        {
            var s = transform.lossyScale;
            float r = Math.Abs(radius) * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            var c = transform.TransformPoint(center);
            return PhysicsShape.Capsule(c, c, r);
        }
    }

    // The capsule stands along its object's local Y axis.
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;

        internal override PhysicsShape GetShape()
        {
            var t = transform;
            var s = t.lossyScale;
            float r = Math.Abs(radius) * Math.Max(Math.Abs(s.x), Math.Abs(s.z));
            float half = Math.Max(Math.Abs(height * s.y) * 0.5f, r);
            var c = t.TransformPoint(center);
            var axis = t.rotation * Vector3.up * (half - r);
            return PhysicsShape.Capsule(c - axis, c + axis, r);
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
    }
}

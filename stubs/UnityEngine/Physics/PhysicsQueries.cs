// Stand-in for Unity's scene queries (Physics.Raycast, SphereCast, OverlapSphere, CheckSphere, CheckCapsule), RaycastHit and QueryTriggerInteraction.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// UseGlobal here always lets triggers through, as Unity does only while
    /// Physics.queriesHitTriggers keeps its default; there is no Collide value.
    /// </summary>
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1 }

    public struct RaycastHit
    {
        Collider m_Collider;
        Vector3 m_Point, m_Normal;
        float m_Distance;

        internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
        {
            m_Collider = collider; m_Point = point; m_Normal = normal; m_Distance = distance;
        }

        public Collider collider { get { return m_Collider; } }
        public Vector3 point { get { return m_Point; } }
        public Vector3 normal { get { return m_Normal; } }
        public float distance { get { return m_Distance; } }
        public Transform transform
        {
            get
            {
                if (m_Collider == null) return null;
                var rb = m_Collider.attachedRigidbody;
                return rb != null ? rb.transform : m_Collider.transform;
            }
        }
    }

    public static partial class Physics
    {
        const int AllLayers = ~0;
        const int DefaultRaycastLayers = ~(1 << 2);

        /// <summary>
        /// Gravity is fixed in this stub, unlike Unity, where Physics.gravity can be set.
        /// </summary>
        public static Vector3 gravity { get; } = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return First(Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask, queryTriggerInteraction, false), out hitInfo);
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask = DefaultRaycastLayers)
        {
            return First(Cast(origin, direction, 0f, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal, false), out hitInfo);
        }

        public static RaycastHit[] RaycastAll(Ray ray)
        {
            return Cast(ray.origin, ray.direction, 0f, Mathf.Infinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal, false).ToArray();
        }

        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance, int layerMask)
        {
            return Fill(Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal, false), results);
        }
        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results)
        {
            return Fill(Cast(origin, direction, 0f, Mathf.Infinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal, false), results);
        }

        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return First(Cast(ray.origin, ray.direction, radius, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal, false), out hitInfo);
        }
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return First(Cast(origin, direction, radius, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal, false), out hitInfo);
        }

        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance)
        {
            return Cast(ray.origin, ray.direction, radius, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal, true).ToArray();
        }

        public static int SphereCastNonAlloc(Ray ray, float radius, RaycastHit[] results, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            return Fill(Cast(ray.origin, ray.direction, radius, maxDistance, layerMask, queryTriggerInteraction, true), results);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Overlapping(PhysicsShape.Capsule(position, position, radius), layerMask, queryTriggerInteraction, false).ToArray();
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            return Overlapping(PhysicsShape.Capsule(position, position, radius), layerMask, queryTriggerInteraction, true).Count > 0;
        }

        public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            return Overlapping(PhysicsShape.Capsule(start, end, radius), layerMask, queryTriggerInteraction, true).Count > 0;
        }

        internal static bool IsLive(Collider c)
        {
            return c && c.enabled && c.gameObject != null && c.gameObject.activeInHierarchy;
        }

        // Every live collider in a layer of the mask; triggers count unless the query ignores them.
        static IEnumerable<Collider> Queryable(int layerMask, QueryTriggerInteraction q)
        {
            foreach (var go in EngineLoop.AllGameObjects.ToArray())
            {
                if (!go || !go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (var comp in go.m_Components)
                    if (comp is Collider c && IsLive(c) && !(c.isTrigger && q == QueryTriggerInteraction.Ignore)) yield return c;
            }
        }

        // A ray (radius 0) or swept sphere. Shapes the start lies in are skipped, or kept at distance 0 for the All/NonAlloc sweeps.
        static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, QueryTriggerInteraction q, bool keepStartOverlaps)
        {
            var hits = new List<RaycastHit>();
            if (direction.sqrMagnitude < 1e-12f) return hits;
            var dir = direction.normalized;
            foreach (var c in Queryable(layerMask, q))
            {
                var shape = c.GetShape();
                if (shape.Contains(origin, radius))
                {
                    if (keepStartOverlaps) hits.Add(new RaycastHit(c, Vector3.zero, -dir, 0f));
                    continue;
                }
                if (shape.Raycast(origin, dir, maxDistance, radius, out var distance, out var normal))
                    hits.Add(new RaycastHit(c, origin + dir * distance - normal * radius, normal, distance));
            }
            // Every cast sorts its hits nearest first, so RaycastAll, SphereCastAll and the
            // NonAlloc fills come back ordered by distance, unlike Unity, which leaves the order
            // of those results undefined.
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        static List<Collider> Overlapping(PhysicsShape probe, int layerMask, QueryTriggerInteraction q, bool firstOnly)
        {
            var found = new List<Collider>();
            var probeBounds = probe.bounds;
            foreach (var c in Queryable(layerMask, q))
            {
                var shape = c.GetShape();
                if (!PhysicsShape.BoundsTouch(probeBounds, shape.bounds, 0f) || !PhysicsShape.Overlaps(probe, shape, 0f)) continue;
                found.Add(c);
                if (firstOnly) break;
            }
            return found;
        }

        static bool First(List<RaycastHit> hits, out RaycastHit hitInfo)
        {
            hitInfo = hits.Count > 0 ? hits[0] : default(RaycastHit);
            return hits.Count > 0;
        }

        static int Fill(List<RaycastHit> hits, RaycastHit[] results)
        {
            int n = System.Math.Min(hits.Count, results.Length);
            for (int i = 0; i < n; i++) results[i] = hits[i];
            return n;
        }
    }
}

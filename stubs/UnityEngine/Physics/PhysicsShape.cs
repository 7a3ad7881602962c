// Stand-in for the shape maths inside Unity's physics engine: world-space boxes and capsules (a sphere is a capsule of zero length).
using System;

namespace UnityEngine
{
    internal struct PhysicsShape
    {
        public bool isBox;
        public Vector3 center;
        public Quaternion rotation;
        public Vector3 extents;
        public Vector3 p0, p1;
        public float radius;

        public static PhysicsShape Box(Vector3 center, Quaternion rotation, Vector3 extents)
        {
            return new PhysicsShape { isBox = true, center = center, rotation = rotation, extents = extents, p0 = center, p1 = center };
        }
        public static PhysicsShape Capsule(Vector3 p0, Vector3 p1, float radius)
        {
            return new PhysicsShape { center = (p0 + p1) * 0.5f, rotation = Quaternion.identity, p0 = p0, p1 = p1, radius = radius };
        }

        public Bounds bounds
        {
            get
            {
                if (!isBox)
                {
                    var r = new Vector3(radius, radius, radius);
                    var min = Min(p0, p1) - r;
                    var max = Max(p0, p1) + r;
                    return new Bounds((min + max) * 0.5f, max - min);
                }
                Vector3 ax = rotation * Vector3.right, ay = rotation * Vector3.up, az = rotation * Vector3.forward;
                var half = new Vector3(
                    Math.Abs(ax.x) * extents.x + Math.Abs(ay.x) * extents.y + Math.Abs(az.x) * extents.z,
                    Math.Abs(ax.y) * extents.x + Math.Abs(ay.y) * extents.y + Math.Abs(az.y) * extents.z,
                    Math.Abs(ax.z) * extents.x + Math.Abs(ay.z) * extents.y + Math.Abs(az.z) * extents.z);
                return new Bounds(center, half * 2f);
            }
        }

        public Vector3 ClosestPoint(Vector3 p)
        {
            if (isBox)
            {
                var local = Quaternion.Inverse(rotation) * (p - center);
                local = new Vector3(Mathf.Clamp(local.x, -extents.x, extents.x), Mathf.Clamp(local.y, -extents.y, extents.y), Mathf.Clamp(local.z, -extents.z, extents.z));
                return center + rotation * local;
            }
            var q = ClosestOnSegment(p0, p1, p);
            var d = p - q;
            return d.magnitude <= radius ? p : q + d.normalized * radius;
        }

        public bool Contains(Vector3 p, float inflate)
        {
            if (isBox)
            {
                var l = Quaternion.Inverse(rotation) * (p - center);
                return Math.Abs(l.x) <= extents.x + inflate && Math.Abs(l.y) <= extents.y + inflate && Math.Abs(l.z) <= extents.z + inflate;
            }
            return (p - ClosestOnSegment(p0, p1, p)).magnitude <= radius + inflate;
        }

        // Solid-against-solid overlap, with a gap up to `skin` still counting as touching.
        public static bool Overlaps(PhysicsShape a, PhysicsShape b, float skin)
        {
            if (!a.isBox && !b.isBox) return SegmentSegmentDistance(a.p0, a.p1, b.p0, b.p1) <= a.radius + b.radius + skin;
            if (a.isBox && b.isBox) return BoxesOverlap(a, b, skin);
            var box = a.isBox ? a : b;
            var cap = a.isBox ? b : a;
            return SegmentBoxDistance(box, cap.p0, cap.p1) <= cap.radius + skin;
        }

        // First entry of a ray (unit direction) into the shape grown by `inflate`; false when it misses or starts inside.
        public bool Raycast(Vector3 origin, Vector3 dir, float maxDistance, float inflate, out float distance, out Vector3 normal)
        {
            distance = 0f; normal = Vector3.zero;
            if (Contains(origin, inflate)) return false;
            float best = float.PositiveInfinity;
            if (isBox)
            {
                var inv = Quaternion.Inverse(rotation);
                var o = inv * (origin - center);
                var d = inv * dir;
                var e = extents + new Vector3(inflate, inflate, inflate);
                float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
                int axis = -1; float sign = 0f;
                for (int i = 0; i < 3; i++)
                {
                    float oi = Get(o, i), di = Get(d, i), ei = Get(e, i);
                    if (Math.Abs(di) < 1e-8f) { if (Math.Abs(oi) > ei) return false; continue; }
                    float t1 = (-ei - oi) / di, t2 = (ei - oi) / di;
                    if (t1 > t2) { var s = t1; t1 = t2; t2 = s; }
                    if (t1 > tmin) { tmin = t1; axis = i; sign = di > 0f ? -1f : 1f; }
                    tmax = Math.Min(tmax, t2);
                }
                if (axis < 0 || tmin > tmax || tmin < 0f || tmin > maxDistance) return false;
                var n = Vector3.zero;
                if (axis == 0) n.x = sign; else if (axis == 1) n.y = sign; else n.z = sign;
                distance = tmin; normal = rotation * n;
                return true;
            }
            float r = radius + inflate;
            SphereEntry(p0, r, origin, dir, ref best, ref normal);
            SphereEntry(p1, r, origin, dir, ref best, ref normal);
            var axisVec = p1 - p0;
            float len = axisVec.magnitude;
            if (len > 1e-6f)
            {
                var u = axisVec / len;
                var m = origin - p0;
                var dp = dir - u * Vector3.Dot(dir, u);
                var mp = m - u * Vector3.Dot(m, u);
                float A = Vector3.Dot(dp, dp), B = 2f * Vector3.Dot(mp, dp), C = Vector3.Dot(mp, mp) - r * r;
                float disc = B * B - 4f * A * C;
                if (A > 1e-10f && disc >= 0f)
                {
                    float t = (-B - (float)Math.Sqrt(disc)) / (2f * A);
                    float h = Vector3.Dot(m + dir * t, u);
                    if (t >= 0f && h >= 0f && h <= len && t < best)
                    {
                        best = t;
                        normal = (origin + dir * t - (p0 + u * h)).normalized;
                    }
                }
            }
            if (float.IsPositiveInfinity(best) || best > maxDistance) return false;
            distance = best;
            return true;
        }

        static void SphereEntry(Vector3 c, float r, Vector3 o, Vector3 d, ref float best, ref Vector3 normal)
        {
            var m = o - c;
            float b = Vector3.Dot(m, d), cc = Vector3.Dot(m, m) - r * r;
            float disc = b * b - cc;
            if (disc < 0f) return;
            float t = -b - (float)Math.Sqrt(disc);
            if (t < 0f || t >= best) return;
            best = t;
            normal = (o + d * t - c) / r;
        }

        static bool BoxesOverlap(PhysicsShape a, PhysicsShape b, float skin)
        {
            var A = new[] { a.rotation * Vector3.right, a.rotation * Vector3.up, a.rotation * Vector3.forward };
            var B = new[] { b.rotation * Vector3.right, b.rotation * Vector3.up, b.rotation * Vector3.forward };
            var t = b.center - a.center;
            for (int i = 0; i < 3; i++)
            {
                if (Separated(A[i], A, a.extents, B, b.extents, t, skin)) return false;
                if (Separated(B[i], A, a.extents, B, b.extents, t, skin)) return false;
            }
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                {
                    var axis = Vector3.Cross(A[i], B[j]);
                    if (axis.sqrMagnitude < 1e-8f) continue;
                    if (Separated(axis.normalized, A, a.extents, B, b.extents, t, skin)) return false;
                }
            return true;
        }

        static bool Separated(Vector3 l, Vector3[] A, Vector3 ea, Vector3[] B, Vector3 eb, Vector3 t, float skin)
        {
            float ra = Math.Abs(Vector3.Dot(A[0], l)) * ea.x + Math.Abs(Vector3.Dot(A[1], l)) * ea.y + Math.Abs(Vector3.Dot(A[2], l)) * ea.z;
            float rb = Math.Abs(Vector3.Dot(B[0], l)) * eb.x + Math.Abs(Vector3.Dot(B[1], l)) * eb.y + Math.Abs(Vector3.Dot(B[2], l)) * eb.z;
            return Math.Abs(Vector3.Dot(t, l)) > ra + rb + skin;
        }

        // The distance from a point to a convex solid is convex along a segment, so a ternary search finds its minimum.
        static float SegmentBoxDistance(PhysicsShape box, Vector3 s0, Vector3 s1)
        {
            if ((s1 - s0).sqrMagnitude < 1e-12f) return (s0 - box.ClosestPoint(s0)).magnitude;
            float lo = 0f, hi = 1f;
            for (int i = 0; i < 40; i++)
            {
                float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
                var q1 = Vector3.Lerp(s0, s1, m1);
                var q2 = Vector3.Lerp(s0, s1, m2);
                if ((q1 - box.ClosestPoint(q1)).sqrMagnitude <= (q2 - box.ClosestPoint(q2)).sqrMagnitude) hi = m2; else lo = m1;
            }
            var q = Vector3.Lerp(s0, s1, (lo + hi) * 0.5f);
            return (q - box.ClosestPoint(q)).magnitude;
        }

        internal static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p)
        {
            var ab = b - a;
            float len2 = ab.sqrMagnitude;
            if (len2 < 1e-12f) return a;
            return a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len2);
        }

        static float SegmentSegmentDistance(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2)
        {
            Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
            float a = Vector3.Dot(d1, d1), e = Vector3.Dot(d2, d2), f = Vector3.Dot(d2, r);
            float s, t;
            const float eps = 1e-12f;
            if (a <= eps && e <= eps) return r.magnitude;
            if (a <= eps) { s = 0f; t = Mathf.Clamp01(f / e); }
            else
            {
                float c = Vector3.Dot(d1, r);
                if (e <= eps) { t = 0f; s = Mathf.Clamp01(-c / a); }
                else
                {
                    float b = Vector3.Dot(d1, d2), denom = a * e - b * b;
                    s = denom > eps ? Mathf.Clamp01((b * f - c * e) / denom) : 0f;
                    t = (b * s + f) / e;
                    if (t < 0f) { t = 0f; s = Mathf.Clamp01(-c / a); }
                    else if (t > 1f) { t = 1f; s = Mathf.Clamp01((b - c) / a); }
                }
            }
            return ((p1 + d1 * s) - (p2 + d2 * t)).magnitude;
        }

        internal static bool BoundsTouch(Bounds a, Bounds b, float skin)
        {
            Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
            return amin.x <= bmax.x + skin && bmin.x <= amax.x + skin && amin.y <= bmax.y + skin && bmin.y <= amax.y + skin && amin.z <= bmax.z + skin && bmin.z <= amax.z + skin;
        }

        static float Get(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }
        static Vector3 Min(Vector3 a, Vector3 b) { return new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z)); }
        static Vector3 Max(Vector3 a, Vector3 b) { return new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z)); }
    }
}

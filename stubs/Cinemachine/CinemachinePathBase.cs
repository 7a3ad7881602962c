// Stand-in for Cinemachine's CinemachinePathBase: positions along a path in path units (waypoint index), distance or normalized distance, with a sampled distance table.
using System;
using UnityEngine;

namespace Cinemachine
{
    public abstract class CinemachinePathBase : MonoBehaviour
    {
        public enum PositionUnits { PathUnits, Distance, Normalized }

        // Samples per segment for the distance table.
        public int m_Resolution = 20;

        float[] m_Distances;
        int m_DistanceSteps;
        int m_DistanceKey;

        public abstract bool Looped { get; }
        public float MinPos { get { return 0f; } }
        public float MaxPos { get { int n = WaypointCount; return n < 2 ? 0f : (Looped ? n : n - 1); } }
        public float PathLength { get { float[] d = Distances(); return d[d.Length - 1]; } }

        // Waypoint data in the path's local space, from the concrete path.
        internal abstract int WaypointCount { get; }
        internal abstract Vector3 LocalWaypoint(int index);
        internal abstract float WaypointRoll(int index);
        internal abstract void SegmentControlPoints(int a, int b, out Vector3 p0, out Vector3 p1, out Vector3 p2, out Vector3 p3);
        internal abstract void AddToKey(ref HashCode key);

        public Vector3 EvaluatePosition(float pos)
        {
            return transform.TransformPoint(LocalPosition(StandardizePos(pos)));
        }

        public Vector3 EvaluatePositionAtUnit(float pos, PositionUnits units)
        {
            return EvaluatePosition(ToNativePathUnits(pos, units));
        }

        public Quaternion EvaluateOrientationAtUnit(float pos, PositionUnits units)
        {
            return EvaluateOrientation(ToNativePathUnits(pos, units));
        }

        public Vector3 EvaluateTangentAtUnit(float pos, PositionUnits units)
        {
            return EvaluateTangent(ToNativePathUnits(pos, units));
        }

        // World-space derivative of the position with respect to path units.
        internal Vector3 EvaluateTangent(float pos)
        {
            return transform.TransformPoint(LocalTangent(StandardizePos(pos))) - transform.TransformPoint(Vector3.zero);
        }

        // Forward along the tangent, up along the path's up, then the waypoints' roll about forward.
        internal Quaternion EvaluateOrientation(float pos)
        {
            pos = StandardizePos(pos);
            Vector3 forward = EvaluateTangent(pos);
            Quaternion rotation = forward.sqrMagnitude > 1e-10f ? Quaternion.LookRotation(forward, transform.up) : transform.rotation;
            return rotation * Quaternion.AngleAxis(LocalRoll(pos), Vector3.forward);
        }

        public float MinUnit(PositionUnits units)
        {
            return units == PositionUnits.PathUnits ? MinPos : 0f;
        }

        public float MaxUnit(PositionUnits units)
        {
            if (units == PositionUnits.PathUnits) return MaxPos;
            return units == PositionUnits.Distance ? PathLength : 1f;
        }

        internal float StandardizePos(float pos)
        {
            float max = MaxPos;
            if (Looped && max > 0f) return Mathf.Repeat(pos, max);
            return Mathf.Clamp(pos, MinPos, max);
        }

        internal float StandardizeUnit(float pos, PositionUnits units)
        {
            if (units == PositionUnits.PathUnits) return StandardizePos(pos);
            float max = units == PositionUnits.Distance ? PathLength : 1f;
            if (Looped && max > 0f) return Mathf.Repeat(pos, max);
            return Mathf.Clamp(pos, 0f, max);
        }

        internal float ToNativePathUnits(float pos, PositionUnits units)
        {
            if (units == PositionUnits.PathUnits) return pos;
            float[] d = Distances();
            float length = d[d.Length - 1];
            if (length < 1e-5f) return MinPos;
            if (units == PositionUnits.Normalized) pos *= length;
            pos = StandardizeUnit(pos, PositionUnits.Distance);
            int lo = 0, hi = d.Length - 1;
            while (hi - lo > 1)
            {
                int mid = (lo + hi) / 2;
                if (d[mid] <= pos) lo = mid; else hi = mid;
            }
            float span = d[hi] - d[lo];
            float frac = span > 1e-7f ? Mathf.Clamp01((pos - d[lo]) / span) : 0f;
            return (lo + frac) / m_DistanceSteps;
        }

        public float FromPathNativeUnits(float pos, PositionUnits units)
        {
            if (units == PositionUnits.PathUnits) return pos;
            float[] d = Distances();
            float length = d[d.Length - 1];
            float f = StandardizePos(pos) * m_DistanceSteps;
            int i = Mathf.Clamp(Mathf.FloorToInt(f), 0, d.Length - 1);
            int j = Mathf.Min(i + 1, d.Length - 1);
            float distance = Mathf.Lerp(d[i], d[j], f - i);
            if (units == PositionUnits.Normalized) return length > 1e-5f ? distance / length : 0f;
            return distance;
        }

        // Path position (path units) of the point closest to p: sampled over the searched segments, then refined.
        public float FindClosestPoint(Vector3 p, int startSegment, int searchRadius, int stepsPerSegment)
        {
            float start = MinPos, end = MaxPos;
            if (searchRadius >= 0 && searchRadius * 2 + 1 < MaxPos)
            {
                start = startSegment - searchRadius;
                end = startSegment + searchRadius + 1;
                if (!Looped)
                {
                    start = Mathf.Max(start, MinPos);
                    end = Mathf.Min(end, MaxPos);
                }
            }
            if (end <= start) return StandardizePos(start);

            int steps = Mathf.Max(1, stepsPerSegment);
            float stride = 1f / steps;
            int count = Mathf.CeilToInt((end - start) * steps);
            float best = start, bestDistance = float.MaxValue;
            for (int i = 0; i <= count; i++)
            {
                float t = Mathf.Min(start + i * stride, end);
                float distance = (EvaluatePosition(t) - p).sqrMagnitude;
                if (distance < bestDistance) { bestDistance = distance; best = t; }
            }

            float lo = Mathf.Max(best - stride, start), hi = Mathf.Min(best + stride, end);
            for (int i = 0; i < 24; i++)
            {
                float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
                if ((EvaluatePosition(m1) - p).sqrMagnitude < (EvaluatePosition(m2) - p).sqrMagnitude) hi = m2; else lo = m1;
            }
            float refined = (lo + hi) * 0.5f;
            if ((EvaluatePosition(refined) - p).sqrMagnitude < bestDistance) best = refined;
            return StandardizePos(best);
        }

        internal Vector3 LocalPosition(float pos)
        {
            int n = WaypointCount;
            if (n == 0) return Vector3.zero;
            if (n == 1) return LocalWaypoint(0);
            int a = Segment(pos, out float t);
            SegmentControlPoints(a, NextWaypoint(a), out Vector3 p0, out Vector3 p1, out Vector3 p2, out Vector3 p3);
            float u = 1f - t;
            return u * u * u * p0 + 3f * u * u * t * p1 + 3f * u * t * t * p2 + t * t * t * p3;
        }

        internal Vector3 LocalTangent(float pos)
        {
            if (WaypointCount < 2) return Vector3.zero;
            int a = Segment(pos, out float t);
            SegmentControlPoints(a, NextWaypoint(a), out Vector3 p0, out Vector3 p1, out Vector3 p2, out Vector3 p3);
            float u = 1f - t;
            return 3f * u * u * (p1 - p0) + 6f * u * t * (p2 - p1) + 3f * t * t * (p3 - p2);
        }

        float LocalRoll(float pos)
        {
            int n = WaypointCount;
            if (n == 0) return 0f;
            if (n == 1) return WaypointRoll(0);
            int a = Segment(pos, out float t);
            return Mathf.Lerp(WaypointRoll(a), WaypointRoll(NextWaypoint(a)), t);
        }

        // Segment a runs from waypoint a to the next; pos is already standardized.
        int Segment(float pos, out float t)
        {
            int segments = Mathf.Max(1, (int)MaxPos);
            int a = Mathf.Clamp(Mathf.FloorToInt(pos), 0, segments - 1);
            t = Mathf.Clamp01(pos - a);
            return a;
        }

        int NextWaypoint(int a)
        {
            return Looped ? (a + 1) % WaypointCount : a + 1;
        }

        // Cumulative world-space distance at every 1/steps path units; rebuilt when the waypoints, loop, resolution or scale change.
        float[] Distances()
        {
            int steps = Mathf.Max(1, m_Resolution);
            Vector3 scale = transform.lossyScale;
            var key = new HashCode();
            AddToKey(ref key);
            key.Add(Looped); key.Add(steps); key.Add(scale.x); key.Add(scale.y); key.Add(scale.z);
            int keyValue = key.ToHashCode();
            // The cache key is recomputed on every call, so waypoint edits made from scripts show
            // up at once. Cinemachine instead keeps its distance cache until
            // InvalidateDistanceCache is called, and this stub has no such method.
            if (m_Distances != null && keyValue == m_DistanceKey && steps == m_DistanceSteps) return m_Distances;

            int samples = (int)MaxPos * steps;
            var distances = new float[samples + 1];
            Vector3 previous = EvaluatePosition(0f);
            for (int i = 1; i <= samples; i++)
            {
                Vector3 point = transform.TransformPoint(LocalPosition(Mathf.Min((float)i / steps, MaxPos)));
                distances[i] = distances[i - 1] + Vector3.Distance(previous, point);
                previous = point;
            }
            m_Distances = distances;
            m_DistanceSteps = steps;
            m_DistanceKey = keyValue;
            return distances;
        }

        internal static void AddVector(ref HashCode key, Vector3 v)
        {
            key.Add(v.x); key.Add(v.y); key.Add(v.z);
        }
    }
}

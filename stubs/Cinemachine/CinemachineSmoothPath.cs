// Stand-in for Cinemachine's CinemachineSmoothPath: a Catmull-Rom spline through its waypoints in the path's local space.
using System;
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineSmoothPath : CinemachinePathBase
    {
        [Serializable]
        public struct Waypoint
        {
            public Vector3 position;
            public float roll;
        }

        public bool m_Looped;
        public Waypoint[] m_Waypoints = new Waypoint[0];

        public override bool Looped { get { return m_Looped; } }

        internal override int WaypointCount { get { return m_Waypoints == null ? 0 : m_Waypoints.Length; } }
        internal override Vector3 LocalWaypoint(int index) { return m_Waypoints[index].position; }
        internal override float WaypointRoll(int index) { return m_Waypoints[index].roll; }

        // Catmull-Rom as Bezier: the tangent at a waypoint is half the chord between its neighbours; open ends mirror their neighbour.
        internal override void SegmentControlPoints(int a, int b, out Vector3 p0, out Vector3 p1, out Vector3 p2, out Vector3 p3)
        {
            int n = m_Waypoints.Length;
            p0 = m_Waypoints[a].position;
            p3 = m_Waypoints[b].position;
            Vector3 before = Looped ? m_Waypoints[(a - 1 + n) % n].position : (a > 0 ? m_Waypoints[a - 1].position : 2f * p0 - p3);
            Vector3 after = Looped ? m_Waypoints[(b + 1) % n].position : (b < n - 1 ? m_Waypoints[b + 1].position : 2f * p3 - p0);
            // Handles come only from neighbouring waypoints here; Cinemachine's smooth path solves
            // all control points together.
            p1 = p0 + (p3 - before) / 6f;
            p2 = p3 - (after - p0) / 6f;
        }

        internal override void AddToKey(ref HashCode key)
        {
            key.Add(WaypointCount);
            for (int i = 0; i < WaypointCount; i++) AddVector(ref key, m_Waypoints[i].position);
        }
    }
}

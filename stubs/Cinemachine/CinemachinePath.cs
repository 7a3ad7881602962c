// Stand-in for Cinemachine's CinemachinePath: waypoints with tangents, joined by cubic Bezier segments in the path's local space.
using System;
using UnityEngine;

namespace Cinemachine
{
    public class CinemachinePath : CinemachinePathBase
    {
        [Serializable]
        public struct Waypoint
        {
            public Vector3 position;
            public Vector3 tangent;
            public float roll;
        }

        public bool m_Looped;
        public Waypoint[] m_Waypoints = new Waypoint[0];

        public override bool Looped { get { return m_Looped; } }

        internal override int WaypointCount { get { return m_Waypoints == null ? 0 : m_Waypoints.Length; } }
        internal override Vector3 LocalWaypoint(int index) { return m_Waypoints[index].position; }
        internal override float WaypointRoll(int index) { return m_Waypoints[index].roll; }

        // A waypoint's tangent is its outgoing handle; the incoming handle is its mirror.
        internal override void SegmentControlPoints(int a, int b, out Vector3 p0, out Vector3 p1, out Vector3 p2, out Vector3 p3)
        {
            p0 = m_Waypoints[a].position;
            p1 = p0 + m_Waypoints[a].tangent;
            p3 = m_Waypoints[b].position;
            p2 = p3 - m_Waypoints[b].tangent;
        }

        internal override void AddToKey(ref HashCode key)
        {
            key.Add(WaypointCount);
            for (int i = 0; i < WaypointCount; i++)
            {
                AddVector(ref key, m_Waypoints[i].position);
                AddVector(ref key, m_Waypoints[i].tangent);
            }
        }
    }
}

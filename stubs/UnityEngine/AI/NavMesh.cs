// Stand-in for Unity's UnityEngine.AI.NavMesh, NavMeshHit, NavMeshPath and NavMeshPathStatus: no baked mesh, the whole world is walkable area 0.
using System;
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete = 0, PathPartial = 1, PathInvalid = 2 }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public int mask { get; set; }
        public bool hit { get; set; }
    }

    public sealed class NavMeshPath
    {
        internal Vector3[] m_Corners = new Vector3[0];
        internal NavMeshPathStatus m_Status = NavMeshPathStatus.PathInvalid;

        public Vector3[] corners { get { return (Vector3[])m_Corners.Clone(); } }
        public NavMeshPathStatus status { get { return m_Status; } }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;
        // The built-in area table; every point of the world lies in area 0.
        static readonly string[] s_AreaNames = { "Walkable", "Not Walkable", "Jump" };
        const int k_WalkableMask = 1;
        internal static readonly List<Behaviour> s_Links = new List<Behaviour>();

        public static int GetAreaFromName(string areaName) { return Array.IndexOf(s_AreaNames, areaName); }

        /// <summary>
        /// The hit is the source position itself whenever the mask includes area 0; Unity instead
        /// seeks the nearest mesh point within maxDistance.
        /// </summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            bool found = (areaMask & k_WalkableMask) != 0 && maxDistance >= 0f;
            hit = found ? new NavMeshHit { position = sourcePosition, mask = k_WalkableMask, hit = true } : new NavMeshHit();
            return found;
        }

        /// <summary>
        /// This gives a straight two-corner path with no pathfinding, while Unity routes the path
        /// over the baked mesh.
        /// </summary>
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            bool found = (areaMask & k_WalkableMask) != 0;
            path.m_Corners = found ? new[] { sourcePosition, targetPosition } : new Vector3[0];
            path.m_Status = found ? NavMeshPathStatus.PathComplete : NavMeshPathStatus.PathInvalid;
            return found;
        }

        // Enabled links (NavMeshLink and OffMeshLink) with their world end points and area.
        internal static IEnumerable<(Behaviour link, Vector3 start, Vector3 end, int area)> ActiveLinks()
        {
            s_Links.RemoveAll(l => !l || !l.isActiveAndEnabled);
            foreach (var l in s_Links.ToArray())
            {
                if (l is NavMeshLink nl)
                {
                    var t = nl.transform;
                    yield return (nl, t.position + t.rotation * nl.startPoint, t.position + t.rotation * nl.endPoint, nl.area);
                }
                else if (l is OffMeshLink ol && ol.startTransform != null && ol.endTransform != null)
                    yield return (ol, ol.startTransform.position, ol.endTransform.position, ol.area);
            }
        }
    }
}

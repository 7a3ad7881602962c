// Stand-in for Cinemachine's CinemachineTargetGroup: weighted member transforms; the group's object sits at their weighted average.
using System;
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineTargetGroup : MonoBehaviour
    {
        [Serializable]
        public struct Target
        {
            public Transform target;
            public float weight;
            public float radius;
        }

        public Target[] m_Targets = new Target[0];

        public void AddMember(Transform t, float weight, float radius)
        {
            if (m_Targets == null) m_Targets = new Target[0];
            foreach (var member in m_Targets) if (member.target == t) return;
            var targets = new Target[m_Targets.Length + 1];
            m_Targets.CopyTo(targets, 0);
            targets[m_Targets.Length] = new Target { target = t, weight = weight, radius = radius };
            m_Targets = targets;
        }

        void Update()
        {
            if (m_Targets == null) return;
            Vector3 sum = Vector3.zero;
            float totalWeight = 0f;
            foreach (var member in m_Targets)
            {
                if (member.target == null || member.weight <= 0f) continue;
                sum += member.target.position * member.weight;
                totalWeight += member.weight;
            }
            // Radii are ignored and the position is always the weighted average; Cinemachine's
            // group by default centres itself on the members' bounding box, radii included.
            if (totalWeight > 0f) transform.position = sum / totalWeight;
        }
    }
}

// Stand-in for Cinemachine's CinemachineDollyCart: each frame moves along its path at its speed and takes the path's position and orientation.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineDollyCart : MonoBehaviour
    {
        public CinemachinePathBase m_Path;
        public CinemachinePathBase.PositionUnits m_PositionUnits = CinemachinePathBase.PositionUnits.Distance;
        public float m_Speed;
        public float m_Position;

        // Speed is in the cart's position units per second.
        void Update()
        {
            if (m_Path == null) return;
            m_Position = m_Path.StandardizeUnit(m_Position + m_Speed * Time.deltaTime, m_PositionUnits);
            transform.position = m_Path.EvaluatePositionAtUnit(m_Position, m_PositionUnits);
            transform.rotation = m_Path.EvaluateOrientationAtUnit(m_Position, m_PositionUnits);
        }
    }
}

// Stand-in for Cinemachine's pipeline components used by the game: CinemachinePOV (aim from two axes), CinemachineTrackedDolly (body on a path) and CinemachineBasicMultiChannelPerlin (noise gains).
using UnityEngine;

namespace Cinemachine
{
    public class CinemachinePOV : CinemachineComponentBase
    {
        public AxisState m_HorizontalAxis = new AxisState { m_MinValue = -180f, m_MaxValue = 180f, m_Wrap = true, m_MaxSpeed = 300f };
        public AxisState m_VerticalAxis = new AxisState { m_MinValue = -70f, m_MaxValue = 70f, m_MaxSpeed = 300f };

        internal override CinemachineCore.Stage Stage { get { return CinemachineCore.Stage.Aim; } }

        // The axes are pitch and yaw in degrees, relative to the camera's parent.
        internal override void MutateCameraState(CinemachineVirtualCamera vcam, ref CameraState state, float deltaTime)
        {
            m_HorizontalAxis.Advance(deltaTime);
            m_VerticalAxis.Advance(deltaTime);
            Quaternion rotation = Quaternion.Euler(m_VerticalAxis.Value, m_HorizontalAxis.Value, 0f);
            Transform parent = vcam.transform.parent;
            state.RawOrientation = parent != null ? parent.rotation * rotation : rotation;
        }
    }

    public class CinemachineTrackedDolly : CinemachineComponentBase
    {
        public CinemachinePathBase m_Path;
        public Vector3 m_PathOffset;

        float m_PathPosition;

        internal override CinemachineCore.Stage Stage { get { return CinemachineCore.Stage.Body; } }

        // The camera sits on the path at the point closest to its follow target, shifted by the offset in the path's frame.
        internal override void MutateCameraState(CinemachineVirtualCamera vcam, ref CameraState state, float deltaTime)
        {
            if (m_Path == null) return;
            Transform follow = vcam.ResolvedFollow;
            if (follow != null) m_PathPosition = m_Path.FindClosestPoint(follow.position, 0, -1, m_Path.m_Resolution);
            m_PathPosition = m_Path.StandardizePos(m_PathPosition);
            state.RawPosition = m_Path.EvaluatePosition(m_PathPosition) + m_Path.EvaluateOrientation(m_PathPosition) * m_PathOffset;
        }
    }

    public class CinemachineBasicMultiChannelPerlin : CinemachineComponentBase
    {
        public float m_AmplitudeGain;
        public float m_FrequencyGain;

        float m_NoiseTime;

        internal override CinemachineCore.Stage Stage { get { return CinemachineCore.Stage.Noise; } }

        // A built-in noise profile: Perlin noise on pitch and yaw, one degree per unit of amplitude, at the given frequency.
        internal override void MutateCameraState(CinemachineVirtualCamera vcam, ref CameraState state, float deltaTime)
        {
            if (m_AmplitudeGain == 0f) return;
            m_NoiseTime += deltaTime * m_FrequencyGain;
            float pitch = (Mathf.PerlinNoise(m_NoiseTime, 0.31f) * 2f - 1f) * m_AmplitudeGain;
            float yaw = (Mathf.PerlinNoise(0.73f, m_NoiseTime) * 2f - 1f) * m_AmplitudeGain;
            state.NoiseAngles += new Vector3(pitch, yaw, 0f);
        }
    }
}

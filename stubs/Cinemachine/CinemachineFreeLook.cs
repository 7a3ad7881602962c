// Stand-in for Cinemachine's CinemachineFreeLook: a camera orbiting its follow target on three orbits, driven by an X (heading) and a Y (height) axis.
using System;
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineFreeLook : CinemachineVirtualCameraBase
    {
        [Serializable]
        public struct Orbit
        {
            public float m_Height;
            public float m_Radius;
        }

        public AxisState m_XAxis = new AxisState { m_MinValue = -180f, m_MaxValue = 180f, m_Wrap = true, m_MaxSpeed = 300f };
        public AxisState m_YAxis = new AxisState { Value = 0.5f, m_MinValue = 0f, m_MaxValue = 1f, m_MaxSpeed = 2f };
        public AxisState.Recentering m_RecenterToTargetHeading;
        public Orbit[] m_Orbits =
        {
            new Orbit { m_Height = 4.5f, m_Radius = 1.75f },
            new Orbit { m_Height = 2.5f, m_Radius = 3f },
            new Orbit { m_Height = 0.4f, m_Radius = 1.3f }
        };

        internal LensSettings m_Lens = LensSettings.Default;

        // The rigs (top, middle, bottom) are the free-look's child virtual cameras, in order.
        public CinemachineVirtualCamera GetRig(int i)
        {
            int index = 0;
            foreach (Transform child in transform)
            {
                var rig = child.GetComponent<CinemachineVirtualCamera>();
                if (rig == null) continue;
                if (index == i) return rig;
                index++;
            }
            return null;
        }

        internal override CameraState ComputeState(float deltaTime)
        {
            m_XAxis.Advance(deltaTime);
            m_YAxis.Advance(deltaTime);
            CameraState state = StartState(m_Lens);

            // Y = 1 is the top orbit, 0.5 the middle, 0 the bottom; X is the heading around the target in degrees.
            float y = Mathf.Clamp01(m_YAxis.Value);
            Transform follow = ResolvedFollow;
            if (follow != null && m_Orbits != null && m_Orbits.Length >= 3)
            {
                Orbit low = y >= 0.5f ? m_Orbits[1] : m_Orbits[2];
                Orbit high = y >= 0.5f ? m_Orbits[0] : m_Orbits[1];
                float t = y >= 0.5f ? (y - 0.5f) * 2f : y * 2f;
                float height = Mathf.Lerp(low.m_Height, high.m_Height, t);
                float radius = Mathf.Lerp(low.m_Radius, high.m_Radius, t);
                state.RawPosition = follow.position + Quaternion.Euler(0f, m_XAxis.Value, 0f) * new Vector3(0f, height, -radius);
            }
            InvokeExtensions(this, CinemachineCore.Stage.Body, ref state, deltaTime);

            Transform lookAt = ResolvedLookAt;
            if (lookAt != null) AimAt(ref state, lookAt.position);
            InvokeExtensions(this, CinemachineCore.Stage.Aim, ref state, deltaTime);

            // Noise comes from the rig nearest the current height.
            CinemachineVirtualCamera noiseRig = GetRig(y > 0.75f ? 0 : (y < 0.25f ? 2 : 1));
            if (noiseRig != null) noiseRig.RunComponents(CinemachineCore.Stage.Noise, ref state, deltaTime);
            InvokeExtensions(this, CinemachineCore.Stage.Noise, ref state, deltaTime);
            InvokeExtensions(this, CinemachineCore.Stage.Finalize, ref state, deltaTime);

            PushToTransform(state);
            return state;
        }
    }
}

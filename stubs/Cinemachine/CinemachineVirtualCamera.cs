// Stand-in for Cinemachine's CinemachineVirtualCamera and CinemachineComponentBase: a lens and a pipeline of body, aim and noise components on the camera's object.
using UnityEngine;

namespace Cinemachine
{
    public abstract class CinemachineComponentBase : MonoBehaviour
    {
        internal abstract CinemachineCore.Stage Stage { get; }
        internal abstract void MutateCameraState(CinemachineVirtualCamera vcam, ref CameraState state, float deltaTime);
    }

    public class CinemachineVirtualCamera : CinemachineVirtualCameraBase
    {
        public LensSettings m_Lens = LensSettings.Default;

        Transform m_LastFollow;
        Vector3 m_LastFollowPosition;

        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase
        {
            // Searches only the camera's own object; Cinemachine keeps a virtual camera's pipeline
            // components on a hidden child object.
            return GetComponent<T>();
        }

        internal override CameraState ComputeState(float deltaTime)
        {
            CameraState state = StartState(m_Lens);

            if (!RunComponents(CinemachineCore.Stage.Body, ref state, deltaTime)) FollowTarget(ref state);
            InvokeExtensions(this, CinemachineCore.Stage.Body, ref state, deltaTime);

            if (!RunComponents(CinemachineCore.Stage.Aim, ref state, deltaTime))
            {
                Transform lookAt = ResolvedLookAt;
                if (lookAt != null) AimAt(ref state, lookAt.position);
            }
            InvokeExtensions(this, CinemachineCore.Stage.Aim, ref state, deltaTime);

            RunComponents(CinemachineCore.Stage.Noise, ref state, deltaTime);
            InvokeExtensions(this, CinemachineCore.Stage.Noise, ref state, deltaTime);
            InvokeExtensions(this, CinemachineCore.Stage.Finalize, ref state, deltaTime);

            PushToTransform(state);
            return state;
        }

        internal bool RunComponents(CinemachineCore.Stage stage, ref CameraState state, float deltaTime)
        {
            bool any = false;
            foreach (var component in GetComponents<CinemachineComponentBase>())
            {
                if (!component.enabled || component.Stage != stage) continue;
                component.MutateCameraState(this, ref state, deltaTime);
                any = true;
            }
            return any;
        }

        // Without a body component the camera moves with its follow target, keeping its offset.
        void FollowTarget(ref CameraState state)
        {
            // Cinemachine, by contrast, leaves a camera with no body component wherever its
            // transform puts it.
            Transform follow = ResolvedFollow;
            if (follow == null) { m_LastFollow = null; return; }
            if (follow != m_LastFollow)
            {
                m_LastFollow = follow;
                m_LastFollowPosition = follow.position;
            }
            state.RawPosition += follow.position - m_LastFollowPosition;
            m_LastFollowPosition = follow.position;
        }
    }
}

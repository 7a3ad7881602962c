// Stand-in for Cinemachine's CinemachineVirtualCameraBase: priority, follow and look-at targets, registration with the brain, and the per-frame state.
using UnityEngine;

namespace Cinemachine
{
    public abstract class CinemachineVirtualCameraBase : MonoBehaviour, ICinemachineCamera
    {
        [SerializeField] int m_Priority = 10;
        [SerializeField] Transform m_Follow;
        [SerializeField] Transform m_LookAt;

        CameraState m_State;
        int m_StateFrame = -1;

        public int Priority { get { return m_Priority; } set { m_Priority = value; } }
        public Transform Follow { get { return m_Follow; } set { m_Follow = value; } }
        public Transform LookAt { get { return m_LookAt; } set { m_LookAt = value; } }
        public string Name { get { return name; } }

        void OnEnable() { CinemachineCore.CameraEnabled(this); }
        void OnDisable() { CinemachineCore.CameraDisabled(this); }

        // A camera managed by a state-driven or free-look camera (its direct parent) is not a candidate for the brain.
        internal CinemachineVirtualCameraBase ParentCamera
        {
            get
            {
                Transform parent = transform.parent;
                if (parent == null) return null;
                var vcam = parent.GetComponent<CinemachineVirtualCameraBase>();
                return vcam is CinemachineStateDrivenCamera || vcam is CinemachineFreeLook ? vcam : null;
            }
        }

        // A child camera without its own targets uses its parent's.
        internal Transform ResolvedFollow
        {
            get
            {
                if (m_Follow != null) return m_Follow;
                var parent = ParentCamera;
                return parent != null ? parent.ResolvedFollow : null;
            }
        }

        internal Transform ResolvedLookAt
        {
            get
            {
                if (m_LookAt != null) return m_LookAt;
                var parent = ParentCamera;
                return parent != null ? parent.ResolvedLookAt : null;
            }
        }

        // Computes the camera's state once per frame.
        internal CameraState UpdateState(float deltaTime)
        {
            if (m_StateFrame == Time.frameCount) return m_State;
            m_StateFrame = Time.frameCount;
            m_State = ComputeState(deltaTime);
            return m_State;
        }

        internal abstract CameraState ComputeState(float deltaTime);

        internal CameraState StartState(LensSettings lens)
        {
            return new CameraState { RawPosition = transform.position, RawOrientation = transform.rotation, Lens = lens };
        }

        // The camera's transform follows its raw state, as the pipeline's result.
        internal void PushToTransform(CameraState state)
        {
            transform.position = state.RawPosition;
            transform.rotation = state.RawOrientation;
        }

        internal static void AimAt(ref CameraState state, Vector3 target)
        {
            Vector3 dir = target - state.RawPosition;
            if (dir.sqrMagnitude > 1e-8f) state.RawOrientation = Quaternion.LookRotation(dir, Vector3.up);
        }

        // Extensions on this camera run, then those on its managing parent, for the given camera's pipeline.
        internal void InvokeExtensions(CinemachineVirtualCameraBase vcam, CinemachineCore.Stage stage, ref CameraState state, float deltaTime)
        {
            foreach (var extension in GetComponents<CinemachineExtension>())
                extension.InvokeCallback(vcam, stage, ref state, deltaTime);
            var parent = ParentCamera;
            if (parent != null) parent.InvokeExtensions(vcam, stage, ref state, deltaTime);
        }
    }
}

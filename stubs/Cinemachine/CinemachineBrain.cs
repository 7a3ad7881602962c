// Stand-in for Cinemachine's CinemachineBrain: each frame picks the live virtual camera and moves its own object (and its Camera's lens) to that camera's state; cuts, no blends.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineBrain : MonoBehaviour
    {
        CinemachineVirtualCameraBase m_ActiveCamera;

        public ICinemachineCamera ActiveVirtualCamera { get { return m_ActiveCamera != null ? m_ActiveCamera : null; } }

        void LateUpdate()
        {
            m_ActiveCamera = CinemachineCore.HighestPriorityCamera();
            if (m_ActiveCamera == null) return;
            CameraState state = m_ActiveCamera.UpdateState(Time.deltaTime);
            transform.position = state.FinalPosition;
            transform.rotation = state.FinalOrientation;
            Camera camera = GetComponent<Camera>();
            if (camera != null)
            {
                camera.fieldOfView = state.Lens.FieldOfView;
                camera.nearClipPlane = state.Lens.NearClipPlane;
                camera.farClipPlane = state.Lens.FarClipPlane;
            }
        }
    }
}

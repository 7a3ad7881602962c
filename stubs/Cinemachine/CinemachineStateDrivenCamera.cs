// Stand-in for Cinemachine's CinemachineStateDrivenCamera: a manager whose live child is its enabled child camera of highest priority.
using System.Collections.Generic;
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineStateDrivenCamera : CinemachineVirtualCameraBase
    {
        public Animator m_AnimatedTarget;

        public CinemachineVirtualCameraBase[] ChildCameras
        {
            get
            {
                var children = new List<CinemachineVirtualCameraBase>();
                foreach (Transform child in transform)
                {
                    var vcam = child.GetComponent<CinemachineVirtualCameraBase>();
                    if (vcam != null) children.Add(vcam);
                }
                return children.ToArray();
            }
        }

        // Ties go to the first child in the hierarchy.
        internal override CameraState ComputeState(float deltaTime)
        {
            CinemachineVirtualCameraBase live = null;
            foreach (var child in ChildCameras)
                if (child.isActiveAndEnabled && (live == null || child.Priority > live.Priority)) live = child;
            if (live == null) return StartState(LensSettings.Default);
            CameraState state = live.UpdateState(deltaTime);
            PushToTransform(state);
            return state;
        }
    }
}

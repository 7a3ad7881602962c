// Stand-in for Cinemachine's CinemachineExtension (a hook into each pipeline stage of its camera) and CinemachineCollider.
using UnityEngine;

namespace Cinemachine
{
    public abstract class CinemachineExtension : MonoBehaviour
    {
        protected abstract void PostPipelineStageCallback(CinemachineVirtualCameraBase vcam, CinemachineCore.Stage stage, ref CameraState state, float deltaTime);

        internal void InvokeCallback(CinemachineVirtualCameraBase vcam, CinemachineCore.Stage stage, ref CameraState state, float deltaTime)
        {
            PostPipelineStageCallback(vcam, stage, ref state, deltaTime);
        }
    }

    public class CinemachineCollider : CinemachineExtension
    {
        public float m_MinimumDistanceFromTarget = 0.1f;

        // Obstacle avoidance is not simulated: the stand-in has no level geometry to keep the camera out of.
        protected override void PostPipelineStageCallback(CinemachineVirtualCameraBase vcam, CinemachineCore.Stage stage, ref CameraState state, float deltaTime)
        {
        }
    }
}

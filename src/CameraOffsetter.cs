using Cinemachine;
using UnityEngine;

[ExecuteInEditMode]
[SaveDuringPlay]
/// <summary>
/// Used when you need an offset camera but want to post pan with the camera.
/// This prevents the camera from jiggling around with controller inputs by allowing us to offset it after the pan
/// </summary>
public class CameraOffsetter : CinemachineExtension
{
    [Tooltip("How much to offset the camera, in camera-local coords")]
    public Vector3 m_Offset = Vector3.zero;

    protected override void PostPipelineStageCallback(
        CinemachineVirtualCameraBase vcam,
        CinemachineCore.Stage stage, ref CameraState state, float deltaTime)
    {
        if (enabled && stage == CinemachineCore.Stage.Aim)
        {
            // Runs after the Aim stage, so the offset shifts the camera without changing what was
            // aimed at; multiplying by the orientation makes the offset camera-local.
            state.PositionCorrection += state.RawOrientation * m_Offset;
        }
    }
}

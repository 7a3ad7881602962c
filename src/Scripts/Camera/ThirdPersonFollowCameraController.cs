using UnityEngine;

// Turns the follow target that the player's virtual cameras ride on with the look input; others may set its angles directly.
public class ThirdPersonFollowCameraController : MonoBehaviour
{
    public Transform followTarget;
    public Vector2 lookSensitivity = new Vector2(3f, 2f);
    public float minPitch = -40f;
    public float maxPitch = 70f;

    private void LateUpdate()
    {
        if (followTarget == null || KeybindsManager.instance == null)
        {
            return;
        }
        if (ControlManager.instance != null && !ControlManager.instance.IsPlayerControlEnabled(ControlManager.ControlType.Camera))
        {
            return;
        }

        Vector3 angles = followTarget.eulerAngles;
        float yaw = angles.y + KeybindsManager.instance.GetAxisValue("LookHorizontal") * lookSensitivity.x;
        float pitch = Mathf.Clamp(Mathf.DeltaAngle(0f, angles.x) - KeybindsManager.instance.GetAxisValue("LookVertical") * lookSensitivity.y, minPitch, maxPitch);
        followTarget.rotation = Quaternion.Euler(pitch, yaw, 0f);
    }
}

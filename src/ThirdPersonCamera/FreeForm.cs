using UnityEngine;

namespace ThirdPersonCamera
{
    // Free orbit camera on the main camera: turns around its focus target with the look input, at a distance that can be locked in, or sits in first person at the target.
    public class FreeForm : MonoBehaviour
    {
        public Transform focusTarget;
        public float desiredDistance = 3f;
        public Vector2 lookSensitivity = new Vector2(3f, 2f);
        public float minPitch = -40f;
        public float maxPitch = 80f;
        public bool lockViewDirection;

        private float yaw;
        private float pitch;
        private float lockedDistance;
        private bool firstPerson;

        private void Start()
        {
            yaw = transform.eulerAngles.y;
            // DeltaAngle maps eulerAngles.x from 0..360 into -180..180. A camera tilted up at 350
            // then starts at pitch -10, so the clamp does not snap it to maxPitch.
            pitch = Mathf.DeltaAngle(0f, transform.eulerAngles.x);
        }

        private void LateUpdate()
        {
            // With no target, the camera keeps its last pose.
            if (focusTarget == null)
            {
                return;
            }

            // While the view direction is locked or no keybinds manager exists, yaw and pitch
            // hold. The camera still follows the target's position.
            if (!lockViewDirection && KeybindsManager.instance != null)
            {
                yaw += KeybindsManager.instance.GetAxisValue("LookHorizontal") * lookSensitivity.x;
                // Vertical input is subtracted because positive x rotation in Unity looks down.
                pitch = Mathf.Clamp(pitch - KeybindsManager.instance.GetAxisValue("LookVertical") * lookSensitivity.y, minPitch, maxPitch);
            }

            Quaternion rotation = Quaternion.Euler(pitch, yaw, 0f);
            // First person overrides any locked distance. A locked distance of zero or less falls
            // back to desiredDistance.
            float distance = firstPerson ? 0f : (lockedDistance > 0f ? lockedDistance : desiredDistance);
            transform.rotation = rotation;
            // Sets the camera distance behind the target along its view direction, so the target's
            // position stays centred on screen.
            transform.position = focusTarget.position - rotation * Vector3.forward * distance;
        }

        public void NewFocusTarget(Transform newTarget)
        {
            focusTarget = newTarget;
        }

        // A distance above zero holds the camera there; zero gives it back its own distance.
        public void LockInDistance(float distance)
        {
            lockedDistance = distance;
        }

        public void LockInFirstPerson()
        {
            firstPerson = true;
            if (focusTarget != null)
            {
                // First person starts level, facing the target's heading.
                yaw = focusTarget.eulerAngles.y;
                pitch = 0f;
            }
        }

        public void UnlockFromFirstPerson()
        {
            // Yaw and pitch stay as first person left them. Only the distance returns to the
            // locked or desired value.
            firstPerson = false;
        }
    }
}

/*
 * When activated, copies this component's position and orientation override settings onto the
 * SaveManager singleton, then requests either a full checkpoint or a soft one from it. The
 * override values are written first, before the checkpoint request is made.
 */
using UnityEngine;
using CMSimpleJSON;

public class ActivateCheckpoint : Activatable
{
    /// <summary>
    /// When true, CreateSoftCheckpoint is used instead of CreateCheckpoint, so skipSafetyCheck has
    /// no effect.
    /// </summary>
    public bool softCheckpoint;
    public bool skipSafetyCheck;
    public bool overridePlayerPosition;
    public bool overrideCameraOrientation;
    public Transform playerPosition;
    public Transform cameraOrientation;

    protected override void VirtualActivate()
    {
        if (this.debug)
        {
            Debug.Log("ActivateCheckpoint.VirtualActivate()", this);
        }

        if (Singleton<SaveManager>.instance != null)
        {
            Singleton<SaveManager>.instance.overridePlayerPosition = this.overridePlayerPosition;
            Singleton<SaveManager>.instance.overrideCameraOrientation = this.overrideCameraOrientation;
            // Both Transforms are assigned even when their matching override flag is false.
            Singleton<SaveManager>.instance.playerPosition = this.playerPosition;
            Singleton<SaveManager>.instance.cameraOrientation = this.cameraOrientation;
        }

        if (!this.softCheckpoint)
        {
            if (this.debug)
            {
                Debug.Log("Checkpoint Saved");
            }

            // skipSafetyCheck is passed through only on this full-checkpoint path.
            Singleton<SaveManager>.instance.CreateCheckpoint(this.skipSafetyCheck);
        }
        else
        {
            if (this.debug)
            {
                Debug.Log("Soft Checkpoint Saved");
            }

            Singleton<SaveManager>.instance.CreateSoftCheckpoint();
        }
    }
}

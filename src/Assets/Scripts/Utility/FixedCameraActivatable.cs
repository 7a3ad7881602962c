/*
 * Switches the fixed camera manager to activateCamera when activated.
 */
using UnityEngine;

public class FixedCameraActivatable : Activatable
{
    public Camera activateCamera;

    protected override void VirtualActivate()
    {
        Singleton<FixedCameraManager>.instance.ActivateCamera(activateCamera);
    }
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// When activated, switches on a dialog camera operator, points it at the player and the listed
/// participants, and makes DialogManager use it as the current dialog camera.
/// </summary>
public class ActivateDialogCameras : Activatable
{
    public DialogCameraOperator myCameraOperator;
    public List<Transform> conversationParticipants;
    protected override void VirtualActivate()
    {
        base.VirtualActivate();
        // Every condition must hold, and a single generic error covers any failure, so nothing is
        // partially set up.
        if (myCameraOperator != null && PlayerManager.instance_Initialised && PlayerManager.instance.validPlayer && DialogManager.instance_Initialised)
        {
            myCameraOperator.gameObject.SetActive(true);
            myCameraOperator.SetCameraFocusVariables(PlayerManager.instance.player.transform, conversationParticipants);
            DialogManager.instance.OverrideCurrentDialogCamera(myCameraOperator);
        }
        else
        {
            Debug.LogError("Something was null.", this);
        }
    }
}

using System.Collections.Generic;
using UnityEngine;

// Base of the dialog camera setups: told who takes part in a conversation, who is speaking, and when it ends.
public class DialogCameraOperator : MonoBehaviour
{
    [Tooltip("Weight given to the speaking character in the camera's target group (the others have 1).")]
    public float focusWeight = 2f;

    protected Transform focusPlayer;
    protected List<Transform> focusNPCs;
    protected Transform currentFocus;

    public virtual void SetCameraFocusVariables(Transform player, List<Transform> npcs)
    {
        focusPlayer = player;
        focusNPCs = npcs;
        currentFocus = null;
    }

    public virtual void ChangeFocus(Transform newTransform)
    {
        currentFocus = newTransform;
    }

    public virtual void ExitDialog()
    {
        focusPlayer = null;
        focusNPCs = null;
        currentFocus = null;
    }
}

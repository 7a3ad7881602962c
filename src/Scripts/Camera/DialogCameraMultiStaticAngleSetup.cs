/*
 * Switches dialog camera angles by GameObject instead of driving cameras directly. Each angle set
 * pairs a speaking transform with an object to show. ChangeFocus shows each object whose transform
 * is the new speaker and hides all others, and ExitDialog hides them all. Null entries in
 * npc_Angles are removed during either pass.
 */
using System.Collections.Generic;
using UnityEngine;
using Cinemachine;
using UnityEngine.Animations;

[System.Serializable]
public class DialogCameraAngleSet
{
    [Tooltip("For editing convinience only")]public string name;
    [Tooltip("When this transform is speaking, turn on the referenced gameobject")]public Transform characterTransform;
    [Tooltip("Turn on this gameobject;\nDoes not reference a specific camera object to support potentially changing the framing of a conversation during the same character's lines midway through a conversation.")]public GameObject cameraAngleGameObject;
}

public class DialogCameraMultiStaticAngleSetup : DialogCameraOperator
{
    [Tooltip("Specifically the player's settings, as such the characterTransform value does not need to be set")]
    public DialogCameraAngleSet playerAngle;
    public List<DialogCameraAngleSet> npc_Angles;

    public override void SetCameraFocusVariables(Transform player, List<Transform> npcs)
    {
        base.SetCameraFocusVariables(player, npcs);

        // The player's transform is filled in at runtime, which is why it need not be set in the
        // inspector.
        playerAngle.characterTransform = player;
    }

    public override void ChangeFocus(Transform newTransform)
    {
        base.ChangeFocus(newTransform);

        // Several sets can share a transform, in which case more than one object is shown.
        playerAngle.cameraAngleGameObject.SetActive(playerAngle.characterTransform == newTransform);
        if(npc_Angles != null && npc_Angles.Count > 0)
        {
            // The loop runs backward so RemoveAt does not shift entries that have not been visited
            // yet.
            for (int i = npc_Angles.Count-1; i >= 0; i--)
            {
                if (npc_Angles[i] != null)
                {
                    npc_Angles[i].cameraAngleGameObject.SetActive(npc_Angles[i].characterTransform == newTransform);
                }
                else
                {
                    npc_Angles.RemoveAt(i);
                }
            }
        }
    }

    public override void ExitDialog()
    {
        base.ExitDialog();
        // The player angle is hidden first, then every NPC angle, so no angle object stays visible
        // after the dialog.
        playerAngle.cameraAngleGameObject.SetActive(false);
        if (npc_Angles != null && npc_Angles.Count > 0)
        {
            for (int i = npc_Angles.Count - 1; i >= 0; i--)
            {
                if (npc_Angles[i] != null)
                {
                    npc_Angles[i].cameraAngleGameObject.SetActive(false);
                }
                else
                {
                    npc_Angles.RemoveAt(i);
                }
            }
        }
    }
}

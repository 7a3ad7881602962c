/*
 * DialogCameraData bundles a virtual camera with a position constraint and an aim constraint that
 * are always switched together. The two-person setup keeps one camera aimed at the player from the
 * NPC's position and one aimed at the NPC from the player's position. SetCameraFocusVariables
 * writes the player and NPC into target-group slots 0 and 1, sets slot 0 of each camera's
 * constraints, and then focuses the NPC. ChangeFocus and SetFocusBools keep exactly one of the two
 * valid cameras active.
 */
using UnityEngine;
using System.Collections.Generic;
using Cinemachine;
using UnityEngine.Animations;

[System.Serializable]
public class DialogCameraData
{
    public CinemachineVirtualCamera camera;
    public PositionConstraint positionConstraint;
    public AimConstraint aimConstraint;
    [HideInInspector] public Transform referenceTransform;
    public CinemachineTargetGroup myTargetGroup;

    /// <summary>
    /// Only the camera and the two constraints are required; the target group and reference
    /// transform may be empty.
    /// </summary>
    public bool isValid
    {
        get
        {
            return camera != null && positionConstraint != null && aimConstraint != null;
        }
    }
    
    /// <summary>
    /// Does nothing for invalid data; otherwise the camera object and both constraints take the
    /// same state.
    /// </summary>
    public void Activate(bool newState)
    {
        if (isValid)
        {
            camera.gameObject.SetActive(newState);
            positionConstraint.constraintActive = newState;
            aimConstraint.constraintActive = newState;
        }
    }
}

public class DialogCamera2PersonSetup : DialogCameraOperator
{
    public CinemachineTargetGroup myTargetGroup;

    [Header("Player Facing Camera Variables")]
    public DialogCameraData playerFacingCameraData;

    [Header("NPC Facing Camera Variables")]
    public DialogCameraData npcFacingCameraData;

    Transform playerTransform;
    Transform npcTransform;

    [Tooltip("When on, use the '7' key during runtime to cycle through the available cameras.")] public bool debugManualControl;

    private void OnEnable()
    {
        GetTargetsFromTargetGroup();
    }

    public void Update()
    {
        // Toggles only when both cameras are valid: an active player camera switches to the NPC,
        // an active NPC camera switches to the player, and if neither is active nothing happens.
        if (debugManualControl && Input.GetKeyDown(KeyCode.Alpha7) && npcFacingCameraData.isValid && playerFacingCameraData.isValid)
        {
            if (playerFacingCameraData.camera.gameObject.activeSelf)
            {
                FocusOnNPC();
            }
            else if (npcFacingCameraData.camera.gameObject.activeSelf)
            {
                FocusOnPlayer();
            }
        }
    }

    /// <summary>
    /// Also available from the inspector's context menu. Slot 0 is read as the player and slot 1 as
    /// the NPC; with fewer than two targets the stored transforms stay as they were.
    /// </summary>
    [ContextMenu("Get the Player and NPC targets from target Group")]
    void GetTargetsFromTargetGroup()
    {
        //If this object has a target group
        if (myTargetGroup != null)
        {
            //Grab the target
            if (myTargetGroup.m_Targets.Length >= 2)
            {
                playerTransform = myTargetGroup.m_Targets[0].target;
                npcTransform = myTargetGroup.m_Targets[1].target;
            }
        }
    }

    /// <summary>
    /// Only the first NPC is used, so the list must hold at least one entry, and any further NPCs
    /// are ignored.
    /// </summary>
    public override void SetCameraFocusVariables(Transform player, List<Transform> npcs)
    {
        base.SetCameraFocusVariables(player, npcs);
        SetCameraFocusVariables(player, npcs[0]);
    }

    ///<summary>
    ///Set the camera's targets to ours, and then move the cameras to look at either the player or the npc
    ///</summary>
    public void SetCameraFocusVariables(Transform player, Transform npc)
    {
        // These transforms are kept so ChangeFocus can match a speaker against them.
        playerTransform = player;
        npcTransform = npc;
        //If this object has a target group
        if (myTargetGroup != null)
        {
            myTargetGroup.gameObject.SetActive(true);
            //Grab the target
            myTargetGroup.m_Targets[0].target = player;
            myTargetGroup.m_Targets[1].target = npc;
        }

        ConstraintSource playerAsConstraint = new ConstraintSource()
        {
            weight = 1,
            sourceTransform = playerTransform
        };

        ConstraintSource npcAsConstraint = new ConstraintSource()
        {
            sourceTransform = npcTransform,
            weight = 1
        };

        if (playerFacingCameraData != null && playerFacingCameraData.isValid)
        {
            // The player-facing camera is placed by the NPC and aims at the player; only source 0
            // of each constraint is replaced.
            playerFacingCameraData.positionConstraint.SetSource(0, npcAsConstraint);
            playerFacingCameraData.aimConstraint.SetSource(0, playerAsConstraint);
        }

        if (npcFacingCameraData != null && npcFacingCameraData.isValid)
        {
            // The reverse pairing: placed by the player and aimed at the NPC.
            npcFacingCameraData.positionConstraint.SetSource(0, playerAsConstraint);
            npcFacingCameraData.aimConstraint.SetSource(0, npcAsConstraint);
        }

        // A conversation always opens on the NPC-facing camera.
        FocusOnNPC();
    }

    /// <summary>
    /// Acts only when the target group holds at least two targets; a transform that is neither the
    /// player nor the NPC leaves the cameras unchanged.
    /// </summary>
    public override void ChangeFocus(Transform newTransform)
    {
        if (myTargetGroup != null && myTargetGroup.m_Targets.Length >= 2)
        {
            if (playerTransform == newTransform)
            {
                FocusOnPlayer();
            }
            else if (npcTransform == newTransform)
            {
                FocusOnNPC();
            }
        }
    }

    public void FocusOnPlayer()
    {
        SetFocusBools(true);
    }

    public void FocusOnNPC()
    {
        SetFocusBools(false);
    }

    /// <summary>
    /// true turns on the player camera and off the NPC camera; false does the opposite.
    /// </summary>
    void SetFocusBools(bool playerFocused)
    {
        if (playerFacingCameraData != null && playerFacingCameraData.isValid)
        {
            playerFacingCameraData.Activate(playerFocused);
        }

        if (npcFacingCameraData != null && npcFacingCameraData.isValid)
        {
            npcFacingCameraData.Activate(!playerFocused);
        }
    }

    /// <summary>
    /// Gives the target at index the base focusWeight and every other target weight 1. For example,
    /// index 1 with three targets gives weights 1, focusWeight, 1. An index at or beyond the length
    /// changes nothing.
    /// </summary>
    void SnapFocusOnIndex(int index)//0 is player, other indices point to npcs at (index - 1) index
    {
        //If this object has a target group
        if (myTargetGroup != null)
        {
            //Grab the index
            if (myTargetGroup.m_Targets.Length > index)
            {
                for (int i = 0; i < myTargetGroup.m_Targets.Length; i++)
                {
                    if (i == index)
                    {
                        myTargetGroup.m_Targets[i].weight = focusWeight;
                    }
                    else
                    {
                        myTargetGroup.m_Targets[i].weight = 1;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only the target group is deactivated; the two cameras keep whatever active state they had.
    /// </summary>
    public override void ExitDialog()
    {
        if (myTargetGroup != null)
        {
            myTargetGroup.gameObject.SetActive(false);
        }
    }
}

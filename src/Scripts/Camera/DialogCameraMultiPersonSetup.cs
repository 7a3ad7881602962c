/*
 * Drives one player-facing camera and a list of NPC-facing cameras. SetCameraFocusVariables writes
 * the player into target-group slot 0 and the NPCs into the following slots, adding members when
 * the group is too short. It builds constraint sources ordered player first, then each NPC, and
 * points NPC camera i from the player toward NPC i. Each camera records the transform it frames in
 * referenceTransform, which ChangeFocus matches against the speaker. SetFocusBools turns on one
 * camera at a time, with -1 meaning the player.
 */
using System.Collections.Generic;
using UnityEngine;
using Cinemachine;
using UnityEngine.Animations;

public class DialogCameraMultiPersonSetup : DialogCameraOperator
{
    public CinemachineTargetGroup myTargetGroup;

    [Header("Player Facing Camera Variables")]
    public DialogCameraData playerFacingCameraData;

    public List<DialogCameraData> npcFacingCamerasData;

    [Tooltip("When on, use the '7' key during runtime to cycle through the available cameras.")] public bool debugManualControl;

    int currentIndex;

    public void Update()
    {
        if (debugManualControl && Input.GetKeyDown(KeyCode.Alpha7))
        {
            // Cycles player, NPC 0, NPC 1 and so on, then back. With 2 NPC cameras, -1 becomes 0,
            // 0 becomes 1, and 1 becomes -1.
            SetFocusBools(((currentIndex+2) % (npcFacingCamerasData.Count+1))-1);
        }
    }

    public override void SetCameraFocusVariables(Transform player, List<Transform> npcs)
    {
        base.SetCameraFocusVariables(player, npcs);

        // The base call has already run, but no camera or target is touched for an empty
        // conversation.
        if(npcs == null || npcs.Count <= 0)
        {
            Debug.LogError("Attempted to have a conversation with nobody: Null or empty NPC list", this);
            return;
        }

        //If this object has a target group
        if (myTargetGroup != null)
        {
            myTargetGroup.gameObject.SetActive(true);
            //Grab the target
            myTargetGroup.m_Targets[0].target = player;
            for (int i = 0; i < npcs.Count; i++)
            {
                // Slot i+1 holds NPC i, so missing slots are added with weight 1 and radius 0.3.
                // With 2 slots and 3 NPCs, slot 1 is overwritten and two members are added.
                if(myTargetGroup.m_Targets.Length < i + 2)
                {
                    myTargetGroup.AddMember(npcs[i], 1, .3f);
                }
                else
                {
                    myTargetGroup.m_Targets[i+1].target = npcs[i];
                }
            }
        }

        //create the array of sources
        List<ConstraintSource> sources = new List<ConstraintSource>();

        //player
        ConstraintSource currentSource = new ConstraintSource
        {
            weight = 1,
            sourceTransform = player
        };
        // Index 0 is the player and index i+1 is NPC i; the camera wiring below relies on this
        // order.
        sources.Add(currentSource);

        //npcs
        for (int i = 0; i < npcs.Count; i++)
        {
            currentSource = new ConstraintSource()
            {
                weight = 1,
                sourceTransform = npcs[i].transform
            };
            sources.Add(currentSource);
        }

        if (playerFacingCameraData != null && playerFacingCameraData.isValid)
        {
            // At first the player camera is placed at the first NPC; SetFocusBools later moves
            // this source to whichever NPC was last focused.
            playerFacingCameraData.positionConstraint.SetSource(0, sources[1]);
            playerFacingCameraData.aimConstraint.SetSource(0, sources[0]);
            playerFacingCameraData.referenceTransform = player;
            // Each camera's own target group has slot 0 set to the player.
            if(playerFacingCameraData.myTargetGroup != null && playerFacingCameraData.myTargetGroup.m_Targets.Length > 0)
            {
                playerFacingCameraData.myTargetGroup.m_Targets[0].target = player;
            }
        }

        // Cameras beyond the NPC count keep their earlier sources and reference transforms, and
        // NPCs beyond the camera count get no camera.
        for (int i = 0; i < npcFacingCamerasData.Count && i < npcs.Count; i++)
        {
            var currentCameraData = npcFacingCamerasData[i];
            if (currentCameraData != null && currentCameraData.isValid)
            {
                currentCameraData.positionConstraint.SetSource(0, sources[0]);
                currentCameraData.aimConstraint.SetSource(0, sources[i + 1]);
                currentCameraData.referenceTransform = npcs[i].transform;
                if (currentCameraData.myTargetGroup != null && currentCameraData.myTargetGroup.m_Targets.Length > 0)
                {
                    currentCameraData.myTargetGroup.m_Targets[0].target = player;
                }
                
            }
            npcFacingCamerasData[i] = currentCameraData;
        }

        // A conversation always opens on the first NPC's camera.
        SetFocusBools(0);
    }

    public void FocusOnPlayer()
    {
        SetFocusBools(-1);
    }

    void SetFocusBools(int npcIndex)//-1 is player, 0 or higher points at the corresponding npc
    {
        Debug.Log("<color=pink>New index is: " + npcIndex.ToString() + "</color>", this);
        //if the focus is the player
        if (npcIndex == -1)
        {
            if (playerFacingCameraData != null && playerFacingCameraData.isValid)
            {
                playerFacingCameraData.Activate(true);
                for (int i = 0; i < npcFacingCamerasData.Count; i++)
                {
                    if (npcFacingCamerasData[i] != null && npcFacingCamerasData[i].isValid)
                    {
                        npcFacingCamerasData[i].Activate(false);
                    }
                }
            }
        }
        //if the index is lower than or equal to the highest possible index, and the index is positive
        else if (npcIndex < npcFacingCamerasData.Count && npcIndex >= 0)
        {
            //move the player-targeted camera towards the correct transform
            ConstraintSource currentSource = new ConstraintSource()
            {
                weight = 1,
                sourceTransform = npcFacingCamerasData[npcIndex].referenceTransform
            };
            // Moving the player camera's position source to the focused NPC means a later switch
            // to the player views them from that NPC's side.
            playerFacingCameraData.positionConstraint.SetSource(0, currentSource);

            //turn off the player camera
            if (playerFacingCameraData != null && playerFacingCameraData.isValid)
            {
                playerFacingCameraData.Activate(false);
            }

            //toggle the correct camera on and off
            for (int i = 0; i < npcFacingCamerasData.Count; i++)
            {
                if (npcFacingCamerasData[i] != null && npcFacingCamerasData[i].isValid)
                {
                    // Only the camera at npcIndex is left on; every other valid NPC camera is
                    // turned off.
                    npcFacingCamerasData[i].Activate(i == npcIndex);
                }
            }
        }
        //if it got here, the input index is higher than the max index or is negative
        else
        {
            Debug.LogError("Why did you give me the invalid index of " + npcIndex.ToString() + "?\n\n\n\n\n\n\n\n\nScrub.", this);
        }

        // Stored so the debug cycle in Update continues from the camera just chosen.
        currentIndex = npcIndex;
    }

    /// <summary>
    /// The player is checked first, then the first NPC camera whose reference transform matches; a
    /// speaker with no match leaves the cameras unchanged.
    /// </summary>
    public override void ChangeFocus(Transform newTransform)
    {
        base.ChangeFocus(newTransform);

        //if the speaker is the player, focus on them
        if(newTransform == playerFacingCameraData.referenceTransform)
        {
            FocusOnPlayer();
            return;
        }

        //otherwise begin the loop
        for (int i = 0; i < npcFacingCamerasData.Count; i++)
        {
            //if the loop encounters an NPC matching the new transform, focus on them and stop looping
            if (newTransform == npcFacingCamerasData[i].referenceTransform)
            {
                SetFocusBools(i);
                return;
            }
        }
    }
}

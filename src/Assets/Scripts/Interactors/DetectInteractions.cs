using UnityEngine;

public class DetectInteractions : MonoBehaviour
{
    public PlayerMovement_Base myPlayerMovement;

    /// <summary>
    /// Icons are driven by trigger overlap. The first enabled icon type whose tag matches handles
    /// the event.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        // Only the Player layer and Detector layer can handle this event.
        if (other.gameObject.layer == 2 || other.gameObject.layer == 22)
        {
            // Handle Various events based on tags.
            if (Singleton<WorldspaceIconManager>.instance.useWorldSpaceInteractIcons && other.tag == "Interactable")
            {
                // Looks only on the collider's own GameObject, not its parents.
                Interactable interact = other.GetComponent(typeof(Interactable)) as Interactable;
                if (interact != null)
                {
                    Singleton<WorldspaceIconManager>.instance.EnterInteractRange(interact);
                }
            }
            else if (Singleton<WorldspaceIconManager>.instance.useWorldSpaceMobilityIcons && other.tag == "MobilitySpot")
            {
                // Get the mobilitySpot from the trigger's object/parent
                MobilitySpot mobilitySpot = other.GetComponent(typeof(MobilitySpot)) as MobilitySpot;
                if (mobilitySpot != null && !mobilitySpot.disableIcon)
                {
                    // Without a movement component every mobility spot is treated as usable.
                    if(myPlayerMovement == null || myPlayerMovement.UsableMobilitySpot(mobilitySpot)) // Is this mobility spot usable with their movement class?
                        Singleton<WorldspaceIconManager>.instance.EnterMobilityActionRange(mobilitySpot);
                }
            }
            else if (Singleton<WorldspaceIconManager>.instance.useWorldSpaceGroupIcons && other.tag == "AIGroupObject")
            {
                // Get the refugee from member
                PlayerAIGroupMember member = other.GetComponent(typeof(PlayerAIGroupMember)) as PlayerAIGroupMember;
                if (member != null)
                {
                    // Get the refugee from the member.
                    if (member.myRefugee != null)
                    {
                        Singleton<WorldspaceIconManager>.instance.EnterGroupRange(member.myRefugee);
                    }
                }
            }
        }
    }

    /// <summary>
    /// These checks read the same flags at exit time. If a flag was switched off while in range,
    /// the matching Leave call is not made.
    /// </summary>
    private void OnTriggerExit(Collider other)
    {
        // Only the Player layer and Detector layer can handle this event.
        if (other.gameObject.layer == 2 || other.gameObject.layer == 22)
        {
            // Handle Various events based on tags.
            if (Singleton<WorldspaceIconManager>.instance.useWorldSpaceInteractIcons && other.tag == "Interactable")
            {
                Interactable interact = other.GetComponent(typeof(Interactable)) as Interactable;
                if (interact != null)
                {
                    Singleton<WorldspaceIconManager>.instance.LeaveInteractRange(interact);
                }
            }
            else if (Singleton<WorldspaceIconManager>.instance.useWorldSpaceMobilityIcons && other.tag == "MobilitySpot")
            {
                // Get the mobilitySpot from the trigger's object/parent
                MobilitySpot mobilitySpot = other.GetComponent(typeof(MobilitySpot)) as MobilitySpot;
                // Unlike the enter path, this skips the disableIcon and usability checks, so Leave
                // can run for spots that never entered range.
                if (mobilitySpot != null)
                {
                    Singleton<WorldspaceIconManager>.instance.LeaveMobilityActionRange(mobilitySpot);
                }
            }
            else if (Singleton<WorldspaceIconManager>.instance.useWorldSpaceGroupIcons && other.tag == "AIGroupObject")
            {
                // Get the refugee from member
                PlayerAIGroupMember member = other.GetComponent(typeof(PlayerAIGroupMember)) as PlayerAIGroupMember;
                if (member != null)
                {
                    // Get the refugee from the member.
                    if(member.myRefugee != null)
                    {
                        Singleton<WorldspaceIconManager>.instance.LeaveGroupRange(member.myRefugee);
                    }
                }
            }
        }
    }
}

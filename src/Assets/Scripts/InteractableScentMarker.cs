/*
 * An interactable usable only while the player is actively smelling and not scurrying; interacting
 * writes its display message to the journal. Smell range changes re-run that check and show or
 * hide the worldspace icon.
 */
using UnityEngine;

public class InteractableScentMarker : ActivateActivatable
{
    Smell playerSmell;

    /// <summary>
    /// Replaces the base enable and disable without calling them, so the smell range subscription
    /// is the only one made here.
    /// </summary>
    protected override void OnEnable()
    {
        Smell.setPlayerSmellRange += SetPlayerSmellRange;
    }

    protected override void OnDisable()
    {
        Smell.setPlayerSmellRange -= SetPlayerSmellRange;
    }

    void SetPlayerSmellRange(float newRange)
    {
        if(playerInteract != null)
        {
            if (CanBeInteractedWith())
            {
                Singleton<WorldspaceIconManager>.instance.EnterInteractRange(this);
            }
            else
            {
                Singleton<WorldspaceIconManager>.instance.LeaveInteractRange(this);
            }
        }
    }

    public override bool CanBeInteractedWith()
    {
        if (playerInteract != null)
        {
            playerSmell = playerInteract.GetComponent<Smell>();

            return playerSmell != null && base.CanBeInteractedWith() && playerSmell.activeSmelling && playerInteract.myPlayerMovement.currentMovementMode != PlayerMovement_Enum.MovementMode.Scurrying;
        }
        return false;
    }

    protected override void Interacted_Generic(GameObject callerObject, bool secondaryInteract)
    {
        if (debug) Debug.Log("Interactable.Interacted_Generic()", this);
        Singleton<JournalManager>.instance.NewEntry(myDisplayMessage, "", myDisplayMessage);
    }
}

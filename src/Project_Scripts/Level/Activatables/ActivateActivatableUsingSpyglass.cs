/*
 * Activatable reached through the player's Interact component. AddMe and RemoveMe register and
 * unregister this object there, and an interaction activates every non-null entry in
 * myActivatables.
 */
using UnityEngine;

public class ActivateActivatableUsingSpyglass : ActivateActivatable {

    public void AddMe()
    {
        // The Interact component is looked up from the player movement object only while
        // playerInteract is null, then cached for both methods.
        if (playerInteract == null)
        {
            playerInteract = PlayerManager.instance.playerMovement.GetComponent<Interact>();
        }

        if (playerInteract != null)
        {
            playerInteract.AddWayglassInteractable(this);
        }
    }

    public void RemoveMe()
    {
        if (playerInteract == null)
        {
            playerInteract = PlayerManager.instance.playerMovement.GetComponent<Interact>();
        }

        if (playerInteract != null)
        {
            playerInteract.RemoveWayglassInteractable();
        }
    }

    protected override void Interacted_Generic(GameObject callerObject, bool secondaryInteract)
    {
        foreach (Activatable a in myActivatables)
        {
            if (a != null)
            {
                a.Activate();
            }
        }
    }

}

/*
 * Interactable that, on any interaction, activates every non-null Activatable in myActivatables in
 * list order; the caller object and the secondary flag are only used in the debug log.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class ActivateActivatable : Interactable 
{
    [Header("Linked Activatables")]
    public List<Activatable> myActivatables;

    protected override void Interacted_Generic(GameObject callerObject, bool secondaryInteract)
    {
        if (debug)
        {
            Debug.Log("ActivateOnInteract.Interacted_Generic("+ ((callerObject != null)?callerObject.name:"NULL") + ")", this);
        }

        foreach (Activatable a in myActivatables)
        {
            if(a != null)
            {
                a.Activate();
            }
        }
    }
}

/*
 * Makes every collider in a list a trigger or a solid collider, or flips that setting, when
 * activated.
 */
using UnityEngine;
using System.Collections.Generic;

public class SetColliderTriggerStatus : Activatable
{
    /// <summary>
    /// Chooses which isTrigger change VirtualActivate applies.
    /// </summary>
    public enum Type
    {
        Toggle,
        SetTrigger,
        SetNotTrigger
    };

    public Type myType;

    public List<Collider> myColliders;

    protected override void VirtualActivate()
    {
        if (debug)
            Debug.Log("SetColliderTriggerStatus.VirtualActivate()", this);
            
        foreach (Collider c in myColliders)
        {
            if (c != null)
            {
                switch (myType)
                {
                    case Type.Toggle:
                        // Flips each collider from its own current state, so a list with mixed
                        // settings stays mixed.
                        c.isTrigger = !c.isTrigger;
                        break;
                    case Type.SetTrigger:
                        c.isTrigger = true;
                        break;
                    case Type.SetNotTrigger:
                        c.isTrigger = false;
                        break;
                }
            }
            else if (debug)
            {
                // Null entries are skipped and reported only when debug is on.
                Debug.LogWarning("SetColliderTriggerStatus encountered a null entry in it's collider list!", this);
            }
        }
    }
}

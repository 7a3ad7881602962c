/*
 * Enables, disables or toggles every collider in a list when activated, and skips null entries.
 */
using UnityEngine;
using System.Collections.Generic;

public class SetColliderEnabledStatus : Activatable
{
    /// <summary>
    /// Picks how VirtualActivate changes each collider's enabled flag.
    /// </summary>
    public enum Type
    {
        Toggle,
        SetEnabled,
        SetDisabled
    };

    public Type myType;

    public List<Collider> myColliders;

    protected override void VirtualActivate()
    {
        if (debug)
            Debug.Log("SetColliderActiveStatus.VirtualActivate()", this);
            
        foreach (Collider c in myColliders)
        {
            if (c != null)
            {
                switch (myType)
                {
                    case Type.Toggle:
                        // Each collider flips from its own state, so a mixed list stays mixed;
                        // e.g. on, off becomes off, on.
                        c.enabled = !c.enabled;
                        break;
                    case Type.SetEnabled:
                        c.enabled = true;
                        break;
                    case Type.SetDisabled:
                        c.enabled = false;
                        break;
                }
            }
            else if (debug)
            {
                // Null entries are reported only when debug is on; otherwise they are skipped
                // without a message.
                Debug.LogWarning("SetColliderActiveStatus encountered a null entry in it's collider list!", this);
            }
        }
    }
}

/*
 * Replaces the constraints on every listed Rigidbody when activated.
 */
using UnityEngine;
using System.Collections.Generic;

public class SetRigidbodyConstraints : Activatable
{
    public List<Rigidbody> myRigidbodies;
    public RigidbodyConstraints newConstraints;

    protected override void VirtualActivate()
    {
        // myRigidbodies must be assigned; null entries are skipped.
        foreach (Rigidbody rb in myRigidbodies)
        {
            if ( rb != null )
            {
                // Invalidate trasform accessor calculations.
                rb.constraints = RigidbodyConstraints.None;
                rb.constraints = newConstraints;
            }
            else
            {
                // Unlike the debug-gated warnings in similar scripts, this warning is logged for
                // every null entry.
                Debug.LogWarning("SetRigidbodyConstraints encountered a null entry in it's Rigidbody list!", this);
            }
        }
    }
}

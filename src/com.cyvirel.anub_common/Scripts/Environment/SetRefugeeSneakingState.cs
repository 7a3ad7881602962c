/*
 * Sets, clears or flips the sneaking flag on every listed refugee AI when activated.
 */
using UnityEngine;
using System.Collections.Generic;

public class SetRefugeeSneakingState : Activatable
{
    public enum Type
    {
        Toggle,
        SetSneaking,
        SetNotSneaking
    };

    public Type myType;

    public List<Refugee_AI> myRefugees;

    protected override void VirtualActivate()
    {
        if ( debug )
    	    Debug.Log ("SetRefugeeSneakingState.VirtualActivate()", this);

        // The mode is chosen once, then one loop applies it to all refugees; entries must not be
        // null.
        switch (myType)
        {
            case Type.Toggle:
                foreach (Refugee_AI r in myRefugees)
                {
                    // Each refugee flips from its own state, so a mixed group stays mixed.
                    r.sneaking = !r.sneaking;
                }
                break;
            case Type.SetSneaking:
                foreach (Refugee_AI r in myRefugees)
                {
                    r.sneaking = true;
                }
                break;
            case Type.SetNotSneaking:
                foreach (Refugee_AI r in myRefugees)
                {
                    r.sneaking = false;
                }
                break;
        }
    }
}

/*
 * Unlocks the assigned LockControls when activated, and does nothing if none is assigned.
 */
using UnityEngine;

public class UnlockControls : Activatable
{
    public LockControls lockControls;

    protected override void VirtualActivate()
    {
        if(null != lockControls)
        {
            lockControls.Unlock();
        }
    }
}

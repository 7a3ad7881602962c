/*
 * On activation, sets the assigned collider's enabled flag to setEnable, after the base activation
 * runs.
 */
using UnityEngine;

public class SetEnableCollider : Activatable
{
    public bool setEnable;
    public Collider setCollider;

    protected override void VirtualActivate()
    {
        base.VirtualActivate();
        
        if (setCollider != null)
        {
            setCollider.enabled = setEnable;
        }
    }
}

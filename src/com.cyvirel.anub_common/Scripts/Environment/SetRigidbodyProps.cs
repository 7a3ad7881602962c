/*
 * On activation, copies isKinematic and useGravity onto the assigned Rigidbody, and does nothing
 * when none is set.
 */
using UnityEngine;

public class SetRigidbodyProps : Activatable
{
    public Rigidbody myRB;
    public bool isKinematic;
    public bool useGravity;

    protected override void VirtualActivate()
    {
        base.VirtualActivate();
        
        if (myRB != null)
        {
            myRB.isKinematic = isKinematic;
            myRB.useGravity = useGravity;
        }
    }
}

/*
 * Applies one force to a rigidbody on activation, in its local space when localForce is set and in
 * world space otherwise, using the chosen ForceMode. Because it is applied once, Force and
 * Acceleration act for a single physics step.
 */
using UnityEngine;

public class RigidbodyForceActivatable : Activatable
{
    public Rigidbody myRigidbody;
    public Vector3 force;
    public bool localForce = false;
    public ForceMode forceMode;

    protected override void VirtualActivate()
    {
        if (debug)
        {
            Debug.Log("RigidbodyForceActivatable.Activate()", this);
        }

        if (myRigidbody != null)
        {

            if (localForce)
            {
                myRigidbody.AddRelativeForce(force, forceMode);
            }
            else
            {
                myRigidbody.AddForce(force, forceMode);
            }
        }
    }
}

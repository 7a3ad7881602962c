/*
 * Thrown object whose rigidbody starts obeying gravity once it first collides.
 */
using UnityEngine;

public class FiredObject : ThrownObject
{
    protected override void OnCollisionEnter(Collision collision)
    {
        base.OnCollisionEnter(collision);
        myRigidbody.useGravity = true;
    }
}

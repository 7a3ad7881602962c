/*
 * Stops a target in place: it turns gravity off, clears the velocity and disables the collider,
 * and skips any of these whose reference is unassigned.
 */
using UnityEngine;

public class OwlAttackTargetSupport : MonoBehaviour
{
    public Rigidbody myRigidbody;
    public Collider myCollider;
    public void SnowAttack()
    {
        if(myRigidbody != null)
        {
            myRigidbody.useGravity = false;
            myRigidbody.velocity = Vector3.zero;
        }

        if(myCollider != null)
        {
            myCollider.enabled = false;
        }
    }
}

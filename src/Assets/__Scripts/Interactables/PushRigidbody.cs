/*
 * A pushable object. Interaction computes an impulse pointing from the caller to this object and
 * applies it after pushDelay seconds through a coroutine, first unfreezing the body and turning
 * gravity on. Update refreezes the body once it has slept for timeToDisablePhysics seconds.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class PushRigidbody : Interactable
{
	[Header("Push Info")]
	public Rigidbody myRigidbody;
	public float pushForceMagnitude;
	public float pushDelay;

    public float timeToDisablePhysics;
    float physicsEndTimer = 0;

    protected virtual void Update()
    {
        if (myRigidbody != null && myRigidbody.useGravity && myRigidbody.IsSleeping())
        {
            if (physicsEndTimer < timeToDisablePhysics)
            {
                physicsEndTimer += Time.deltaTime;
            }
            else
            {
                physicsEndTimer = 0;
                myRigidbody.constraints = RigidbodyConstraints.FreezeAll;
                myRigidbody.useGravity = false;
            }
        }
    }

    protected override void Interacted_Generic(GameObject callerObject, bool secondaryInteract)
	{
        // For example, a caller at (0,0,0), this object at (3,0,4) and magnitude 10 give (6,0,8).
        // A caller at the same position gives a zero vector.
        Vector3 pushForce = (transform.position - callerObject.transform.position).normalized * pushForceMagnitude;

        StartCoroutine(ApplyForce(pushForce, pushDelay));
	}

	IEnumerator ApplyForce(Vector3 force, float delay)
	{
		yield return new WaitForSeconds(delay);
		if (myRigidbody != null)
		{
            myRigidbody.constraints = RigidbodyConstraints.None;
            myRigidbody.useGravity = true;
            physicsEndTimer = 0;
			myRigidbody.AddForceAtPosition(force,transform.position, ForceMode.Impulse);
		}
	}
}

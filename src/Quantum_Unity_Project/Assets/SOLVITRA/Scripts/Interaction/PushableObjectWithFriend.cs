/*
 * A pushable object worked by the player together with a refugee. When activation connects through
 * an ActivateActivatableWithFriend, that component's interactBuddy is pinned to this object with a
 * pushing animation and its NavMeshAgent turned off. Base movement runs only while that friend is
 * in position. Signed distance along forward is tracked, and once it passes limitDistance everyone
 * is released and the whole object is deactivated.
 */
using UnityEngine;

[RequireComponent(typeof(ActivateActivatableWithFriend))]
public class PushableObjectWithFriend : PushableObject
{
    public bool useLimitDistance;
    public float limitDistance;

    bool friendInPosition;
    float distanceMoved;
    Vector3 lastPosition;
    Refugee_AI attachedFriend;

    /// <summary>
    /// On a checkpoint reset the rigidbody is also forced kinematic, overriding the state that the
    /// base disconnect restored.
    /// </summary>
    protected override void SaveManager_checkPointResetStarted()
    {
        base.SaveManager_checkPointResetStarted();

        if (myRB != null)
        {
            myRB.isKinematic = true;
        }

        ReleaseRefugee();
    }

    protected override void VirtualActivate()
    {
        base.VirtualActivate();

        if (active)
        {
            if (activator != null)
            {
                if (activator is ActivateActivatableWithFriend)
                {
                    attachedFriend = ((ActivateActivatableWithFriend)activator).interactBuddy;
                    AlignRefugee();
                }
            }
        }
        else
        {
            ReleaseRefugee();
        }
    }

    public override void Update()
    {
        if (friendInPosition)
        {
            base.Update();
            if (!active)
            {
                ReleaseRefugee();
            }
            // Signed progress along forward: moving 0.1 units forward adds 0.1, and pulling back
            // the same amount subtracts it.
            distanceMoved += Vector3.Dot(transform.position - lastPosition, transform.forward);
            lastPosition = transform.position;

            if (attachedFriend != null)
            {
                attachedFriend.transform.position = transform.position;
                attachedFriend.transform.rotation = transform.rotation;
            }
        }

        if (useLimitDistance)
        {
            // The sign of limitDistance picks the direction: 3 triggers once pushed past 3 units,
            // -3 once pulled past 3 units, and 0 never triggers.
            if (limitDistance > 0.0f && distanceMoved > limitDistance || limitDistance < 0.0f && distanceMoved < limitDistance)
            {
                ReleaseRefugee();

                DisconnectPlayer();
                active = false;
                // Deactivating runs OnDisable, which unsubscribes from checkpoint resets; active
                // is already false, so it does not disconnect again.
                gameObject.SetActive(false);
            }
        }
    }

    void AlignRefugee()
    {
        if (attachedFriend != null)
        {
            attachedFriend.transform.position = transform.position;
            attachedFriend.transform.rotation = transform.rotation;
            attachedFriend.myAnimator.SetBool("Pushing", true);
            attachedFriend.myAnimator.applyRootMotion = false;
            attachedFriend.GetComponent<UnityEngine.AI.NavMeshAgent>().enabled = false;
        }

        lastPosition = transform.position;
        friendInPosition = true;
    }

    void ReleaseRefugee()
    {
        if (attachedFriend != null)
        {
            attachedFriend.myAnimator.SetBool("Pushing", false);
            attachedFriend.myAnimator.applyRootMotion = true;
            attachedFriend.GetComponent<UnityEngine.AI.NavMeshAgent>().enabled = true;
        }

        friendInPosition = false;
    }
}

/*
 * An interaction that needs a refugee inside its trigger volume as well as the player. With a
 * refugee present, it runs the base activation, resets the refugee and can disable itself. Without
 * one, it sends the first tagged refugee to a side waypoint unless a refugee's path already ends
 * there. The trigger handlers keep refugeeFound current.
 */
using UnityEngine;

public class BuddyInteraction : ActivateActivatable
{
    [Header("Buddy Interaction Info")]
    public Refugee refugeeFound;
    public RefugeeWaypoint leftPosition;
    public RefugeeWaypoint rightPosition;
    public bool disableAfterSuccess = true;

    protected override void Interacted_Generic(GameObject callerObject, bool secondaryInteract)
    {
        if (debug) Debug.Log("BuddyInteraction.Interacted_Generic(" + callerObject.name + ")", this);
        if (playerInteract != null)
        {
            if (refugeeFound != null)
            {
                base.Interacted_Generic(callerObject, secondaryInteract);
                refugeeFound.SetBlankState();
                if (disableAfterSuccess)
                {
                    // Zeroing the interaction count and disabling the component stops any further
                    // use after one success.
                    numInteractions = 0;
                    enabled = false;
                }
            }
            else 
            {
                CheckRefugeeStatus();
            }
        }
    }

    private void CheckRefugeeStatus()
    {
        GameObject[] refugees = GameObject.FindGameObjectsWithTag("Refugee");
        if (refugees != null && refugees.Length != 0) {
            float distanceFromPlayerToLeft = Vector3.Distance(leftPosition.transform.position, playerInteract.transform.position);
            float distanceFromPlayerToRight = Vector3.Distance(rightPosition.transform.position, playerInteract.transform.position);
            // Chooses the waypoint farther from the player: with left at 8 units and right at 3,
            // left is picked.
            RefugeeWaypoint alternatePath = distanceFromPlayerToLeft > distanceFromPlayerToRight ? leftPosition : rightPosition;

            bool alreadyHeadingThere = false;
            foreach (GameObject refugee in refugees) {
                // Uses exact position equality, so only a path ending precisely on the waypoint
                // counts as heading there.
                if (refugee.GetComponent<Refugee>().myNavMeshAgent.pathEndPosition == alternatePath.transform.position)
                {
                    alreadyHeadingThere = true;
                }
            }

            if (!alreadyHeadingThere) {
                // Only the first refugee returned by the tag search is redirected.
                refugees[0].GetComponent<Refugee>().ForceWaypoint(alternatePath);
            }
        }
    }
	
    protected override void OnTriggerEnter(Collider other)
    {
        base.OnTriggerEnter(other);

        if(other.tag == "Refugee")
        {
            refugeeFound = other.gameObject.GetComponent<Refugee>();
        }
    }

    protected override void OnTriggerExit(Collider other)
    {
        base.OnTriggerExit(other);
        if(other.tag == "Refugee")
        {
            refugeeFound = null;
        }
    }

    public override bool CanBeInteractedWith()
    {
        return refugeeFound != null && base.CanBeInteractedWith();
    }
}

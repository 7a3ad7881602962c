/*
 * Climbing spot that, on activation, flips the readiness of linked spots, switches objects on or
 * off, and then either mounts the player on a ladder or locks itself. The trigger handles locking
 * and unlocking. A locked spot that is not a mounting point does nothing when the player enters
 * it. When the player leaves it, a coroutine clears the lock after unlockDelay. If player is not
 * assigned, it is fetched from PlayerManager when first needed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

public class MobilitySpot_Climb : MobilitySpot
{
    public PlayerMovement_Base player;
    public bool disableTurn;
    public bool ladderMountingPoint;
    public bool bottomOfLadder;
    public bool locked;
    public List<MobilitySpot>toggleReadyForUseSpots;
    public List<GameObject> turnOnObjects;
    public List<GameObject> turnOffObjects;
    public Ladder myLadder;
    [Tooltip("Helps prevent dismounting the ladder from where you get on immediately.")]
    public float unlockDelay = 1.0f;
    [Tooltip("Gives time for animations to finish.")]
    public float dismountDelay = 0.5f;
    [Tooltip("When you interact with this spot, lock this trigger until you exit it.")]
    public MobilitySpot_Climb lockUntilExit;

    /// <summary>
    /// Handle of the running UnlockAfterDelay. It is non-null while an unlock is pending, which
    /// stops OnTriggerExit from starting a second one.
    /// </summary>
    Coroutine unlockCoroutine;

    public override void OnTriggerEnter(Collider other)
    {
        base.OnTriggerEnter(other);
        // Only spots that are neither mounting points nor locked start this wait.
        if(other.tag == "Player" && !ladderMountingPoint && !locked)
        {
            StartCoroutine("ActivateWhenReady");
        }

    }

    /// <summary>
    /// Waits dismountDelay seconds by adding up frame deltas, then only logs and fills in player if
    /// it is empty. It does not activate the spot itself.
    /// </summary>
    IEnumerator ActivateWhenReady()
    {
        for (float time = 0; time < dismountDelay; time += Time.deltaTime)
        {
            yield return null;
        }
        Debug.Log("Exiting ladder");
        if (player == null)
        {
            player = PlayerManager.instance.playerMovement;
        }
    }

    /// <summary>
    /// After unlockDelay seconds, unlocks the spot and marks it ready again, then clears the handle
    /// so a later exit can schedule another unlock.
    /// </summary>
    IEnumerator UnlockAfterDelay()
    {
        for (float time = 0; time < unlockDelay; time += Time.deltaTime)
        {
            yield return null;
        }
        locked = false;
        readyForUse = true;
        unlockCoroutine = null;
    }


    public override void OnTriggerExit(Collider other)
    {
        base.OnTriggerExit(other);
        if (other.tag == "Player" && !ladderMountingPoint && locked && unlockCoroutine == null)
        {
            unlockCoroutine = StartCoroutine("UnlockAfterDelay");
        }        
    }

    public override void Activate()
    {
        Debug.Log("Activating " + this.name);
        if (player == null)
        {
            player = PlayerManager.instance.playerMovement;
        }

        if (player != null && !locked)
        {

            base.Activate();

            foreach (MobilitySpot item in toggleReadyForUseSpots)
            {
                // This toggles rather than sets, so a listed spot flips state each time this spot
                // activates. Any climb spot in the list is also unlocked, whatever its readiness
                // becomes.
                item.readyForUse = !item.readyForUse;
                MobilitySpot_Climb spot = item as MobilitySpot_Climb;
                if (spot != null)
                {
                    spot.locked = false;
                }
            }

            foreach (GameObject obj in turnOnObjects)
            {
                obj.SetActive(true);
            }

            foreach (GameObject obj in turnOffObjects)
            {
                obj.SetActive(false);
            }


            // Locks the linked spot until the player leaves that spot's trigger and its own unlock
            // delay runs out.
            if (lockUntilExit != null)
            {
                lockUntilExit.locked = true;
            }

            if (ladderMountingPoint)
            {
                player.MountLadder(myLadder, bottomOfLadder);               
            }

            // A spot that is not a mounting point locks itself on use. The delayed unlock started
            // from OnTriggerExit lifts this lock.
            if(!ladderMountingPoint)
            {
                locked = true;
            }

        }

    }
}

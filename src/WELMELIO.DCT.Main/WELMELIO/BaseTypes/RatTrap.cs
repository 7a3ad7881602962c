/*
 * Keeps a trigger-volume trap that tracks the Rat_AI objects inside it, plus at most one
 * Scumsnout_AI_LilygroveTownSquare. It fires through Trigger, or on entry when triggerOnRatEnter
 * is set, but only while readied and with triggers left. Firing calls the virtual VirtualTrigger,
 * which subclasses replace to act on the tracked occupants. ReadyTrap and UnreadyTrap mirror the
 * readied flag into the animator's Ready bool, and alwaysReady readies the trap at Start and
 * blocks unreadying.
 */
using UnityEngine;
using System.Collections.Generic;

public class RatTrap : MonoBehaviour
{
    public bool debug = false;
    public Animator myAnimator;
    /// <summary>
    /// Any negative value means unlimited, since Trigger fires while the count is non-zero and
    /// decrements only when positive; 2 allows two firings, then it stays at 0.
    /// </summary>
    public int numTriggers = -1; // -1 indicates infinite triggers
    public bool alwaysReady;
    public bool triggerOnRatEnter;

    [SerializeField]
    protected bool readied;
    protected List<Rat_AI> currentRats;
    protected Scumsnout_AI_LilygroveTownSquare scumsnout;

	// Use this for initialization
	protected void Start ()
    {
        currentRats = new List<Rat_AI>();
        if (alwaysReady)
            ReadyTrap();
	}

    public void Trigger()
    {
        // Firing does not unready the trap; readiness changes only through ReadyTrap and
        // UnreadyTrap.
        if (readied && numTriggers != 0)
        {
            VirtualTrigger();
            if (numTriggers > 0)
                --numTriggers;
        }
    }

    protected virtual void VirtualTrigger()
    {
        if (debug)
            Debug.Log("RatTrap.VirtualTrigger()");
        if (myAnimator != null)
        {
            myAnimator.SetTrigger("Trigger");
        }
    }

    public virtual void ReadyTrap()
    {
        readied = true;
        if (myAnimator != null)
        {
            myAnimator.SetBool("Ready", true);
        }
    }

    public virtual void UnreadyTrap()
    {
        if (!alwaysReady)
        {
            if (myAnimator != null)
            {
                myAnimator.SetBool("Ready", false);
            }
            readied = false;
        }
    }

    public bool IsTrapReadied()
    {
        return readied;
    }

    void OnTriggerEnter(Collider other)
    {
        if (debug)
            Debug.Log("RatTrap.OnTriggerEnter(" + other.name + ")", this);
        Rat_AI rat = other.GetComponent(typeof(Rat_AI)) as Rat_AI;
        if (rat != null)
        {
            // A rat already listed, such as one with a second collider, is not added again and
            // does not fire the trap again.
            if (!currentRats.Contains(rat))
            {
                if (debug)
                    Debug.Log("RatTrap adding new rat: " + other.name, other);
                currentRats.Add(rat);
                if (triggerOnRatEnter)
                    Trigger();
            }
        }
        else
        {
            // Reached only for objects without a Rat_AI; the single scumsnout slot is overwritten
            // on every entry, and with no duplicate check each entry can fire the trap.
            Scumsnout_AI_LilygroveTownSquare s = other.GetComponent(typeof(Scumsnout_AI_LilygroveTownSquare)) as Scumsnout_AI_LilygroveTownSquare;
            if (s != null)
            {
                if (debug)
                    Debug.Log("RatTrap adding scumsnout: " + other.name, other);
                scumsnout = s;
                if (triggerOnRatEnter)
                    Trigger();
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (debug)
            Debug.Log("RatTrap.OnTriggerExit(" + other.name + ")", this);
        Rat_AI rat = other.GetComponent(typeof(Rat_AI)) as Rat_AI;
        if (rat != null)
        {
            if (currentRats.Contains(rat))
            {
                if (debug)
                    Debug.Log("RatTrap removing a rat: " + other.name, other);
                currentRats.Remove(rat);
            }
        }
        else if ((other.GetComponent(typeof(Scumsnout_AI_LilygroveTownSquare)) as Scumsnout_AI_LilygroveTownSquare) != null)
        {
            if (debug)
                Debug.Log("RatTrap removing scumsnout: " + other.name, other);
            // Clears the slot whichever scumsnout leaves.
            scumsnout = null;
        }
    }

    public int CurrentRatCount()
    {
        // The scumsnout counts as one extra occupant: three rats plus it gives 4.
        int count = currentRats.Count;
        if (scumsnout != null)
            ++count;
        return count;
    }

    public bool HasRats()
    {
        return (scumsnout != null || currentRats.Count > 0);
    }
}

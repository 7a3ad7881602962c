/*
 * Runs the linked activatables once every AI in aisNeeded is inside this trigger. aisPresent is a
 * parallel list with one bool per needed AI, and ValidateAILists keeps it the same length; trigger
 * enter and exit set the flag at the matching index. With requireInteract false, the last arrival
 * calls ActivateActivatables directly, limited by numTriggers. With requireInteract true, trigger
 * events are also passed to Interactable, and an interaction goes through only when all the AIs
 * are present, without using numTriggers.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActivateActivatableOnAIPresence : ActivateActivatable {

    // Use this for initialization
    protected override void Start ()
    {
        base.Start();
        ValidateAILists();
    }

    protected override void Interacted_Generic(GameObject callerObject, bool secondaryInteract)
    {
        if (CanActivate())
        {
            base.Interacted_Generic(callerObject, secondaryInteract);
        }
    }

    void ActivateActivatables()
    {
        if (debug)
        {
            Debug.Log("ActivateActivatableOnTrigger.ActivateActivatables()", this);
        }

        // The default -1, or any negative value, fires every time. A positive value is a remaining
        // count: 2 fires twice and then drops to 0, which blocks every later call.
        if(numTriggers != 0)
        {
            foreach (Activatable a in myActivatables)
            {
                if (a != null)
                {
                    a.Activate();
                }
            }
        }
        
        if(numTriggers > 0)
        {
            numTriggers--;
        }
    }

    protected override void OnTriggerEnter(Collider other)
    {
        if (requireInteract)
        {
            base.OnTriggerEnter(other);
        }

        ValidateAILists();

        if (debug)
        {
            Debug.Log("OnTriggerEnter: " + other.name, other);
        }

        // Every index whose AI is this collider is marked, so an AI listed twice sets both flags.
        // Activation is checked after each mark, so it fires when the last missing flag turns
        // true.
        for (int i = aisNeeded.Count - 1; i >= 0 ; i--)
        {
            if (aisNeeded[i].gameObject == other.gameObject)
            {
                aisPresent[i] = true;

                if (debug)
                {
                    Debug.Log("AI present", this);
                }

                if (!requireInteract && CanActivate())
                {
                    ActivateActivatables();
                }
            }
            
        }

    }

    protected override void OnTriggerExit(Collider other)
    {
        if (requireInteract)
        {
            base.OnTriggerExit(other);
        }

        ValidateAILists();

        for (int i = aisNeeded.Count - 1; i >= 0; i--)
        {
            if (aisNeeded[i].gameObject == other.gameObject)
            {
                aisPresent[i] = false;
            }
        }
    }

    bool CanActivate()
    {
        ValidateAILists();

        // An empty aisNeeded gives an empty aisPresent, so nothing can activate; otherwise every
        // flag must be true.
        if (aisPresent.Count > 0 && !aisPresent.Contains(false))
        {
            return true;
        } else
        {
            return false;
        }
    }

    void ValidateAILists()
    {
        if (aisNeeded == null)
        {
            aisNeeded = new List<Base_AI>();
        }

        if (aisPresent == null)
        {
            aisPresent = new List<bool>(aisNeeded.Count);
            for (int i = 0; i < aisNeeded.Count; i++)
            {
                aisPresent.Add(false);
            }
        }

        // New entries are padded as absent, or extra entries are trimmed from the end, so
        // aisPresent[i] keeps pairing with aisNeeded[i] after aisNeeded changes size.
        if(aisPresent.Count < aisNeeded.Count)
        {
            for (int i = aisPresent.Count; i < aisNeeded.Count; i++)
            {
                aisPresent.Add(false);
            }
        } else if (aisPresent.Count > aisNeeded.Count)
        {
            for (int i = aisPresent.Count; i > aisNeeded.Count; i--)
            {
                aisPresent.RemoveAt(i - 1);
            }
        }
    }

    public int numTriggers = -1;
    public List<Base_AI> aisNeeded;
    public List<bool> aisPresent;
    [Tooltip("If this is false, activatables will run as soon as the condition is met. If true, you will also need to interact with it when AI is present.")]
    public bool requireInteract = false;
}

/*
 * Interactable that runs its activatables with the help of an NPC "buddy". It tracks refugees of
 * the matching race inside its trigger, and whether the player is inside. On interaction it picks
 * a buddy already in the trigger, which must be in the player's group unless allowOutOfGroup is
 * set. Failing that, it can summon a group member by handing it a nav mesh AI target, and the
 * activation then happens when that buddy enters the trigger. The failure list runs when no buddy
 * can be found. interactBuddy and the move target fields are shared between the trigger handlers,
 * the interaction path and Activate, and a checkpoint reset clears them.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActivateActivatableWithFriend : Interactable {

    [Header("Activate With Friend")]

    [Tooltip("Debug only activate with friend fields")]
    public bool debugUnit;

    [Tooltip("AI Race needed to use interact. Set to 'none' for any race.")]
    public AIEnum.AIRace aiType;

    [Tooltip("Does the NPC need to be in your group to interact?")]
    public bool allowOutOfGroup;

    [Tooltip("If an NPC isn't within the collider, try to bring one over from your group")]
    public bool callOverNPC;

    [Tooltip("If true, bring NPC to player's position. If false, bring to collider's position")]
    public bool usePlayerPosition;

    [Tooltip("Size of area that AI Target could be placed when bringing NPC to you")]
    public float aiTargetRadius = 1.0f;

    [Tooltip("If set to true, the player must also be in the collider for the interact to work")]
    public bool requirePlayer;

    [Tooltip("If set to true, controls will lock while waiting for the NPC to arrive")]
    public bool lockPlayerControls;

    [Tooltip("Activatables used when interacting with a buddy.")]
    public List<Activatable> myActivatables;
    [Tooltip("Optional activatables that happen if you're unable to interact with the spot for whatever reason.")]
    public List<Activatable> failureActivatables;

    /// <summary>
    /// Holds refugees currently inside the trigger whose race matches aiType, or any race when
    /// aiType is none; each refugee is stored once.
    /// </summary>
    private List<Refugee_AI> refugeesInCollider;

    /// <summary>
    /// With usePreassignedNPC true, this buddy is kept through trigger exits, checkpoint resets and
    /// activations; otherwise each of those clears it.
    /// </summary>
    public Refugee_AI interactBuddy;
    public bool usePreassignedNPC;

    private bool playerPresent;

    /// <summary>
    /// moveTarget is the nav mesh target handed to targetHolder. oldTarget is what that NPC
    /// followed before, so it can be given back when the target is released.
    /// </summary>
    private AITarget moveTarget;
    private AITarget oldTarget;
    private Refugee_AI targetHolder;

    protected override void OnEnable()
    {

        base.OnEnable();

        refugeesInCollider = new List<Refugee_AI>();

        if(myActivatables == null)
        {
            myActivatables = new List<Activatable>();
        }

        if (failureActivatables == null)
        {
            failureActivatables = new List<Activatable>();
        }

        SaveManager.checkPointResetStarted += SaveManager_checkPointResetStarted;
    }

    protected override void OnDisable()
    {

        base.OnDisable();
       
        SaveManager.checkPointResetStarted -= SaveManager_checkPointResetStarted;
    }

    /// <summary>
    /// Forgets everyone inside the trigger and the player's presence, and destroys any pending move
    /// target.
    /// </summary>
    void SaveManager_checkPointResetStarted()
    {
        refugeesInCollider = new List<Refugee_AI>();
        if (!usePreassignedNPC)
        {
            interactBuddy = null;
        }
        playerPresent = false;
        
        Destroy(moveTarget);
    }

    protected override void OnTriggerEnter(Collider other)
    {
        base.OnTriggerEnter(other);

        if(other.tag == "Refugee")
        {
            Refugee_AI refugeeAI = other.GetComponent<Refugee_AI>();
            if(refugeeAI != null)
            {
                if (!refugeesInCollider.Contains(refugeeAI))
                {
                    if(aiType == AIEnum.AIRace.none || refugeeAI.aIRace == aiType)
                    {
                        refugeesInCollider.Add(refugeeAI);
                    }
                }

                //if they are the assigned interact buddy, activate on trigger
                if (refugeeAI == interactBuddy)
                {
                    // A summoned NPC completes the interaction here: its arrival in the trigger
                    // runs myActivatables. This check is independent of the race filter above.
                    Activate(myActivatables);
                }
            }
        } else if(other.tag == "Player")
        {
            playerPresent = true;
        }
    }

    protected override void OnTriggerExit(Collider other)
    {
        base.OnTriggerExit(other);

        if (other.tag == "Refugee")
        {
            Refugee_AI refugeeAI = other.GetComponent<Refugee_AI>();
            if (refugeeAI != null && refugeesInCollider.Contains(refugeeAI))
            {
                refugeesInCollider.Remove(refugeeAI);
            }
            // Leaving clears a chosen buddy so the next interaction searches again; a preassigned
            // buddy is kept.
            if (refugeeAI == interactBuddy && !usePreassignedNPC)
            {
                interactBuddy = null;
            }
        }
        else if (other.tag == "Player")
        {
            playerPresent = false;
        }
    }

    protected override void Interacted_Generic(GameObject callerObject, bool secondaryInteract)
    {
        // A non-negative numInteractions is raised here. Activate lowers it by one when an
        // activation spends an interaction, and unregisters this interactable from playerInteract
        // once the count reaches zero.
        if(numInteractions >= 0) 
        {
            numInteractions++;
        }

        if (interactBuddy == null)
        {
            HandleGettingFriend();
        } else
        {
            // A buddy already inside runs the list at once. A buddy outside is summoned only when
            // callOverNPC is set; otherwise the interaction does nothing.
            if ( refugeesInCollider.Contains(interactBuddy))
            {
                Activate(myActivatables);
            }
            else if (callOverNPC)
            {
                GiveTargetToInteractBuddy();
            }
        }
    }

    void HandleGettingFriend()
    {
        new MoveAIToLocation();
        interactBuddy = null;
        bool willCall = false;
        //try to find refugee in the collider
        if (refugeesInCollider.Count > 0)
        {
            // Picks the first refugee in the trigger that is in the player's group, or simply the
            // first one when allowOutOfGroup is true. Without a PlayerAIGroupManager instance, no
            // one is picked.
            for (int i = 0; i < refugeesInCollider.Count; i++)
            {
                if (Singleton<PlayerAIGroupManager>.instance != null && (allowOutOfGroup || Singleton<PlayerAIGroupManager>.instance.playerGroup.Contains(refugeesInCollider[i])))
                {
                    interactBuddy = refugeesInCollider[i];
                    willCall = true;
                    break;
                }
                    
            }
        }

        if (willCall)
        {
            if(debug || debugUnit)
            {
                Debug.Log("We have an NPC friend! " + interactBuddy);
            }
            
            Activate(myActivatables);
        } else
        {
            if (callOverNPC)
            {
                // Summoning picks the first group member of the right race; activation then waits
                // for it to enter the trigger.
                interactBuddy = GetRefugeeFromGroup();
                if (interactBuddy != null)
                {
                    if (debug || debugUnit)
                    {
                        Debug.Log("We have an NPC friend! " + interactBuddy);
                    }
                    GiveTargetToInteractBuddy();
                }
                else
                {
                    if (debug || debugUnit)
                    {
                        Debug.Log("Tried to call over friend, but we couldn't :(");
                    }
                    // Failure lists pass false, so an unsuccessful attempt does not spend an
                    // interaction.
                    Activate(failureActivatables, false);
                }
            } else
            {
                if (debug || debugUnit)
                {
                    Debug.Log("We couldn't find a friend :(");
                }
                Activate(failureActivatables, false);
            }
                
        }
    }

    bool GiveTargetToInteractBuddy()
    {
        if (interactBuddy != null)
        {
            //get a good position near us
            Vector3 position = GetPosition();

            if (debug || debugUnit)
            {
                Debug.Log("We have a position! " + position);
            }

            //create our actual target
            if (moveTarget != null)
            {
                // Releasing first gives the previous holder back its old target before a new
                // target replaces it.
                ReleaseMoveTarget();
            }
            moveTarget = Singleton<AITargetManager>.instance.CreateNavMeshTarget(position, aiTargetRadius, AITargetManager.AITargetType.TravelTo);

            if (moveTarget != null)
            {
                if(interactBuddy.currentTarget != moveTarget)
                {

                    //INTERACT SPECIFIC:
                    moveTarget.preciseLocation = true;

                    //Give it to our ai
                    if (debug || debugUnit)
                    {
                        Debug.Log("Giving our NPC friend a target! " + interactBuddy);
                    }
                    // Remembering the buddy's current target lets ReleaseMoveTarget restore it
                    // after the activation.
                    oldTarget = interactBuddy.currentTarget;
                    interactBuddy.ReceiveTarget(moveTarget);
                    targetHolder = interactBuddy;

                    if (lockPlayerControls)
                    {
                        // Controls stay locked until Activate runs, which re-enables them for this
                        // same owner.
                        Singleton<ControlManager>.instance.DisablePlayerControls(this, new ControlManager.ControlType[1]);
                    }
                }

                return true;
            }
            else
            {
                Debug.LogError(string.Format("Failed to create target for {0} with interact {1}", interactBuddy, name));
            }
        }

        return false;
    }

    private void ReleaseMoveTarget()
    {
        // A target that was never handed out has no holder, so only the destroy and clearing steps
        // apply.
        if (targetHolder != null)
        {
            targetHolder.RemoveTarget(moveTarget);
            targetHolder.ReceiveTarget(oldTarget);
        }
        Destroy(moveTarget);
        moveTarget = null;
        targetHolder = null;
    }

    Vector3 GetPosition()
    {
        // Falls back to this object's position when the player position is not requested or no
        // player exists.
        if(usePlayerPosition && PlayerManager.instance != null && PlayerManager.instance.player != null)
        {
            return PlayerManager.instance.player.transform.position;
        } else
        {
            return transform.position;
        }
        
    }

    Refugee_AI GetRefugeeFromGroup() {
        for (int i = 0; i < PlayerAIGroupManager.instance.playerGroup.Count; i++)
        {
            if (aiType == AIEnum.AIRace.none || PlayerAIGroupManager.instance.playerGroup[i].aIRace == aiType)
            {
                // Returns the first group member of the matching race, cast to Refugee_AI. An
                // empty group, or no matching race, returns null.
                return (Refugee_AI)PlayerAIGroupManager.instance.playerGroup[i];
            }
        }

        return null;
    }

    void Activate(List<Activatable> activatables)
    {
        Activate(activatables, true);
    }

    void Activate(List<Activatable> activatables, bool expendInteraction)
    {
        // Controls are re-enabled before the player check, so a lock from
        // GiveTargetToInteractBuddy is lifted even when requirePlayer blocks the activation.
        Singleton<ControlManager>.instance.EnablePlayerControls(this, new ControlManager.ControlType[1]);

        // With requirePlayer set and the player outside the trigger, nothing fires, and the buddy
        // and any move target stay assigned.
        if (!requirePlayer || playerPresent )
        {
            foreach (Activatable a in activatables)
            {
                if (a != null)
                {
                    a.Activate();
                }
            }

            if (moveTarget != null)
            {
                ReleaseMoveTarget();
            }

            if (expendInteraction)
            {
                if (numInteractions > 0)
                {
                    numInteractions--;
                }
                if (numInteractions == 0 && playerInteract != null)
                {
                    playerInteract.RemoveInteractable(this);
                }
            }

            if (!usePreassignedNPC)
            {
                interactBuddy = null;
            }
        }
    }
}

/*
 * Drives a refugee NPC on top of Base_Smell_AI. It picks a state from the type of its current
 * target, or from fear and stun timers, expands that state into an ordered list of behaviours, and
 * runs the head of that list each think until the behaviour removes itself. Every frame, Update
 * also decays warmth, which scales movement speed; shows or hides the dialog collider; and
 * releases hiding spots once hiding ends. When the NavMesh agent stands on an off-mesh link,
 * Update starts one traversal coroutine chosen by the link's area index. That coroutine's handle,
 * held in currentMovementCoroutine, blocks any further traversal until the coroutine or an
 * external callback clears it. Hiding, gathering, looting and timeline control each share the
 * agent, rigidbody and collider state that these coroutines switch off and restore.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using Cinemachine;
using DarkTonic.MasterAudio;

[SelectionBase]
public class Refugee_AI : Base_Smell_AI
{
    /// <summary>
    /// Signature of the refugeeInDumbwaiter event, which is raised with this refugee once
    /// ClimbIntoDumbwaiter has finished turning it to face out of the dumbwaiter.
    /// </summary>
    public delegate void RefugeeInDumbwaiter(Refugee_AI theRefugee);

    [Header("Refugee External References")]
    public Collider myCollider;
    /// <summary>
    /// Update shows or hides this collider's GameObject, while RemoveTalkingAbility and
    /// RestoreTalkingAbility toggle the collider's enabled flag. Those two methods read it without
    /// a null check, so a refugee that can enter the interactWithObject state needs it assigned.
    /// </summary>
    public Collider myDialogCollider;
    public Rigidbody myRigidbody;
    public AITarget myTarget;
    /// <summary>
    /// Filled in OnEnable by an explicit cast of myAnimationScript, so the assigned animation
    /// script has to be an NPCAnimation or that cast throws.
    /// </summary>
    protected NPCAnimation myNPCAnimation;
    /// <summary>
    /// Seconds that scaredHideTimer is set to when a rat noise is heard or a rat is seen. The timer
    /// only counts down inside the hide behaviour.
    /// </summary>
    public float scaredHideTime = 1.0f;

    [Header("Hiding")]
    public AIHidingSpotDetection myHidingSpotDetection;
    public bool sneakWhileHiding = true;
    /// <summary>
    /// Distance limit used twice: it is passed to the hiding spot detector, and it is compared with
    /// the NavMesh path length to each hiding spot pool in ChooseClosestInRangeHidePool.
    /// </summary>
    public float maxHideMoveDistance;
    /// <summary>
    /// Set only by ChooseClosestInRangeHidePool. Update clears it on any frame the state is not
    /// hide, so a pool never carries over into a later state.
    /// </summary>
    protected AIHidingSpotPool currentHidingSpotPool;
    /// <summary>
    /// The spot this refugee is heading to or sitting in. StartHiding marks it occupied, and Update
    /// frees it and nulls it once the state is neither hide nor timedWait, so other refugees can
    /// claim it.
    /// </summary>
    private AITarget currentHidingSpot;

    /// <summary>
    /// Single slot for the running link traversal. Update starts a new traversal only while this is
    /// null. Each traversal coroutine clears it when done, or it is cleared by
    /// ExternalEndTimelineNavMeshLink, ExternalFinishDollyTrackNavLink, ExternalForceOffNavMeshLink
    /// or ResetCurrentMovementCoroutine. While it stays set, no further links are traversed.
    /// </summary>
    private Coroutine currentMovementCoroutine;
    /// <summary>
    /// Non-null while CollectIngredients runs. GatherIngredient checks it so a second collection
    /// coroutine is never started for the same target.
    /// </summary>
    private Coroutine gatheringIngredientCoroutine;
    /// <summary>
    /// Set by SqueezeHole before it waits and cleared by SqueezeholeTeleport. The coroutine does
    /// not teleport to the far end until this flag goes false.
    /// </summary>
    private bool waitingToWarp = false;
    /// <summary>
    /// While above zero, UpdateAIState forces the hide state and ReceiveTarget drops every incoming
    /// target. Noise and rat sightings refill it to scaredHideTime.
    /// </summary>
    private float scaredHideTimer = 0;
    /// <summary>
    /// Seconds left in a timed wait. SetDelayTime fills it from the min and max range, and
    /// DelayForAmountOfTime counts it down by frame time.
    /// </summary>
    public float timeDelay;

    public event RefugeeInDumbwaiter refugeeInDumbwaiter;

    [Header("Warmth")]
    public float fullWarmth = 100;
    /// <summary>
    /// Decreases at warmthReductionRate per second and is raised by gathered Resource_Down items.
    /// Nothing caps it at fullWarmth, but the speed lerp in Update clamps the ratio, so extra
    /// warmth gives no extra speed.
    /// </summary>
    public float warmth = 100;
    [Tooltip("Reduction of warmth per second")]
    public float warmthReductionRate = 0.1f;
    /// <summary>
    /// Seconds spent on each item in CollectIngredients, polled in 0.1 second steps. For example, 3
    /// seconds means 30 polls per item.
    /// </summary>
    public float ingredientCollectionTime = 3;
    /// <summary>
    /// Minimum seconds between two items taken while looting, measured from Time.time when the
    /// container opens and after each grab.
    /// </summary>
    protected float timeBetweenLoots = 3;
    protected float timeBetweenStashes = 3;

    /// <summary>
    /// Extra seconds of immunity after a stun. With stunTime 1.5 and this set to 2, new hits are
    /// ignored for 3.5 seconds from the first hit.
    /// </summary>
    public float stunImmunityDuration = 2;

    /// <summary>
    /// Together with maxTimeDelay, the range that SetDelayTime samples with the float overload of
    /// Random.Range for non-patrol waits.
    /// </summary>
    public float minTimeDelay = 5;
    public float maxTimeDelay = 15;
    [Header("Movement Modes")]
    public bool refugeeRuns = false;
    [SerializeField][ShowOnly]
    private bool m_sneaking = false;
    /// <summary>
    /// The setter forwards the new value to the animation script, when there is one, before storing
    /// it, so the animator and the flag never disagree.
    /// </summary>
    public bool sneaking
    {
        get
        {
            return m_sneaking;
        }
        set
        {
            if (myNPCAnimation != null)
            {
                myNPCAnimation.SetSneaking(value);
            }
            m_sneaking = value;
        }
    }

    /// <summary>
    /// Colliders tagged Log or Balance that the refugee currently overlaps. The list is created in
    /// Start and cleared on disable, and duplicates are kept out by a Contains check.
    /// </summary>
    public List<Collider> currentBalanceTriggers;
    /// <summary>
    /// True while at least one balance trigger is overlapped. It slows travel and drives the
    /// balancing animation flag each frame.
    /// </summary>
    public bool inBalanceArea
    {
        get
        {
            return (currentBalanceTriggers.Count > 0);
        }
    }

    [Header("Looting")]
    public Container lootBag;
    public int maxHeldItems;
    private Container currentContainer;
    /// <summary>
    /// Container opened by OpenLootStash. DropOffLoot moves lootBag items into it.
    /// </summary>
    private Container stashContainer;
    /// <summary>
    /// Target that SetTravelToLootStash adds to the target list when it is not already there.
    /// </summary>
    public AITarget lootStash;

    /// <summary>
    /// Time.time after which the next loot or stash step is allowed. Each step pushes it forward by
    /// the matching interval.
    /// </summary>
    protected float nextLootTime = 0f;
    protected float nextStashTime = 0f;

    [Header("Being Stunned")]
    public Collider headCollider;
    /// <summary>
    /// While above zero, UpdateAIState returns stunned, which overrides every other state. Only the
    /// Stunned behaviour counts it down.
    /// </summary>
    protected float stunTimeLeft;
    /// <summary>
    /// Counted down in Update every frame, separately from stunTimeLeft. GetStunned ignores hits
    /// while it is above zero.
    /// </summary>
    protected float stunImmunityTimeLeft;
    private const string b_stunned = "Stunned";

    [Header("Being Captured")]
    public bool captured = false;
    /// <summary>
    /// When true, Capture starts the NPC_Captured dialog story at this refugee's transform.
    /// </summary>
    public bool sendDialogEventOnCapture;

    [Header("MasterAudioQueues")]
    public string objectHitStunned;
    [SoundGroup]
    public string gatheringSound;

    /// <summary>
    /// Adds a setDelayTime step to the patrol behaviours. ChooseNextWaypoint then waits out
    /// currentPatrolPauseTime before picking the next waypoint.
    /// </summary>
    public bool patrolPause;
    public float currentPatrolPauseTime;
    public float patrolPauseTime = 1f;

    [Header("Miscellaneous")]
    public bool rescuable = true;

    /// <summary>
    /// Set at the end of ClimbIntoDumbwaiter. OnDisable removes the refugee from the player group
    /// only when this is true.
    /// </summary>
    private bool rescued;
    /// <summary>
    /// Counts frames in which the refugee is moving. The dialog collider is hidden only after
    /// several such frames in a row, or at once when entering the dumbwaiter.
    /// </summary>
    private int dialogToggleBuffer;
    /// <summary>
    /// Binding helper taken from the last timeline link. ExternalForceOffNavMeshLink unbinds
    /// through it, and ActivateLadder drives it when it is exactly a LadderBindingHelper.
    /// </summary>
    private TimelineBindingHelper timelineHelper;
    /// <summary>
    /// Gather source remembered for animation-driven gathering. ObtainIngredients takes items from
    /// it one at a time.
    /// </summary>
    private GatherItems myGather;
    /// <summary>
    /// Cart speed while burrowing in MoleSqueeze. Its sign is chosen there from the cart's starting
    /// position.
    /// </summary>
    public float digSpeed = 1f;

    /// <summary>
    /// Runs base enabling first, then defaults the race to Mouse when none is set, subscribes to
    /// newly created targets, and falls back to an AITarget on this object.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();

        if (aIRace == AIEnum.AIRace.None)
        {
            aIRace = AIEnum.AIRace.Mouse;
        }

        // Paired with the unsubscribe in OnDisable, so a disabled refugee stops hearing about new
        // targets and is not kept subscribed twice across enable cycles.
        AITargetManager.targetCreated += AITargetManager_targetCreated;

        if (myTarget == null)
        {
            myTarget = GetComponent<AITarget>();
        }

        if (myAnimationScript != null)
        {
            myNPCAnimation = (NPCAnimation)myAnimationScript;
        }
    }

    /// <summary>
    /// Undoes OnEnable. It also leaves the player group only if this refugee was rescued, and
    /// empties the balance list so a re-enabled refugee does not start out balancing.
    /// </summary>
    protected override void OnDisable()
    {
        base.OnDisable();
        AITargetManager.targetCreated -= AITargetManager_targetCreated;
        if (PlayerAIGroupManager.instance != null && rescued)
        {
            PlayerAIGroupManager.instance.RemoveFromGroup(this);
        }
        if (currentBalanceTriggers != null)
        {
            currentBalanceTriggers.Clear();
        }
    }

    /// <summary>
    /// GetComponent returns the first Collider on the other object, which may not be other itself.
    /// OnTriggerExit does the same lookup, so the add and the remove match the same entry.
    /// </summary>
    protected virtual void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Log" || other.tag == "Balance")
        {
            Collider colCollider = other.GetComponent(typeof(Collider)) as Collider;
            if (!currentBalanceTriggers.Contains(colCollider))
            {
                if (debug) UnityEngine.Debug.Log("Entering balance trigger: " + other.name, other.gameObject);
                currentBalanceTriggers.Add(colCollider);
            }
        }
    }


    /// <summary>
    /// Drops the balance collider again. Missing entries are ignored thanks to the Contains check.
    /// </summary>
    protected virtual void OnTriggerExit(Collider other)
    {
        if (other.tag == "Log" || other.tag == "Balance")
        {
            Collider colCollider = other.GetComponent(typeof(Collider)) as Collider;
            if (currentBalanceTriggers.Contains(colCollider))
            {
                if (debug) UnityEngine.Debug.Log("Exiting balance trigger: " + other.name, other.gameObject);
                currentBalanceTriggers.Remove(colCollider);
            }
        }
    }

    /// <summary>
    /// Reacts only to Rat noises within volume times hearingModifier. For example, volume 4 with
    /// modifier 1.5 is heard up to 6 units away. The fear timer is refilled even when already
    /// hiding, but the AI is only reset and re-thought when it is not already hiding, so a hiding
    /// refugee keeps its spot.
    /// </summary>
    protected override void NoiseManager_noiseMadeAt(Vector3 position, float volume, NoiseManager.NoiseType type)
    {
        if (debug) { UnityEngine.Debug.Log("Refugee_AI.NoiseManager_noiseMadeAt(" + position + ", " + volume + ", " + type + ")"); }
        if (type == NoiseManager.NoiseType.Rat)
        {
            if (Vector3.Distance(transform.position, position) <= (volume * hearingModifier))
            {
                Debug.Log("I hear noise", this);
                scaredHideTimer = scaredHideTime;
                if (myState != AIEnum.AIState.hide)
                {
                    ResetAI();
                    RemoveAllTargets();
                    ForceThink();
                }
            }
        }
    }

    /// <summary>
    /// Forwards any newly created target whose type this refugee cares about. ReceiveTarget may
    /// still drop it, while scared or while heading to a Final target.
    /// </summary>
    void AITargetManager_targetCreated(AITarget createdTarget)
    {
        if (createdTarget != null)
        {
            if (myRelevantTargetTypes.Contains(createdTarget.myType))
            {
                ReceiveTarget(createdTarget);
            }
        }
    }

    /// <summary>
    /// The balance list and dig stage are set up after base start. The trigger callbacks and
    /// MoleSqueeze rely on both.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        currentBalanceTriggers = new List<Collider>();
        currentDigStage = DigStages.Out;
    }

    [ContextMenu("Show Animator Status")]
    public void ShowAnimatorStatus()
    {
        Debug.LogError(string.Format("Apply Root Motion: {0}", myAnimator.applyRootMotion));
        Debug.LogError(string.Format("Matching target: {0}", myAnimator.isMatchingTarget));
    }

    /// <summary>
    /// Also resets the animation script, so animator flags do not outlive the behaviours that set
    /// them.
    /// </summary>
    protected override void ResetAI()
    {
        base.ResetAI();
        if (myAnimationScript != null)
        {
            myAnimationScript.Reset();
        }
    }

    /// <summary>
    /// Order matters here. Base update runs first, then dialog and balance flags, warmth and speed,
    /// cleanup of hiding state, link dispatch, and finally the stun immunity countdown.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if (myDialogCollider != null)
        {
            // The dialog collider is shown while the refugee stands still, meaning the agent is
            // disabled or stopped on the mesh. It stays hidden throughout the dumbwaiter climb.
            if ((myNavMeshAgent.enabled == false || (myNavMeshAgent.isOnNavMesh && myNavMeshAgent.isStopped)) &&
                    (currentBehaviour != AIEnum.AIBehaviours.enterDumbwaiter))
            {
                myDialogCollider.gameObject.SetActive(true);
                dialogToggleBuffer = 0;
            }
            else
            {
                // Forcing the buffer to 3 makes the next check hide the collider in this same
                // frame. Ordinary movement instead counts frames 1, 2 and 3 and hides on the
                // fourth, so a brief stop and start does not flicker it.
                if (currentBehaviour == AIEnum.AIBehaviours.enterDumbwaiter)
                {
                    dialogToggleBuffer = 3;
                }
                if (dialogToggleBuffer < 3)
                {
                    dialogToggleBuffer++;
                }
                else
                {
                    myDialogCollider.gameObject.SetActive(false);
                    dialogToggleBuffer = 0;
                }
            }
        }

        if (myAnimationScript != null)
        {
            myAnimationScript.UpdateBalancingBool(inBalanceArea);
        }

        // Linear decay clamped at zero. At the default 0.1 per second, a full 100 warmth lasts
        // 1000 seconds.
        if (warmth > 0f && warmthReductionRate > 0f)
        {
            warmth = Mathf.Max(warmth - warmthReductionRate * Time.deltaTime, 0f);
        }

        // Mathf.Lerp clamps its ratio, so the speed modifier runs from 0.5 at zero warmth up to 1
        // at or above fullWarmth. For example, warmth 50 of 100 gives 0.75.
        AIGeneralSpeeedModifier = Mathf.Lerp(0.5f, 1f, warmth / fullWarmth);

        // A hiding spot stays claimed through hide and timedWait. Any other state releases it so
        // other refugees can use it.
        if ((currentHidingSpot != null) && (myState != AIEnum.AIState.hide) && (myState != AIEnum.AIState.timedWait))
        {
            UnityEngine.Debug.Log("Nulling current hiding spot");
            currentHidingSpot.occupied = false;
            currentHidingSpot = null;
        }

        if (currentHidingSpotPool != null && myState != AIEnum.AIState.hide)
        {
            currentHidingSpotPool = null;
        }

        // Only one traversal may run at a time. The area index comes from a legacy OffMeshLink
        // when present, otherwise from the NavMeshLink component, and stays -1 when neither
        // exists, in which case nothing starts.
        if (myNavMeshAgent.isOnOffMeshLink && currentMovementCoroutine == null)
        {
            int index = -1;
            myLinkData = null;
            myLinkData = myNavMeshAgent.navMeshOwner as NavMeshLink;
            if (myNavMeshAgent.currentOffMeshLinkData.offMeshLink != null)
            {
                index = myNavMeshAgent.currentOffMeshLinkData.offMeshLink.area;
            }
            else if (myLinkData != null)
            {
                index = myLinkData.area;
            }
            if (debug) UnityEngine.Debug.Log(string.Format("{0} is going over a link with a layer of {1}", AIName, index), this);
            if (index >= 0)
            {
                switch (index)
                {
                    // Area 0 is a plain walkable link, handed back to the agent's own traversal.
                    case 0:
                        currentMovementCoroutine = StartCoroutine(Walk(myNavMeshAgent.currentOffMeshLinkData));
                        break;
                    case 2:
                        // Jump on spot
                        currentMovementCoroutine = StartCoroutine(Jump(myNavMeshAgent.currentOffMeshLinkData));
                        break;
                    case 3:
                        // Climb Up
                        if (aIRace == AIEnum.AIRace.Mole || aIRace == AIEnum.AIRace.Mouse || aIRace == AIEnum.AIRace.Stoat || aIRace == AIEnum.AIRace.Stoat_Mila)
                        {
                            currentMovementCoroutine = StartCoroutine(StartTimelineNavMeshLinkCoroutine(myNavMeshAgent.currentOffMeshLinkData));
                        }
                        else
                        {
                            currentMovementCoroutine = StartCoroutine(ClimbUp(myNavMeshAgent.currentOffMeshLinkData));
                        }
                        break;
                    case 4:
                        // Climb Down
                        if (aIRace == AIEnum.AIRace.Mole || aIRace == AIEnum.AIRace.Mouse || aIRace == AIEnum.AIRace.Stoat || aIRace == AIEnum.AIRace.Stoat_Mila)
                        {
                            currentMovementCoroutine = StartCoroutine(StartTimelineNavMeshLinkCoroutine(myNavMeshAgent.currentOffMeshLinkData));
                        }
                        else
                        {
                            currentMovementCoroutine = StartCoroutine(ClimbDown(myNavMeshAgent.currentOffMeshLinkData));
                        }
                        break;

                    case 5:
                        // Squeeze Hole
                        currentMovementCoroutine = StartCoroutine(SqueezeHole(myNavMeshAgent.currentOffMeshLinkData));
                        break;

                    case 6:
                        // Squeeze Under
                        currentMovementCoroutine = StartCoroutine(SqueezeUnder(myNavMeshAgent.currentOffMeshLinkData));
                        break;

                    case 7:
                        // Mole Go
                        currentMovementCoroutine = StartCoroutine(MoleSqueeze(myNavMeshAgent.currentOffMeshLinkData));
                        break;

                    case 8:
                        // Backflip Jump
                        currentMovementCoroutine = StartCoroutine(Jump(myNavMeshAgent.currentOffMeshLinkData));
                        break;

                    case 9:
                        // Fensalir Jump
                        currentMovementCoroutine = StartCoroutine(Jump(myNavMeshAgent.currentOffMeshLinkData));
                        break;

                    case 10:
                        // Warp
                        currentMovementCoroutine = StartCoroutine(Warp(myNavMeshAgent.currentOffMeshLinkData));
                        break;

                    case 11:
                        // Woodlander Scramble
                        currentMovementCoroutine = StartCoroutine(WoodlanderScramble(myNavMeshAgent.currentOffMeshLinkData));
                        break;

                    case 12:
                        // Scout Scramble
                        currentMovementCoroutine = StartCoroutine(ScoutScramble(myNavMeshAgent.currentOffMeshLinkData));
                        break;

                    case 13:
                        // Sidle
                        currentMovementCoroutine = StartCoroutine(Sidle(myNavMeshAgent.currentOffMeshLinkData));
                        break;

                    // Ladders always use the timeline binding. The slot is then cleared by
                    // ExternalEndTimelineNavMeshLink or ActivateLadder, not by the coroutine.
                    case 14:
                        // Ladder
                        currentMovementCoroutine = StartCoroutine(StartTimelineNavMeshLinkCoroutine(myNavMeshAgent.currentOffMeshLinkData));
                        break;

                    case 15:
                        //Zipline
                        currentMovementCoroutine = StartCoroutine(Zipline(myNavMeshAgent.currentOffMeshLinkData));
                        break;

                    case 16:
                        //Whalie Jump
                        currentMovementCoroutine = StartCoroutine(Jump(myNavMeshAgent.currentOffMeshLinkData));
                        break;
                    case 17:
                        //TailSlap Jump
                        currentMovementCoroutine = StartCoroutine(Jump(myNavMeshAgent.currentOffMeshLinkData));
                        break;

                    case 18:
                        // EasyClimb Climb Up
                        currentMovementCoroutine = StartCoroutine(ClimbUp(myNavMeshAgent.currentOffMeshLinkData));
                        break;
                    case 19:
                        // EasyClimb Climb Down
                        currentMovementCoroutine = StartCoroutine(ClimbDown(myNavMeshAgent.currentOffMeshLinkData));
                        break;
                    case 20:
                        // Mole Cart
                        currentMovementCoroutine = StartCoroutine(MoleCart(myNavMeshAgent.currentOffMeshLinkData));
                        break;
                    // Area 1 and any area above 20 start nothing, so the check simply repeats next
                    // frame while the agent stays on the link.
                    default:
                        break;
                }
            }
        }

        // Clamped to zero so the "immunity over" test in GetStunned never sees a negative
        // leftover.
        if (stunImmunityTimeLeft > 0.0f)
        {
            stunImmunityTimeLeft -= Time.deltaTime;
            if (stunImmunityTimeLeft < 0.0f)
            {
                stunImmunityTimeLeft = 0.0f;
            }
        }
    }

    /// <summary>
    /// Mice and stoats scurry when moving Fast or VeryFast, or when the current target asks for
    /// scurrying. Other races leave the scurry flag untouched.
    /// </summary>
    protected override void UpdateAnimator(Vector3 move)
    {
        base.UpdateAnimator(move);
        if (myNPCAnimation != null)
        {
            if (aIRace == AIEnum.AIRace.Mouse || aIRace == AIEnum.AIRace.Stoat || aIRace == AIEnum.AIRace.Stoat_Mila)
            {
                bool shouldIScurry = (myNavigationSpeed == AIEnum.NavigationSpeed.Fast || myNavigationSpeed == AIEnum.NavigationSpeed.VeryFast || (currentTarget != null && currentTarget.scurryTarget));
                myNPCAnimation.SetScurry(shouldIScurry);
            }
        }
    }

    protected override void DecideAIState(bool force)
    {
        base.DecideAIState(force);
    }

    /// <summary>
    /// Later checks override earlier ones. The target type mapping comes first, then hide when
    /// there are no targets at all, then the fear timer, and last the stun. So a refugee that is
    /// stunned while scared reports stunned.
    /// </summary>
    protected override AIEnum.AIState UpdateAIState()
    {
        AIEnum.AIState rtnState = base.UpdateAIState();
        if (currentTarget != null)
        {
            switch (currentTarget.myType)
            {
                case AITargetManager.AITargetType.Player:
                    rtnState = AIEnum.AIState.followPlayer;
                    break;
                case AITargetManager.AITargetType.Search:
                    rtnState = AIEnum.AIState.search;
                    break;
                case AITargetManager.AITargetType.Patrol:
                    rtnState = AIEnum.AIState.patrol;
                    break;
                case AITargetManager.AITargetType.QuickPatrol:
                    rtnState = AIEnum.AIState.quickPatrol;
                    break;
                case AITargetManager.AITargetType.Hide:
                    rtnState = AIEnum.AIState.hide;
                    break;
                case AITargetManager.AITargetType.Gather:
                    rtnState = AIEnum.AIState.gather;
                    break;
                case AITargetManager.AITargetType.TravelTo:
                    rtnState = AIEnum.AIState.travelToTarget;
                    break;
                case AITargetManager.AITargetType.WaitAt:
                    rtnState = AIEnum.AIState.waitAtTarget;
                    break;
                case AITargetManager.AITargetType.Final:
                    rtnState = AIEnum.AIState.enterDumbwaiter;
                    break;
                case AITargetManager.AITargetType.WaitForTime:
                    rtnState = AIEnum.AIState.timedWait;
                    break;
                case AITargetManager.AITargetType.InteractCommand:
                    rtnState = AIEnum.AIState.interactWithObject;
                    break;
                case AITargetManager.AITargetType.LootableObject:
                    rtnState = AIEnum.AIState.looting;
                    break;
                default:
                    break;
            }
        }
        else
        {
            // With no current target but targets still queued, the base class's choice stands.
            // Only a fully empty list defaults to hiding.
            if (targets.Count == 0)
            {
                rtnState = AIEnum.AIState.hide;
            }
        }

        if (scaredHideTimer > 0)
        {
            rtnState = AIEnum.AIState.hide;
        }

        if (stunTimeLeft > 0)
        {
            rtnState = AIEnum.AIState.stunned;
        }

        return rtnState;
    }

    /// <summary>
    /// Leaving gather cancels the mouse gathering animation. The exact type comparison skips
    /// subclasses of NPCMouseAnimation.
    /// </summary>
    protected override void GracefullyExitState(AIEnum.AIState prevState)
    {
        base.GracefullyExitState(prevState);
        if (prevState == AIEnum.AIState.gather && aIRace == AIEnum.AIRace.Mouse && myAnimationScript != null)
        {
            if ((typeof(NPCMouseAnimation)) == myAnimationScript.GetType())
            {
                var thisAnim = ((NPCMouseAnimation)myAnimationScript);
                thisAnim.EndGatherResource();
            }
        }
    }

    /// <summary>
    /// Builds the behaviour queue for the state. ChooseBehaviour runs only the first entry, and
    /// each entry's method calls RemoveCurrentBehaviour when done, which advances the queue.
    /// </summary>
    protected override void SetBehaviours()
    {
        base.SetBehaviours();

        if (debug) UnityEngine.Debug.Log("Refugee_AI.SetBehaviours()\nCurrent State: " + myState, this);

        switch (myState)
        {
            case AIEnum.AIState.followPlayer:
                myBehaviours.Add(AIEnum.AIBehaviours.followPlayer);
                break;
            case AIEnum.AIState.search:
                break;
            // Hide first tries a nearby spot directly. If none is found, it travels to the nearest
            // pool and takes a random spot there. Either way it walks to the spot, claims it, and
            // waits.
            case AIEnum.AIState.hide:
                myBehaviours.Add(AIEnum.AIBehaviours.chooseHideTarget);
                myBehaviours.Add(AIEnum.AIBehaviours.travelToPool);
                myBehaviours.Add(AIEnum.AIBehaviours.choosePoolHide);
                myBehaviours.Add(AIEnum.AIBehaviours.travelToHideTarget);
                myBehaviours.Add(AIEnum.AIBehaviours.startHiding);
                myBehaviours.Add(AIEnum.AIBehaviours.hide);
                break;
            // The travel leg brings the refugee to the Final target. The enterDumbwaiter step then
            // plays the climb, which never removes itself.
            case AIEnum.AIState.enterDumbwaiter:
                myBehaviours.Add(AIEnum.AIBehaviours.travelToTarget);
                myBehaviours.Add(AIEnum.AIBehaviours.enterDumbwaiter);
                break;
            case AIEnum.AIState.gather:
                myBehaviours.Add(AIEnum.AIBehaviours.travelToTarget);
                myBehaviours.Add(AIEnum.AIBehaviours.gatherIngredient);
                break;
            case AIEnum.AIState.waitAtTarget:
                myBehaviours.Add(AIEnum.AIBehaviours.travelToTarget);
                myBehaviours.Add(AIEnum.AIBehaviours.delay);
                break;
            // The pause step is added only when patrolPause is set. It fills
            // currentPatrolPauseTime, which ChooseNextWaypoint then waits out.
            case AIEnum.AIState.patrol:
                myBehaviours.Add(AIEnum.AIBehaviours.setTravelTarget);
                myBehaviours.Add(AIEnum.AIBehaviours.travelToTarget);
                if (patrolPause)
                {
                    myBehaviours.Add(AIEnum.AIBehaviours.setDelayTime);
                }
                myBehaviours.Add(AIEnum.AIBehaviours.choosePatrolWaypoint);
                break;
            case AIEnum.AIState.quickPatrol:
                myBehaviours.Add(AIEnum.AIBehaviours.setTravelTarget);
                myBehaviours.Add(AIEnum.AIBehaviours.travelToTarget);
                myBehaviours.Add(AIEnum.AIBehaviours.choosePatrolWaypoint);
                break;
            // Timed waits reuse the hide search and travel, but end after a random delay instead
            // of waiting for new targets.
            case AIEnum.AIState.timedWait:
                myBehaviours.Add(AIEnum.AIBehaviours.chooseHideTarget);
                myBehaviours.Add(AIEnum.AIBehaviours.travelToPool);
                myBehaviours.Add(AIEnum.AIBehaviours.choosePoolHide);
                myBehaviours.Add(AIEnum.AIBehaviours.travelToHideTarget);
                myBehaviours.Add(AIEnum.AIBehaviours.setDelayTime);
                myBehaviours.Add(AIEnum.AIBehaviours.timeDelay);
                break;
            // The dialog collider is disabled for the walk and the interaction, then re-enabled as
            // the last step.
            case AIEnum.AIState.interactWithObject:
                myBehaviours.Add(AIEnum.AIBehaviours.removeTalkingAbility);
                myBehaviours.Add(AIEnum.AIBehaviours.travelToTarget);
                myBehaviours.Add(AIEnum.AIBehaviours.activateActivatable);
                myBehaviours.Add(AIEnum.AIBehaviours.restoreTalkingAbility);
                break;
            case AIEnum.AIState.looting:
                myBehaviours.Add(AIEnum.AIBehaviours.travelToContainer);
                myBehaviours.Add(AIEnum.AIBehaviours.openContainer);
                myBehaviours.Add(AIEnum.AIBehaviours.lootContainer);
                break;
            case AIEnum.AIState.stunned:
                myBehaviours.Add(AIEnum.AIBehaviours.startStun);
                myBehaviours.Add(AIEnum.AIBehaviours.stunned);
                myBehaviours.Add(AIEnum.AIBehaviours.endStun);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Moving, hiding, stunned and gathering behaviours set the status and report true. The others
    /// keep whatever status and return value the base class gave.
    /// </summary>
    protected override bool UpdateAIStatus(AIEnum.AIBehaviours currentBehaviour)
    {
        bool rtnVal = base.UpdateAIStatus(currentBehaviour);

        switch (currentBehaviour)
        {
            case AIEnum.AIBehaviours.chooseHideTarget:
                break;
            case AIEnum.AIBehaviours.travelToPool:
                currentStatus = Base_Sense_AI.AIStatus.move;
                rtnVal = true;
                break;
            case AIEnum.AIBehaviours.choosePoolHide:
                break;
            case AIEnum.AIBehaviours.travelToHideTarget:
                currentStatus = Base_Sense_AI.AIStatus.move;
                rtnVal = true;
                break;
            case AIEnum.AIBehaviours.startHiding:
                break;
            case AIEnum.AIBehaviours.hide:
                currentStatus = Base_Sense_AI.AIStatus.hide;
                rtnVal = true;
                break;
            case AIEnum.AIBehaviours.stunned:
                currentStatus = Base_Sense_AI.AIStatus.hide;
                rtnVal = true;
                break;
            case AIEnum.AIBehaviours.gatherIngredient:
                currentStatus = Base_Sense_AI.AIStatus.gather;
                rtnVal = true;
                break;
            case AIEnum.AIBehaviours.travelToContainer:
                currentStatus = Base_Sense_AI.AIStatus.move;
                rtnVal = true;
                break;
            default:
                break;
        }
        return rtnVal;
    }

    /// <summary>
    /// Only the head of the queue runs each think. Its status is set before Act, so the status
    /// already describes the behaviour while it acts.
    /// </summary>
    protected override void ChooseBehaviour()
    {
        if (myBehaviours.Count > 0)
        {
            SetAIStatus(myBehaviours[0]);
            Act(myBehaviours[0]);
        }
    }

    /// <summary>
    /// Each case picks a navigation speed before calling its method. ChangeSpeed may still override
    /// it for scurry targets. Unknown behaviours fall through to the base class.
    /// </summary>
    protected override void Act(AIEnum.AIBehaviours behaviour)
    {
        switch (behaviour)
        {
            case AIEnum.AIBehaviours.chooseHideTarget:
                ChangeSpeed(AIEnum.NavigationSpeed.Stationary);
                ChooseHideTarget();
                break;
            case AIEnum.AIBehaviours.travelToPool:
                ChangeSpeed(sneaking ? AIEnum.NavigationSpeed.Slow : AIEnum.NavigationSpeed.Regular);
                TravelToPool();
                break;
            case AIEnum.AIBehaviours.choosePoolHide:
                ChangeSpeed(AIEnum.NavigationSpeed.Stationary);
                ChoosePoolHide();
                break;
            case AIEnum.AIBehaviours.travelToHideTarget:
                ChangeSpeed(sneaking ? AIEnum.NavigationSpeed.Slow : AIEnum.NavigationSpeed.Regular);
                TravelToHideTarget();
                break;
            case AIEnum.AIBehaviours.startHiding:
                ChangeSpeed(sneaking ? AIEnum.NavigationSpeed.Slow : AIEnum.NavigationSpeed.Regular);
                StartHiding();
                break;
            case AIEnum.AIBehaviours.hide:
                ChangeSpeed(AIEnum.NavigationSpeed.Stationary);
                Hide();
                break;
            case AIEnum.AIBehaviours.enterDumbwaiter:
                ChangeSpeed(sneaking ? AIEnum.NavigationSpeed.Slow : AIEnum.NavigationSpeed.Regular);
                EnterDumbwaiter();
                break;
            case AIEnum.AIBehaviours.gatherIngredient:
                ChangeSpeed(AIEnum.NavigationSpeed.Stationary);
                GatherIngredient();
                break;
            case AIEnum.AIBehaviours.delay:
                ChangeSpeed(AIEnum.NavigationSpeed.Stationary);
                DelayTillNewTargetExists();
                break;
            case AIEnum.AIBehaviours.setDelayTime:
                ChangeSpeed(AIEnum.NavigationSpeed.Stationary);
                SetDelayTime();
                break;
            case AIEnum.AIBehaviours.timeDelay:
                ChangeSpeed(AIEnum.NavigationSpeed.Stationary);
                DelayForAmountOfTime();
                break;
            case AIEnum.AIBehaviours.choosePatrolWaypoint:
                ChooseNextWaypoint();
                break;
            case AIEnum.AIBehaviours.travelToTarget:
                // Running needs refugeeRuns, no sneaking and no balance trigger. Sneaking or
                // balancing alone drops the speed to Slow.
                if (refugeeRuns && !sneaking && !inBalanceArea)
                {
                    ChangeSpeed(AIEnum.NavigationSpeed.VeryFast);
                }
                else
                {
                    ChangeSpeed((sneaking || inBalanceArea) ? AIEnum.NavigationSpeed.Slow : AIEnum.NavigationSpeed.Regular);
                }
                TravelToTarget();
                break;
            case AIEnum.AIBehaviours.activateActivatable:
                ChangeSpeed(AIEnum.NavigationSpeed.Stationary);
                ActivateActivatable();
                break;
            case AIEnum.AIBehaviours.travelToContainer:
                ChangeSpeed(AIEnum.NavigationSpeed.Regular);
                TravelToContainer();
                break;
            case AIEnum.AIBehaviours.openContainer:
                ChangeSpeed(AIEnum.NavigationSpeed.Stationary);
                OpenContainer();
                break;
            case AIEnum.AIBehaviours.lootContainer:
                ChangeSpeed(AIEnum.NavigationSpeed.Stationary);
                LootContainer();
                break;
            case AIEnum.AIBehaviours.startStun:
                ChangeSpeed(AIEnum.NavigationSpeed.Stationary);
                StartStun();
                break;
            case AIEnum.AIBehaviours.stunned:
                ChangeSpeed(AIEnum.NavigationSpeed.Stationary);
                Stunned();
                break;
            case AIEnum.AIBehaviours.endStun:
                ChangeSpeed(AIEnum.NavigationSpeed.Stationary);
                EndStun();
                break;
            case AIEnum.AIBehaviours.followPlayer:
                ChangeSpeed(AIEnum.NavigationSpeed.Regular);
                FollowPlayer();
                break;
            case AIEnum.AIBehaviours.removeTalkingAbility:
                RemoveTalkingAbility();
                break;
            case AIEnum.AIBehaviours.restoreTalkingAbility:
                RestoreTalkingAbility();
                break;
            default:
                base.Act(behaviour);
                break;
        }
    }

    /// <summary>
    /// A scurry target forces VeryFast whatever speed was asked for, unless that target sets its
    /// own override speed above zero.
    /// </summary>
    protected override void ChangeSpeed(AIEnum.NavigationSpeed newSpeed)
    {
        if (currentTarget != null && currentTarget.scurryTarget && !(currentTarget.overrideSpeed > 0))
        {
            base.ChangeSpeed(AIEnum.NavigationSpeed.VeryFast);
        }
        else
        {
            base.ChangeSpeed(newSpeed);
        }
    }

    /// <summary>
    /// Keeps the current spot while it is still unoccupied. StartHiding marks a spot occupied, so
    /// once a refugee has claimed one, a later call searches again.
    /// </summary>
    protected void ChooseHideTarget()
    {
        if (currentHidingSpot != null && !currentHidingSpot.occupied)
        {
            RemoveCurrentBehaviour();
            return;
        }
        AITarget closestHideSpot = null;
        if (myHidingSpotDetection != null)
        {
            closestHideSpot = myHidingSpotDetection.GetClosestUnoccupiedHidingSpot(myNavMeshAgent, maxHideMoveDistance);
        }

        // With no direct spot, the nearest pool in range is stored for TravelToPool and
        // ChoosePoolHide. currentTarget becomes null here, so travel must wait for ChoosePoolHide
        // to set it.
        if (closestHideSpot == null)
        {
            ChooseClosestInRangeHidePool();
        }

        currentTarget = closestHideSpot;
        currentHidingSpot = closestHideSpot;
        RemoveCurrentBehaviour();
    }

    /// <summary>
    /// Walks to the pool without a line-of-sight check and advances the queue on arrival. When
    /// there is no pool, the step is skipped at once.
    /// </summary>
    protected void TravelToPool()
    {
        if (currentHidingSpotPool != null)
        {
            if (TravelToObject(currentHidingSpotPool.gameObject.transform, false))
            {
                RemoveCurrentBehaviour();
                return;
            }
        }
        else
        {
            RemoveCurrentBehaviour();
        }
    }

    /// <summary>
    /// Sets both the hiding spot and the travel target to a random free spot from the pool. With no
    /// pool, both stay as ChooseHideTarget left them.
    /// </summary>
    protected void ChoosePoolHide()
    {
        if (currentHidingSpotPool != null)
        {
            currentHidingSpot = currentHidingSpotPool.GetRandomUnoccupiedHidingSpot();
            currentTarget = currentHidingSpot;
        }
        RemoveCurrentBehaviour();
    }

    /// <summary>
    /// If another refugee claims the spot before arrival, the three choosing steps are pushed back
    /// to the front. Inserting each at index 0 in reverse order leaves them as choose, travel to
    /// pool, choose from pool.
    /// </summary>
    protected void TravelToHideTarget()
    {
        if (currentHidingSpot != null)
        {
            if (TravelToTarget(false))
            {
                RemoveCurrentBehaviour();
            }

            if (currentHidingSpot.occupied)
            {
                myBehaviours.Insert(0, AIEnum.AIBehaviours.choosePoolHide);
                myBehaviours.Insert(0, AIEnum.AIBehaviours.travelToPool);
                myBehaviours.Insert(0, AIEnum.AIBehaviours.chooseHideTarget);
            }
        }
        else
        {
            RemoveCurrentBehaviour();
        }
    }

    /// <summary>
    /// Claims the spot so others skip it. With no spot at all, the refugee stops where it stands
    /// and hides in place.
    /// </summary>
    protected void StartHiding()
    {
        if (sneakWhileHiding)
        {
            sneaking = true;
        }

        if (currentHidingSpot != null)
        {
            currentHidingSpot.occupied = true;
        }
        else
        {
            SetNavMeshAgentDestination(transform.position);
        }

        RemoveCurrentBehaviour();
    }

    /// <summary>
    /// The refugee stays hidden until the fear timer has run out and at least one target is
    /// waiting. It then drops the current target and re-thinks, so the next state comes from the
    /// remaining targets. With no targets it hides indefinitely.
    /// </summary>
    protected void Hide()
    {
        if (scaredHideTimer > 0f)
        {
            scaredHideTimer -= Time.deltaTime;
            if (scaredHideTimer < 0f)
            {
                scaredHideTimer = 0f;
            }
        }
        if (targets.Count > 0)
        {
            if (scaredHideTimer <= 0f)
            {
                if (sneakWhileHiding)
                {
                    sneaking = false;
                }
                RemoveCurrentTarget(true);
                ForceThink();
            }
        }
    }

    /// <summary>
    /// Starts the climb only once. It uses the traversal slot, so no link traversal can start
    /// during or after the climb until something clears that slot.
    /// </summary>
    protected void EnterDumbwaiter()
    {
        if (currentMovementCoroutine == null)
        {
            currentMovementCoroutine = StartCoroutine(ClimbIntoDumbwaiter());
        }        
    }

    protected override bool TravelToSearchLocation()
    {

        if (TravelToTarget(false))
        {
            RemoveCurrentBehaviour();
            return (true);
        }
        return (false);
    }

    /// <summary>
    /// TravelTo targets chain together. On arrival the reached target is removed, and the first
    /// remaining TravelTo target in list order becomes current, with false returned so the travel
    /// step keeps running. With none left, the AI resets. Any other target type stops the agent in
    /// place and advances the queue.
    /// </summary>
    protected override bool TravelToTarget()
    {
        if (currentTarget != null && TravelToTarget(false))
        {
            if (debug) UnityEngine.Debug.Log("Refugee_AI (" + AIName + ") Reached Target: " + currentTarget.myType, this);
            if (currentTarget.myType == AITargetManager.AITargetType.TravelTo)
            {
                if (debug) { UnityEngine.Debug.Log("It is a TravelTo target", this); }
                RemoveCurrentTarget(false);
                if (debug) { UnityEngine.Debug.Log("Removed target", this); }
                foreach (AITarget potentialNextMove in targets)
                {
                    if (potentialNextMove.myType == AITargetManager.AITargetType.TravelTo)
                    {
                        if (debug) { UnityEngine.Debug.Log("Found another TravelTo target", potentialNextMove); }
                        currentTarget = potentialNextMove;
                        return (false);
                    }
                }
                ResetAI();
                if (debug) { UnityEngine.Debug.Log("Reset AI", this); }
            }
            else
            {
                myNavMeshAgent.velocity = Vector3.zero;
                SetNavMeshAgentDestination(this.transform.position);
                RemoveCurrentBehaviour();
            }
            return (true);
        }
        return (false);
    }

    /// <summary>
    /// On arrival the agent is turned into an obstacle. Otherwise the agent is re-enabled, so a
    /// refugee pushed off its spot resumes navigation.
    /// </summary>
    protected override bool TravelToTarget(bool useRaycast)
    {
        if (base.TravelToTarget(useRaycast))
        {
            DeactivateAgent();
            return (true);
        }
        else
        {
            ReactivateAgent();
        }
        return (false);
    }

    /// <summary>
    /// Reads currentTarget without a null check, so this step may only run with a target set. A
    /// mouse with an NPCMouseAnimation gathers through its animation, and ObtainIngredients takes
    /// the items. Every other refugee plays the optional sound and runs CollectIngredients.
    /// </summary>
    protected void GatherIngredient()
    {
        var gather = currentTarget.GetComponentInChildren<GatherItems>();
        if (gather != null && gatheringIngredientCoroutine == null)
        {
            if (myAnimationScript != null && aIRace == AIEnum.AIRace.Mouse && myAnimationScript.GetType() == (typeof(NPCMouseAnimation)))
            {
                var thisAnim = ((NPCMouseAnimation)myAnimationScript);
                thisAnim.PlayGatherResource();
                myGather = gather;
            }
            else
            {
                if (!string.IsNullOrEmpty(gatheringSound))
                {
                    MasterAudio.PlaySound3DAtTransformAndForget(gatheringSound, transform);
                }
                gatheringIngredientCoroutine = StartCoroutine(CollectIngredients(gather));
            }
        }
        else
        {
            RemoveCurrentBehaviour();
        }
    }

    /// <summary>
    /// Takes items from the end of the list, waiting ingredientCollectionTime for each. Between
    /// polls it scans the targets. Once the current target is found and is not last, any later
    /// target of strictly higher importance aborts the gather. For example, with targets A
    /// (current, importance 2) and B (importance 3) in that order, B interrupts, but B placed
    /// before A does not.
    /// </summary>
    IEnumerator CollectIngredients(GatherItems gather)
    {
        bool resetState = false;
        for (int i = gather.items.Count; i > 0; i--)
        {
            float waitTime = ingredientCollectionTime;
            bool checkTargets = false;
            int checkImportance = currentTarget.importance;
            while (waitTime > 0.0f && !resetState)
            {
                waitTime -= 0.1f;
                yield return new WaitForSeconds(0.1f);
                for (int x = 0; x < targets.Count; x++)
                {
                    if (checkTargets)
                    {
                        if (targets[x] != currentTarget && checkImportance < targets[x].importance)
                        {
                            RemoveCurrentBehaviour();
                            ChooseTarget();
                            ResetAI();
                            resetState = true;
                        }
                    }
                    else
                    {
                        if (targets[x] == currentTarget && targets.Count != x + 1)
                        {
                            checkTargets = true;
                        }
                    }
                }
            }
            // Items go to the player inventory while the refugee is in the player group, or
            // whenever the item is not Resource_Down. Otherwise the amount warms the refugee: a
            // Resource_Down item worth 20 raises warmth from 60 to 80.
            if (!resetState)
            {
                if (PlayerAIGroupManager.instance.amInGroup(this) || gather.items[i - 1].type != Item.ItemType.Resource_Down)
                {
                    PlayerInventory.instance.AddItem(gather.items[i - 1]);
                }
                else
                {
                    warmth += gather.items[i - 1].amount;
                }
                gather.items.RemoveAt(i - 1);
            }
            else
            {
                // Setting i to zero ends the item loop after an interruption. The target is then
                // kept, because ChooseTarget and ResetAI have already picked the next one.
                i = 0;
            }
        }
        if (!resetState)
        {
            RemoveCurrentTarget();
        }
        gatheringIngredientCoroutine = null;
        yield return null;
    }

    /// <summary>
    /// Takes exactly one item, the last one, per call, with the same inventory or warmth rule as
    /// CollectIngredients. When the list is empty, or already was, a mouse with NPCMouseAnimation
    /// ends the gather animation and drops the target.
    /// </summary>
    public void ObtainIngredients()
    {
        if (myGather != null && myGather.items != null && myGather.items.Count > 0)
        {
            int index = myGather.items.Count - 1;
            if (PlayerAIGroupManager.instance.amInGroup(this) || myGather.items[index].type != Item.ItemType.Resource_Down)
            {
                PlayerInventory.instance.AddItem(myGather.items[index]);
            }
            else
            {
                warmth += myGather.items[index].amount;
            }
            myGather.items.RemoveAt(index);
            if (myGather.items.Count <= 0)
            {
                if (aIRace == AIEnum.AIRace.Mouse && myAnimationScript != null && myAnimationScript.GetType() == (typeof(NPCMouseAnimation)))
                {
                    var thisAnim = ((NPCMouseAnimation)myAnimationScript);
                    thisAnim.EndGatherResource();
                    RemoveCurrentTarget();
                }
            }
        }
        else
        {
            if (myAnimationScript != null && aIRace == AIEnum.AIRace.Mouse && (myAnimationScript.GetType() == (typeof(NPCMouseAnimation))))
            {
                var thisAnim = ((NPCMouseAnimation)myAnimationScript);
                thisAnim.EndGatherResource();
                RemoveCurrentTarget();
            }
        }
    }

    /// <summary>
    /// Waits at the target until a later target in the list has equal or higher importance. This is
    /// unlike CollectIngredients, which needs strictly higher. For example, a current importance of
    /// 2 ends the wait when a later target also has 2. Targets listed before the current one are
    /// never compared.
    /// </summary>
    protected void DelayTillNewTargetExists()
    {
        if (currentTarget != null)
        {
            bool checkTargets = false;
            int checkImportance = currentTarget.importance;
            for (int x = 0; x < targets.Count; x++)
            {
                if (checkTargets)
                {
                    if (targets[x] != currentTarget && checkImportance <= targets[x].importance)
                    {
                        RemoveCurrentBehaviour();
                        RemoveCurrentTarget();
                        return;
                    }
                }
                else
                {
                    if (targets[x] == currentTarget && targets.Count != x + 1)
                    {
                        checkTargets = true;
                    }
                }
            }
        }
        else
        {
            RemoveCurrentBehaviour();
        }
    }

    /// <summary>
    /// Patrol targets get the fixed patrol pause, or zero when pausing is off, and leave timeDelay
    /// untouched. Any other target, or none, gets a random delay between minTimeDelay and
    /// maxTimeDelay.
    /// </summary>
    protected virtual void SetDelayTime()
    {
        if (currentTarget == null || currentTarget.myType != AITargetManager.AITargetType.Patrol)
        {
            timeDelay = UnityEngine.Random.Range(minTimeDelay, maxTimeDelay);
        }
        else
        {
            if (patrolPause)
                currentPatrolPauseTime = patrolPauseTime;
            else
                currentPatrolPauseTime = 0;
        }
        RemoveCurrentBehaviour();
    }

    /// <summary>
    /// Counts down by frame time. The frame that finds the delay at or below zero advances the
    /// queue and drops the target, so a delay of exactly zero ends on the first call.
    /// </summary>
    protected virtual void DelayForAmountOfTime()
    {
        if (timeDelay > 0)
        {
            timeDelay -= Time.deltaTime;
        }
        else
        {
            RemoveCurrentBehaviour();
            RemoveCurrentTarget(true);
        }
    }

    /// <summary>
    /// Interacts with this refugee's GameObject as the actor when the target has an Interactable,
    /// then drops the behaviour and the target either way, so a target without one is simply
    /// discarded.
    /// </summary>
    protected void ActivateActivatable()
    {
        Interactable interact = currentTarget.GetComponent<Interactable>();
        if (interact != null)
        {
            interact.Interact(gameObject);
        }
        RemoveCurrentBehaviour();
        RemoveCurrentTarget();
    }

    protected void TravelToContainer()
    {
        if (debug) UnityEngine.Debug.Log("Rat_AI.TravelToContainer()", this);
        if (TravelToTarget(false))
        {
            RemoveCurrentBehaviour();
        }
    }

    /// <summary>
    /// The container is looked up on the target's interactionObject when one is set, otherwise on
    /// the target itself. The first grab happens no sooner than timeBetweenLoots after opening.
    /// </summary>
    protected void OpenContainer()
    {
        if (debug) UnityEngine.Debug.Log("Rat_AI.OpenContainer()", this);
        if (currentTarget != null)
        {
            Container myCrate = ((currentTarget.interactionObject != null) ? currentTarget.interactionObject : currentTarget.gameObject).GetComponent(typeof(Container)) as Container;
            if (myCrate != null)
            {
                currentContainer = myCrate;
                currentContainer.Open();
                nextLootTime = Time.time + timeBetweenLoots;
            }
            RemoveCurrentBehaviour();
        }
        else
        {
            ResetAI();
        }
    }

    /// <summary>
    /// Grabs one item each time the interval passes. At the default 3 seconds, a five-item
    /// container takes about 15 seconds. Losing the container resets the AI.
    /// </summary>
    protected void LootContainer()
    {
        if (debug) UnityEngine.Debug.Log("Rat_AI.LootContainer()", this);
        if (currentContainer != null)
        {
            if (nextLootTime < Time.time)
            {
                nextLootTime = Time.time + timeBetweenLoots;
                AnimationEvent_LootGrabbed();
            }
        }
        else
        {
            ResetAI();
        }
    }

    /// <summary>
    /// The stash is added at most once, then ChooseTarget decides whether it becomes the current
    /// target.
    /// </summary>
    protected void SetTravelToLootStash()
    {
        if (!targets.Contains(lootStash))
        {
            targets.Add(lootStash);
        }
        ChooseTarget();
        RemoveCurrentBehaviour();
    }

    /// <summary>
    /// Same lookup as OpenContainer, but it fills stashContainer and the stash timer instead.
    /// </summary>
    protected void OpenLootStash()
    {
        if (debug) UnityEngine.Debug.Log("Rat_AI.OpenContainer()", this);
        if (currentTarget != null)
        {
            Container myCrate = ((currentTarget.interactionObject != null) ? currentTarget.interactionObject : currentTarget.gameObject).GetComponent(typeof(Container)) as Container;
            if (myCrate != null)
            {
                stashContainer = myCrate;
                stashContainer.Open();
                nextStashTime = Time.time + timeBetweenStashes;
            }
            RemoveCurrentBehaviour();
        }
        else
        {
            ResetAI();
        }
    }

    /// <summary>
    /// Moves one item per interval into the stash. Without a stash container, the target is dropped
    /// and the AI resets.
    /// </summary>
    protected void DropOffLoot()
    {
        if (stashContainer != null)
        {
            if (nextStashTime < Time.time)
            {
                nextStashTime = Time.time + timeBetweenStashes;
                AnimationEvent_LootStashed();
            }
        }
        else
        {
            RemoveCurrentTarget();
            ResetAI();
        }
    }

    /// <summary>
    /// Incoming targets are ignored while heading to a Final target or while the fear timer runs.
    /// TravelTo and WaitAt targets replace the whole list, and all other types are added to it.
    /// </summary>
    public override void ReceiveTarget(AITarget newTarget)
    {
        // Don't receive targets while trying to climb the dumbwaiter, only do this after
        if (currentTarget != null && currentTarget.myType == AITargetManager.AITargetType.Final)
        {
            return;
        }
        if (scaredHideTimer > 0) return;
        if (newTarget != null)
        {
            ReceiveTarget(newTarget, (newTarget.myType == AITargetManager.AITargetType.TravelTo || newTarget.myType == AITargetManager.AITargetType.WaitAt));
        }
    }

    /// <summary>
    /// Waits out any patrol pause, then drops the waypoint, clears the current target and re-thinks
    /// so the base class can pick the next waypoint.
    /// </summary>
    protected void ChooseNextWaypoint()
    {
        if (patrolPause && currentPatrolPauseTime > 0)
        {
            currentPatrolPauseTime -= Time.deltaTime;
        }
        else
        {
            if (debug) UnityEngine.Debug.Log("Choose new waypoint");
            RemoveCurrentTarget();
            currentTarget = null;
            ForceThink();
        }
    }

    /// <summary>
    /// Clearing happens before the null check, so a null target with clearTargets true leaves the
    /// refugee with no targets at all.
    /// </summary>
    public void ReceiveTarget(AITarget newTarget, bool clearTargets)
    {
        if (clearTargets)
        {
            currentTarget = null;
            targets.Clear();
        }
        if (newTarget != null)
        {
            base.ReceiveTarget(newTarget);
            ChooseTarget();
        }
    }

    /// <summary>
    /// Disabling this refugee's own AITarget component takes it out of target handling until Escape
    /// re-enables it.
    /// </summary>
    public void Capture()
    {
        if (myTarget != null)
        {
            myTarget.enabled = false;
        }
        captured = true;
        if (sendDialogEventOnCapture)
        {
            DialogManager.instance.StartStory("NPC_Captured", transform);
        }
    }

    public void Escape()
    {
        if (myTarget != null)
        {
            myTarget.enabled = true;
        }
        captured = false;
    }
    
    /// <summary>
    /// Does the same as hearing a rat, except that it always resets and re-thinks, even when
    /// already hiding.
    /// </summary>
    public void RatSeen(Rat_AI newRat)
    {
        scaredHideTimer = scaredHideTime;
        ResetAI();
        RemoveAllTargets();
        ForceThink();
    }

    /// <summary>
    /// A stun time of zero or less only logs. A positive time plays the hit sound, when it is set,
    /// and then tries to stun.
    /// </summary>
    public void GetHit(GameObject hittingObject, float stunTime)
    {
        Debug.Log("I GOT HIT BY A ROCK!", gameObject);
        if (stunTime > 0)
        {
            if (objectHitStunned != null)
            {
                MasterAudio.PlaySound3DAtTransformAndForget(objectHitStunned, transform);
            }
            GetStunned(stunTime);
        }
    }

    /// <summary>
    /// Hits during immunity are ignored. With stunTime 2 and stunImmunityDuration 2, the refugee is
    /// stunned for 2 seconds and immune for 4, so it can be stunned again 2 seconds after it
    /// recovers.
    /// </summary>
    protected void GetStunned(float stunTime)
    {
        if (stunImmunityTimeLeft <= 0)
        {
            this.stunTimeLeft = stunTime;
            stunImmunityTimeLeft = stunTime + stunImmunityDuration;
            ForceThink();
        }
    }

    /// <summary>
    /// Stops the agent where it stands before the hit animation plays. GetHit gets true whenever a
    /// stun is still pending.
    /// </summary>
    protected void StartStun()
    {
        SetNavMeshAgentDestination(transform.position);
        if (myNPCAnimation != null)
        {
            myNPCAnimation.GetHit((stunTimeLeft > 0));
        }
        RemoveCurrentBehaviour();
    }

    /// <summary>
    /// The stun flag on the animator is cleared only when the timer runs out here, and that same
    /// frame advances to endStun.
    /// </summary>
    protected void Stunned()
    {
        if (stunTimeLeft > 0)
        {
            stunTimeLeft -= Time.deltaTime;
            if (stunTimeLeft <= 0)
            {
                stunTimeLeft = 0;
                RemoveCurrentBehaviour();
                if (myNPCAnimation != null)
                {
                    myNPCAnimation.SetStunned(false);
                }
            }
        }
    }

    protected void RemoveTalkingAbility()
    {
        myDialogCollider.enabled = false;
        RemoveCurrentBehaviour();
    }

    protected void RestoreTalkingAbility()
    {
        myDialogCollider.enabled = true;
        RemoveCurrentBehaviour();
    }

    protected void EndStun()
    {
        RemoveCurrentBehaviour();
    }

    /// <summary>
    /// Reuses the general travel step, so reaching the player stops the agent and advances the
    /// queue like any non-TravelTo target.
    /// </summary>
    protected void FollowPlayer()
    {
        TravelToTarget();
    }

    public void StopFollowing()
    {

    }

    /// <summary>
    /// Defaults to targetReachedDistance and a line-of-sight check.
    /// </summary>
    private bool TravelToObject(Transform targetObject)
    {
        return TravelToObject(targetObject, targetReachedDistance, true);
    }

    private bool TravelToObject(Transform targetObject, bool useRaycast)
    {
        return TravelToObject(targetObject, targetReachedDistance, useRaycast);
    }

    /// <summary>
    /// The destination is reassigned only when the object has moved. In raycast mode it is set only
    /// when the closest hit is the object itself, so a blocked line leaves the old destination.
    /// Arrival is measured against the agent's destination, not the object. A null object counts as
    /// reached.
    /// </summary>
    private bool TravelToObject(Transform targetObject, float reachedDistance, bool useRaycast)
    {
        if (debug) { UnityEngine.Debug.Log("Refugee_AI.TravelToObject(" + targetObject.name + ")", this); }
        if (myNavMeshAgent != null)
        {
            if (targetObject != null)
            {
                if (targetObject.transform.position != myNavMeshAgent.destination)
                {
                    if (useRaycast)
                    {
                        if (hits == null)
                        {
                            hits = new RaycastHit[20];
                        }
                        Vector3 targetDirection = targetObject.transform.position - transform.position;
                        int numRay = Physics.RaycastNonAlloc(new Ray(transform.position, targetDirection), hits, visualRange, visibleLayers);
                        int index = FootStepManager.IndexOfClosestRaycastHit(base.transform.position, hits, numRay);
                        if (hits[index].collider.gameObject == targetObject.gameObject)
                        {
                            SetNavMeshAgentDestination(targetObject.transform.position);
                        }
                    }
                    else
                    {
                        SetNavMeshAgentDestination(targetObject.transform.position);
                    }
                }
                if (Vector3.Distance(transform.position, myNavMeshAgent.destination) < reachedDistance)
                {
                    DeactivateAgent();
                    return (true);
                }
                else
                {
                    ReactivateAgent();
                }
            }
            else
            {
                DeactivateAgent();
                return (true);
            }
        }
        return (false);
    }

    /// <summary>
    /// Counts only complete paths. A partial or invalid path, or an agent off the mesh, yields
    /// false.
    /// </summary>
    bool IsPathShorterThan(Vector3 targetPosition, float maxDistance)
    {

        NavMeshPath path = new NavMeshPath();
        if (myNavMeshAgent.isOnNavMesh)
        {
            myNavMeshAgent.CalculatePath(targetPosition, path);

            return path.status == NavMeshPathStatus.PathComplete && IsPathShorterThan(path, maxDistance);
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Sums the corner-to-corner segments and stops as soon as the limit is passed. For example,
    /// corners (0,0,0), (3,0,0), (3,4,0) give 3 then 7, so a limit of 5 fails at the second
    /// segment.
    /// </summary>
    bool IsPathShorterThan(NavMeshPath path, float maxDistance)
    {

        // if there are 0 or 1 corners, it should not happen if the path has status complete, but just in case
        if (path.corners.Length < 2)
        {
            return true;
        }



        // get the first path corner
        Vector3 previousCorner = path.corners[0];


        // initialiaze distance computation
        float distance = 0;


        // for each following path corners
        for (int i = 1; i < path.corners.Length; ++i)
        {
            // we retrieve next path corners
            Vector3 currentCorner = path.corners[i];

            // we add the distance to previous one to the total distance
            distance += Vector3.Distance(previousCorner, currentCorner);

            // current corner become previous one
            previousCorner = currentCorner;

            // if distance is already higher than what we search, no need to check any further, return
            if (distance > maxDistance)
            {
                UnityEngine.Debug.Log("Path distance: " + distance + ", Max distance: " + maxDistance);
                // early exit: path is higher than the expected distance
                return false;
            }
        }
        UnityEngine.Debug.Log("Path distance: " + distance + ", Max distance: " + maxDistance);
        return true;
    }

    /// <summary>
    /// Uses the static NavMesh query from the transform with the agent's area mask, so it works
    /// even while the agent is disabled. Incomplete paths count as infinitely long, which keeps
    /// those pools out of range.
    /// </summary>
    protected float PathLength(Vector3 targetPosition)
    {
        NavMeshPath path = new NavMeshPath();

        NavMesh.CalculatePath(this.transform.position, targetPosition, myNavMeshAgent.areaMask, path);

        if (path.status == NavMeshPathStatus.PathComplete)
        {
            return PathLength(path);
        }
        else
        {
            return Mathf.Infinity;
        }
    }

    /// <summary>
    /// Same segment sum without a limit. Fewer than two corners counts as zero length.
    /// </summary>
    float PathLength(NavMeshPath path)
    {

        // if there are 0 or 1 corners, it should not happen if the path has status complete, but just in case
        if (path.corners.Length < 2)
        {
            return (0f);
        }


        // get the first path corner
        Vector3 previousCorner = path.corners[0];


        // initialiaze distance computation
        float distance = 0;


        // for each following path corners
        for (int i = 1; i < path.corners.Length; ++i)
        {

            // we retrieve next path corners
            Vector3 currentCorner = path.corners[i];


            // we add the distance to previous one to the total distance
            distance += Vector3.Distance(previousCorner, currentCorner);


            // current corner become previous one
            previousCorner = currentCorner;
        }

        // at the end, we return the total distance
        return distance;
    }

    /// <summary>
    /// Picks the pool with the shortest path within maxHideMoveDistance. The strict comparison
    /// keeps the first of equally distant pools. When none qualifies, currentHidingSpotPool is left
    /// unchanged.
    /// </summary>
    protected virtual bool ChooseClosestInRangeHidePool()
    {
        float currentDistance = Mathf.Infinity;
        float tempDistance = 0;
        AIHidingSpotPool bestHidingSpot = null;
        foreach (AIHidingSpotPool spot in AITargetManager.instance.aiHidingSpotPools)
        {
            if (spot != null)
            {
                tempDistance = PathLength(spot.transform.position);
                if (tempDistance <= maxHideMoveDistance)
                {
                    if (currentDistance > tempDistance)
                    {
                        bestHidingSpot = spot;
                        currentDistance = tempDistance;
                    }
                }
            }
        }
        if (bestHidingSpot != null)
        {
            currentHidingSpotPool = bestHidingSpot;
            return (true);
        }
        return (false);
    }

    /// <summary>
    /// Swaps the moving agent for a carving obstacle so a stationary refugee blocks others. During
    /// timeline control the obstacle stays off.
    /// </summary>
    protected void DeactivateAgent()
    {
        if (debug) UnityEngine.Debug.Log("Refugee_AI.DeactivateAgent()", this);
        internalNavMeshAgentEnabled = false;
        if (!underTimelineControl)
        {
            myNavMeshObstacle.enabled = true;
        }
    }

    /// <summary>
    /// Search radius for finding the NavMesh again. It grows by 0.05 after each failed try, so
    /// after four misses it is 0.3, and it returns to 0.1 once the agent is back on.
    /// </summary>
    float reactivateSampleMaxDistance = 0.1f;
    /// <summary>
    /// The obstacle is switched off before sampling so it cannot carve the spot being sampled. The
    /// agent is only re-enabled over a sampled NavMesh point, and the return value is the agent's
    /// enabled flag as read afterwards.
    /// </summary>
    protected bool ReactivateAgent()
    {
        if (debug) UnityEngine.Debug.Log("Refugee_AI.ReactivateAgent()", this);
        if (!myNavMeshAgent.enabled)
        {
            myNavMeshObstacle.enabled = false;
            NavMeshHit hit;
            NavMesh.SamplePosition(transform.position, out hit, reactivateSampleMaxDistance, NavMesh.AllAreas);
            if (hit.hit)
            {
                reactivateSampleMaxDistance = 0.1f;
                internalNavMeshAgentEnabled = true;
            }
            else
            {
                reactivateSampleMaxDistance += 0.05f;
            }
        }
        return (myNavMeshAgent.enabled);
    }

    /// <summary>
    /// Completing a link is only valid while the agent is on the mesh. Otherwise the link data is
    /// kept.
    /// </summary>
    protected void EndNavmeshLink()
    {
        if (myNavMeshAgent != null && myNavMeshAgent.isOnNavMesh)
        {
            myNavMeshAgent.CompleteOffMeshLink();
            myLinkData = null;
        }
    }

    /// <summary>
    /// Lets the agent cross the link itself, then turns auto traversal back off so later links
    /// still come back to Update's dispatch.
    /// </summary>
    IEnumerator Walk(OffMeshLinkData linkData)
    {
        myNavMeshAgent.autoTraverseOffMeshLink = true;
        yield return new WaitUntil(() => !myNavMeshAgent.isOnOffMeshLink);
        myNavMeshAgent.autoTraverseOffMeshLink = false;
        currentMovementCoroutine = null;
        yield break;
    }

    /// <summary>
    /// Mice and Mila stoats jump with root motion: physics is switched off, the root is matched to
    /// the link end between the later of 0.07 and the current normalized time and 0.55 of the clip,
    /// and everything is restored once the jump state ends. Other races slide along a straight
    /// line. The facing keeps only the yaw toward the link end.
    /// </summary>
    IEnumerator Jump(OffMeshLinkData linkData)
    {
        if (debug) { UnityEngine.Debug.Log("Refugee_AI.WoodlanderJump(OffMeshLinkData(" + (linkData.valid ? "valid" : "invalid") + "))", this); }
        if (myAnimator != null && myNavMeshAgent != null && myRigidbody != null)
        {
            if (aIRace == AIEnum.AIRace.Mouse || aIRace == AIEnum.AIRace.Stoat_Mila)
            {
                internalNavMeshAgentEnabled = false;
                myRigidbody.constraints = RigidbodyConstraints.None;
                myRigidbody.useGravity = false;
                if (myCollider != null)
                {
                    myCollider.isTrigger = true;
                }

                bool prevARM = myAnimator.applyRootMotion;
                myNPCAnimation.applyRootMotion = true;
                myAnimator.SetTrigger("RefugeeJump");
                Quaternion targetRotation = Quaternion.LookRotation((linkData.endPos - transform.position));
                Vector3 tempRotation = targetRotation.eulerAngles;
                tempRotation.x = 0;
                tempRotation.z = 0;
                targetRotation.eulerAngles = tempRotation;
                var layerindex = 0;
                yield return new WaitUntil(() => myAnimator.GetCurrentAnimatorStateInfo(layerindex).IsName("Refugee Jump"));

                myAnimator.MatchTarget(linkData.endPos, targetRotation, AvatarTarget.Root, new MatchTargetWeightMask(Vector3.one, 1), Mathf.Max(0.07f, myAnimator.GetCurrentAnimatorStateInfo(layerindex).normalizedTime), 0.55f);
                if (debug)
                {
                    UnityEngine.Debug.Log("Jumping now! Current percent complete: " + myAnimator.GetCurrentAnimatorStateInfo(layerindex).normalizedTime);
                    UnityEngine.Debug.DrawLine(transform.position, linkData.startPos, Color.red, 5);
                }
                yield return new WaitWhile(() => myAnimator.GetCurrentAnimatorStateInfo(layerindex).IsName("Refugee Jump"));
                if (debug)
                {
                    UnityEngine.Debug.Log("Finished jump! Current percent complete: " + myAnimator.GetCurrentAnimatorStateInfo(layerindex).normalizedTime);
                    UnityEngine.Debug.DrawLine(transform.position, linkData.startPos, Color.red, 5);
                }
                myAnimator.InterruptMatchTarget(false);
                myNPCAnimation.applyRootMotion = prevARM;
                if (myCollider != null)
                {
                    myCollider.isTrigger = false;
                }

                // Freezing every axis leaves all movement to the agent once it is re-enabled, so
                // the rigidbody does not drift after the jump.
                myRigidbody.constraints = (RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ);
                myRigidbody.useGravity = true;
                internalNavMeshAgentEnabled = true;
                EndNavmeshLink();
                myNavMeshObstacle.enabled = false;
            }
            else
            {
                Quaternion targetRotation = Quaternion.LookRotation((linkData.endPos - transform.position));
                Vector3 tempRotation = targetRotation.eulerAngles;
                tempRotation.x = 0;
                tempRotation.z = 0;
                targetRotation.eulerAngles = tempRotation;

                float elapsedTime = 0.0f;
                // Progress grows by frame time divided by the link length, so the slide moves at
                // about one unit per second. A 5 unit link takes about 5 seconds. A zero-length
                // link divides by zero, giving infinity, which ends the loop after one frame.
                while (elapsedTime < 1)
                {
                    yield return new WaitForEndOfFrame();
                    transform.rotation = targetRotation;
                    transform.position = Vector3.Lerp(linkData.startPos, linkData.endPos, elapsedTime);

                    elapsedTime += Time.deltaTime / (Vector3.Distance(linkData.startPos, linkData.endPos));
                }
                EndNavmeshLink();
            }
        }
        currentMovementCoroutine = null;
    }


    /// <summary>
    /// A mouse climbs in two matched phases. First it slides horizontally onto the start point over
    /// 0.2 of the clip, waiting for that match to begin and then to end. Then it matches fully to
    /// the link end by 0.8 of the clip. Moles hand the link to a timeline binding, and other races
    /// slide in a straight line.
    /// </summary>
    IEnumerator ClimbUp(OffMeshLinkData linkData)
    {
        if (debug) { UnityEngine.Debug.Log("Refugee_AI.ClimbUp(OffMeshLinkData(" + (linkData.valid ? "valid" : "invalid") + "))", this); }
        if (myAnimator != null && myNavMeshAgent != null && myRigidbody != null)
        {
            if (aIRace == AIEnum.AIRace.Mouse)
            {
                internalNavMeshAgentEnabled = false;
                myRigidbody.constraints = RigidbodyConstraints.None;
                if (myCollider != null)
                {
                    myCollider.isTrigger = true;
                }

                bool prevARM = myAnimator.applyRootMotion;
                myNPCAnimation.applyRootMotion = true;
                myAnimator.SetFloat("ClimbHeight", 1);
                myAnimator.SetTrigger("ClimbUp");
                Quaternion targetRotation = Quaternion.LookRotation((linkData.endPos - transform.position));
                Vector3 tempRotation = targetRotation.eulerAngles;
                tempRotation.x = 0;
                tempRotation.z = 0;
                targetRotation.eulerAngles = tempRotation;

                yield return new WaitUntil(() => myAnimator.GetCurrentAnimatorStateInfo(0).IsName("Climb_On_Crate"));

                if (debug)
                {
                    UnityEngine.Debug.Log("Climbing now! Current percent complete: " + myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime);
                    UnityEngine.Debug.DrawLine(transform.position, linkData.startPos, Color.red, 5);
                }

                myAnimator.MatchTarget(linkData.startPos, targetRotation, AvatarTarget.Root,
                                    new MatchTargetWeightMask(new Vector3(1, 0, 1), 1),
                                    myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime,
                                    myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime + 0.2f);

                if (debug)
                {
                    UnityEngine.Debug.Log("Matching target! Current percent complete: " + myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime);
                    UnityEngine.Debug.DrawLine(transform.position, linkData.startPos, Color.red, 5);
                }

                yield return new WaitUntil(() => myAnimator.isMatchingTarget);
                yield return new WaitWhile(() => myAnimator.isMatchingTarget);

                myAnimator.MatchTarget(
                                    linkData.endPos,
                                    targetRotation,
                                    AvatarTarget.Root,
                                    new MatchTargetWeightMask(Vector3.one, 1),
                                    myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime,
                                    0.8f);
                if (debug)
                {
                    UnityEngine.Debug.Log("Finished climb! Current percent complete: " + myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime);
                    UnityEngine.Debug.DrawLine(transform.position, linkData.endPos, Color.red, 5);
                }

                yield return new WaitWhile(() => myAnimator.GetCurrentAnimatorStateInfo(0).IsName("Climb_On_Crate")
                                        );
                myAnimator.InterruptMatchTarget(false);
                myNPCAnimation.applyRootMotion = prevARM;
                if (myCollider != null)
                {
                    myCollider.isTrigger = false;
                }

                myRigidbody.constraints = (RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ);
                internalNavMeshAgentEnabled = true;
                EndNavmeshLink();
                myNavMeshObstacle.enabled = false;
            }
            else if (aIRace == AIEnum.AIRace.Mole)
            {
                internalNavMeshAgentEnabled = false;
                StartTimelineNavMeshLink(linkData);
            }
            else
            {
                Quaternion targetRotation = Quaternion.LookRotation((linkData.endPos - transform.position));
                Vector3 tempRotation = targetRotation.eulerAngles;
                tempRotation.x = 0;
                tempRotation.z = 0;
                targetRotation.eulerAngles = tempRotation;

                float elapsedTime = 0.0f;
                while (elapsedTime < 1)
                {
                    yield return new WaitForEndOfFrame();
                    transform.rotation = targetRotation;
                    transform.position = Vector3.Lerp(linkData.startPos, linkData.endPos, elapsedTime);
                    elapsedTime += Time.deltaTime / (Vector3.Distance(linkData.startPos, linkData.endPos));
                }
                EndNavmeshLink();
            }
        }
        currentMovementCoroutine = null;
        yield return null;
    }

    /// <summary>
    /// Mirrors ClimbUp, but the facing is turned 180 degrees from the link end, so the refugee
    /// descends facing back up the climb. Gravity is also switched off during the animated climb
    /// and restored afterwards.
    /// </summary>
    IEnumerator ClimbDown(OffMeshLinkData linkData)
    {
        if (debug) { UnityEngine.Debug.Log("Refugee_AI.ClimbDown(OffMeshLinkData(" + (linkData.valid ? "valid" : "invalid") + "))", this); }
        if (myAnimator != null && myNavMeshAgent != null && myRigidbody != null)
        {
            if (aIRace == AIEnum.AIRace.Mouse)
            {
                internalNavMeshAgentEnabled = false;

                myRigidbody.constraints = RigidbodyConstraints.None;
                myRigidbody.useGravity = false;

                if (myCollider != null)
                {
                    myCollider.isTrigger = true;
                }

                bool prevARM = myAnimator.applyRootMotion;
                myNPCAnimation.applyRootMotion = true;
                myAnimator.SetTrigger("ClimbDown");
                Quaternion targetRotation = Quaternion.LookRotation((linkData.endPos - transform.position));
                Vector3 tempRotation = targetRotation.eulerAngles;
                tempRotation.x = 0;
                tempRotation.y += 180;
                tempRotation.z = 0;
                targetRotation.eulerAngles = tempRotation;
                yield return new WaitUntil(() => myAnimator.GetCurrentAnimatorStateInfo(0).IsName("Climb_Down"));

                if (debug)
                {
                    UnityEngine.Debug.Log("Climbing now! Current percent complete: " + myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime);
                    UnityEngine.Debug.DrawLine(transform.position, linkData.startPos, Color.red, 5);
                }
                myAnimator.MatchTarget(linkData.startPos, targetRotation, AvatarTarget.Root,
                                    new MatchTargetWeightMask(new Vector3(1, 0, 1), 1),
                                    myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime,
                                    myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime + 0.2f);
                if (debug)
                {
                    UnityEngine.Debug.Log("Matching target! Current percent complete: " + myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime);
                    UnityEngine.Debug.DrawLine(transform.position, linkData.startPos, Color.red, 5);
                }

                yield return new WaitUntil(() => myAnimator.isMatchingTarget);
                yield return new WaitWhile(() => myAnimator.isMatchingTarget);

                myAnimator.MatchTarget(
                                    linkData.endPos,
                                    targetRotation,
                                    AvatarTarget.Root,
                                    new MatchTargetWeightMask(Vector3.one, 1),
                                    myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime,
                                    0.8f);
                if (debug)
                {
                    UnityEngine.Debug.Log("Finished climb! Current percent complete: " + myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime);
                    UnityEngine.Debug.DrawLine(transform.position, linkData.endPos, Color.red, 5);
                }

                yield return new WaitWhile(() => myAnimator.GetCurrentAnimatorStateInfo(0).IsName("Climb_Down")
                                        );

                myAnimator.InterruptMatchTarget(false);
                myNPCAnimation.applyRootMotion = prevARM;
                if (myCollider != null)
                {
                    myCollider.isTrigger = false;
                }

                myRigidbody.constraints = (RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ);
                myRigidbody.useGravity = true;

                internalNavMeshAgentEnabled = true;
                EndNavmeshLink();
                myNavMeshObstacle.enabled = false;
            }
            else
            {
                Quaternion targetRotation = Quaternion.LookRotation((linkData.endPos - transform.position));

                Vector3 tempRotation = targetRotation.eulerAngles;
                tempRotation.x = 0;
                tempRotation.y += 180;
                tempRotation.z = 0;
                targetRotation.eulerAngles = tempRotation;
                float elapsedTime = 0.0f;
                while (elapsedTime < 1)
                {
                    yield return new WaitForEndOfFrame();
                    transform.rotation = targetRotation;
                    transform.position = Vector3.Lerp(linkData.startPos, linkData.endPos, elapsedTime);
                    elapsedTime += Time.deltaTime / (Vector3.Distance(linkData.startPos, linkData.endPos));
                }
                EndNavmeshLink();
            }
        }
        currentMovementCoroutine = null;
        yield return null;
    }

    /// <summary>
    /// The refugee enters with root motion and matches the start by 0.3 of the Enter clip, then
    /// waits until SqueezeholeTeleport clears waitingToWarp. With a link component, it is then
    /// placed 2 units behind the end transform along that transform's forward axis, facing the link
    /// end. Once the Exit state has been entered and left, it matches the end point and restores
    /// physics.
    /// </summary>
    IEnumerator SqueezeHole(OffMeshLinkData linkData)
    {
        if (debug) { UnityEngine.Debug.Log("Refugee_AI.Squeeze(OffMeshLinkData(" + (linkData.valid ? "valid" : "invalid") + "))", this); }

        if (myAnimator != null && myNavMeshAgent != null && myRigidbody != null)
        {
            internalNavMeshAgentEnabled = false;
            myRigidbody.constraints = RigidbodyConstraints.None;
            if (myCollider != null)
            {
                myCollider.isTrigger = true;
            }

            bool prevARM = myAnimator.applyRootMotion;
            myNPCAnimation.applyRootMotion = true;
            myAnimator.SetBool("InSqueezehole", true);
            waitingToWarp = true;

            Quaternion targetRotation;
            if (linkData.offMeshLink != null)
            {
                targetRotation = linkData.offMeshLink.startTransform.rotation;
            }
            else
            {
                targetRotation = Quaternion.LookRotation((linkData.endPos - transform.position));
            }
            Vector3 tempRotation = targetRotation.eulerAngles;
            tempRotation.x = 0;
            tempRotation.z = 0;
            targetRotation.eulerAngles = tempRotation;

            if (debug)
            {
                UnityEngine.Debug.Log("Matching target! Current percent complete: " + myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime);
                UnityEngine.Debug.DrawLine(transform.position, linkData.startPos, Color.red, 5);
            }
            yield return new WaitUntil(() => myAnimator.GetCurrentAnimatorStateInfo(0).IsName("Enter"));

            myAnimator.MatchTarget(linkData.startPos, targetRotation, AvatarTarget.Root,
                                new MatchTargetWeightMask(Vector3.one, 1),
                                myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime,
                                0.3f);
            if (debug)
            {
                UnityEngine.Debug.Log("Climbing through squeezehole now! Current percent complete: " + myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime);
                UnityEngine.Debug.DrawLine(transform.position, linkData.startPos, Color.red, 5);
            }

            // Without the SqueezeholeTeleport call, this wait never ends and the traversal slot
            // stays taken. ExternalForceOffNavMeshLink can stop it.
            yield return new WaitWhile(() => waitingToWarp);

            if (debug) { UnityEngine.Debug.Log("Warping to other squeezehole end now! Current percent complete: " + myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime); }
            if (linkData.offMeshLink != null)
            {
                transform.position = linkData.offMeshLink.endTransform.position - (linkData.offMeshLink.endTransform.forward * 2);
                targetRotation = Quaternion.LookRotation((linkData.endPos - transform.position));
                tempRotation = targetRotation.eulerAngles;
                tempRotation.x = 0;
                tempRotation.z = 0;
                transform.eulerAngles = tempRotation;
            }
            else
            {
                targetRotation = Quaternion.LookRotation((linkData.endPos - transform.position));
            }

            tempRotation = targetRotation.eulerAngles;
            tempRotation.x = 0;
            tempRotation.z = 0;
            targetRotation.eulerAngles = tempRotation;
            yield return new WaitUntil(() => myAnimator.GetCurrentAnimatorStateInfo(0).IsName("Exit"));
            yield return new WaitWhile(() => myAnimator.GetCurrentAnimatorStateInfo(0).IsName("Exit")
                                    );
            myAnimator.MatchTarget(
                                linkData.endPos,
                                targetRotation,
                                AvatarTarget.Root,
                                new MatchTargetWeightMask(Vector3.one, 1),
                                myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime,
                                0.8f);

            if (debug)
            {
                UnityEngine.Debug.Log("Finished climbing through squeezehole! Current percent complete: " + myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime);
                UnityEngine.Debug.DrawLine(transform.position, linkData.startPos, Color.red, 5);
            }

            myAnimator.InterruptMatchTarget(false);
            myNPCAnimation.applyRootMotion = prevARM;
            if (myCollider != null)
            {
                myCollider.isTrigger = false;
            }

            myRigidbody.constraints = (RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ);
            internalNavMeshAgentEnabled = true;
            EndNavmeshLink();
            myNavMeshObstacle.enabled = false;
        }
        currentMovementCoroutine = null;
    }

    /// <summary>
    /// Faces along the link and matches the root to one unit short of the end by half of the clip.
    /// For example, start (0,0,0) and end (4,0,0) give (3,0,0).
    /// </summary>
    IEnumerator SqueezeUnder(OffMeshLinkData linkData)
    {
        if (debug) { UnityEngine.Debug.Log("Refugee_AI.SqueezeUnder(OffMeshLinkData(" + (linkData.valid ? "valid" : "invalid") + "))", this); }
        if (myAnimator != null && myNavMeshAgent != null && myRigidbody != null)
        {
            InternalNavMeshBools(false, false, false);
            myRigidbody.constraints = RigidbodyConstraints.None;
            if (myCollider != null)
            {
                myCollider.isTrigger = true;
            }
            bool prevARM = myAnimator.applyRootMotion;
            myNPCAnimation.applyRootMotion = true;
            myAnimator.SetTrigger("SqueezeThrough");

            Quaternion targetRotation = Quaternion.LookRotation(linkData.endPos - linkData.startPos);
            Vector3 tempRotation = targetRotation.eulerAngles;
            tempRotation.x = 0;
            tempRotation.z = 0;
            targetRotation.eulerAngles = tempRotation;

            var layerindex = 0;
            if (debug)
            {
                UnityEngine.Debug.Log("Matching target! Current normalized time: " + myAnimator.GetCurrentAnimatorStateInfo(layerindex).normalizedTime);
                UnityEngine.Debug.DrawLine(transform.position, linkData.startPos, Color.red, 5);
            }
            yield return new WaitUntil(() => myAnimator.GetCurrentAnimatorStateInfo(layerindex).IsName("SqueezeThrough"));

            myAnimator.MatchTarget(linkData.endPos - ((linkData.endPos - linkData.startPos).normalized), targetRotation, AvatarTarget.Root, new MatchTargetWeightMask(Vector3.one, 1), myAnimator.GetCurrentAnimatorStateInfo(layerindex).normalizedTime, 0.5f);
            if (debug)
            {
                UnityEngine.Debug.Log("Jumping now! Current percent complete: " + myAnimator.GetCurrentAnimatorStateInfo(layerindex).normalizedTime);
                UnityEngine.Debug.DrawLine(transform.position, linkData.startPos, Color.red, 5);
            }
            yield return new WaitWhile(() => myAnimator.GetCurrentAnimatorStateInfo(layerindex).IsName("SqueezeThrough"));
            if (debug)
            {
                UnityEngine.Debug.Log("Finished jump! Current percent complete: " + myAnimator.GetCurrentAnimatorStateInfo(layerindex).normalizedTime);
                UnityEngine.Debug.DrawLine(transform.position, linkData.startPos, Color.red, 5);
            }
            myAnimator.InterruptMatchTarget(false);
            myNPCAnimation.applyRootMotion = prevARM;
            if (myCollider != null)
            {
                myCollider.isTrigger = false;
            }
            myRigidbody.constraints = (RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ);

            EndNavmeshLink();
            InternalNavMeshBools(true, true, true);
        }
        currentMovementCoroutine = null;
    }

    public MoleDigInfo currentDigInfo
    {
        get
        {
            return (thisDigInfo);
        }
    }

    /// <summary>
    /// MoleSqueeze sets Enter and Exit and then waits for the stage to change. Inside this class
    /// the only other writes are Start and ExternalForceOffNavMeshLink, which both set Out.
    /// </summary>
    public enum DigStages
    {
        Enter,
        Traveling,
        Exit,
        Out
    }

    public DigStages currentDigStage;
    private MoleDigInfo thisDigInfo;

    /// <summary>
    /// Only moles burrow. Any other race just clears the traversal slot. A link without a
    /// MoleDigInfo is completed at once. Otherwise the refugee rides the info's dolly cart from
    /// this end to the exit end, with the burrow animation, or a one-unit sink and rise when there
    /// is no animation script.
    /// </summary>
    IEnumerator MoleSqueeze(OffMeshLinkData linkData)
    {
        if (aIRace == AIEnum.AIRace.Mole)
        {
            thisDigInfo = (linkData.offMeshLink != null) ? linkData.offMeshLink.GetComponent<MoleDigInfo>() : null;
            if (thisDigInfo == null)
            {
                EndNavmeshLink();
                currentMovementCoroutine = null;
                yield break;
            }

            if (thisDigInfo != null)
            {
                // The cart positions are stored as fractions of the path, so they are scaled by
                // the path length. For example, a start fraction of 1 on a 20-unit path places the
                // cart at 20.
                thisDigInfo.myCart.m_Position = thisDigInfo.cartStartingPosition * thisDigInfo.myPath.PathLength;
            }

            // Saved so the refugee can be detached from the cart and put back under its original
            // parent.
            prevParent = this.transform.parent;

            if (myNavMeshAgent != null)
            {
                float elapsedTime = 0.0f;
                yield return new WaitForEndOfFrame();
                yield return null;

                transform.SetParent(thisDigInfo.myCart.transform, true);

                if (myAnimationScript != null)
                {
                    this.currentDigStage = DigStages.Enter;


                    ((NPCMoleAnimation)myAnimationScript).EnterBurrow(thisDigInfo.myDigType);
                    yield return new WaitWhile(() => this.currentDigStage == DigStages.Enter);
                }
                else
                {
                    while (elapsedTime < 1)
                    {
                        yield return new WaitForEndOfFrame();
                        transform.position = Vector3.Lerp(linkData.startPos, linkData.startPos + Vector3.down, elapsedTime);
                        elapsedTime += Time.deltaTime;
                    }
                }

                // A cart starting above zero runs backward at negative digSpeed and finishes once
                // its position drops to the exit fraction times the path length. A cart starting
                // at zero runs forward and finishes once it reaches that point. For example, start
                // 1 and exit 0 on a 20-unit path finish when the position reaches 0.
                if (thisDigInfo != null && thisDigInfo.myCart != null)
                {
                    if (thisDigInfo.cartStartingPosition > 0)
                    {
                        thisDigInfo.myCart.m_Speed = -digSpeed;
                    }
                    else
                    {
                        thisDigInfo.myCart.m_Speed = digSpeed;
                    }

                    bool isCartFinished = false;
                    while (!isCartFinished)
                    {
                        yield return new WaitForEndOfFrame();
                        if (thisDigInfo.cartStartingPosition > 0)
                        {
                            isCartFinished = thisDigInfo.exitInfo.cartStartingPosition * thisDigInfo.myPath.PathLength >= thisDigInfo.myCart.m_Position;
                        }
                        else
                        {
                            isCartFinished = thisDigInfo.exitInfo.cartStartingPosition * thisDigInfo.myPath.PathLength <= thisDigInfo.myCart.m_Position;
                        }
                        yield return null;
                    }
                    transform.SetParent(prevParent);
                }


                elapsedTime = 0;
                if (myAnimationScript != null)
                {
                    this.currentDigStage = DigStages.Exit;

                    ((NPCMoleAnimation)myAnimationScript).ExitBurrow(thisDigInfo.exitInfo.myDigType);

                    while (this.currentDigStage == DigStages.Exit)
                    {
                        yield return new WaitForEndOfFrame();
                        yield return null;
                    }
                    transform.SetParent(prevParent);
                }
                else
                {
                    transform.position = linkData.endPos + Vector3.down;
                    while (elapsedTime < 1)
                    {
                        yield return new WaitForEndOfFrame();
                        transform.position = Vector3.Lerp(linkData.endPos + Vector3.down, linkData.endPos, elapsedTime);
                        elapsedTime += Time.deltaTime;
                    }
                }


                EndNavmeshLink();
            }
            else
            {
                transform.position = linkData.endPos;
            }
            thisDigInfo = null;
        }

        currentMovementCoroutine = null;
    }

    /// <summary>
    /// Teleports the agent straight to the link end and completes the link without any animation.
    /// </summary>
    IEnumerator Warp(OffMeshLinkData linkData)
    {
        if (debug) { UnityEngine.Debug.Log("Refugee_AI.Warp(OffMeshLinkData(" + (linkData.valid ? "valid" : "invalid") + "))", this); }
        if (myNavMeshAgent != null)
        {
            myNavMeshAgent.Warp(linkData.endPos);
            EndNavmeshLink();
        }
        currentMovementCoroutine = null;
        yield break;
    }

    /// <summary>
    /// Same two-phase matched climb as the mouse ClimbUp, with climb height 2 and the medium
    /// scramble state. Root motion is switched off at the end instead of being restored to its
    /// earlier value.
    /// </summary>
    IEnumerator WoodlanderScramble(OffMeshLinkData linkData)
    {
        if (debug) { UnityEngine.Debug.Log("Refugee_AI.WoodlanderScramble(OffMeshLinkData(" + (linkData.valid ? "valid" : "invalid") + "))", this); }

        if (myAnimator != null && myNavMeshAgent != null && myRigidbody != null && myNPCAnimation != null)
        {
            internalNavMeshAgentEnabled = false;
            myRigidbody.constraints = RigidbodyConstraints.None;
            if (myCollider != null)
            {
                myCollider.isTrigger = true;
            }

            bool prevARM = myAnimator.applyRootMotion;
            myNPCAnimation.applyRootMotion = true;
            myAnimator.SetFloat("ClimbHeight", 2);
            myAnimator.SetTrigger("ClimbUp");
            Quaternion targetRotation = Quaternion.LookRotation((linkData.endPos - transform.position));
            Vector3 tempRotation = targetRotation.eulerAngles;
            tempRotation.x = 0;
            tempRotation.z = 0;
            targetRotation.eulerAngles = tempRotation;

            yield return new WaitUntil(() => myAnimator.GetCurrentAnimatorStateInfo(0).IsName("Mouse_Scramble_Medium"));

            if (debug)
            {
                UnityEngine.Debug.Log("Climbing now! Current percent complete: " + myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime);
                UnityEngine.Debug.DrawLine(transform.position, linkData.startPos, Color.red, 5);
            }
            myAnimator.MatchTarget(linkData.startPos, targetRotation, AvatarTarget.Root,
                                    new MatchTargetWeightMask(new Vector3(1, 0, 1), 1),
                                    myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime,
                                    myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime + 0.2f);

            if (debug)
            {
                UnityEngine.Debug.Log("Matching target! Current percent complete: " + myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime);
                UnityEngine.Debug.DrawLine(transform.position, linkData.startPos, Color.red, 5);
            }
            yield return new WaitUntil(() => myAnimator.isMatchingTarget);
            yield return new WaitWhile(() => myAnimator.isMatchingTarget);

            myAnimator.MatchTarget(
                                linkData.endPos,
                                targetRotation,
                                AvatarTarget.Root,
                                new MatchTargetWeightMask(Vector3.one, 1),
                                myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime,
                                0.8f);

            if (debug)
            {
                UnityEngine.Debug.Log("Finished climb! Current percent complete: " + myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime);
                UnityEngine.Debug.DrawLine(transform.position, linkData.endPos, Color.red, 5);
            }
            yield return new WaitWhile(() => myAnimator.GetCurrentAnimatorStateInfo(0).IsName("Mouse_Scramble_Medium")
                                    );
            myAnimator.InterruptMatchTarget(false);
            myNPCAnimation.applyRootMotion = false;
            if (myCollider != null)
            {
                myCollider.isTrigger = false;
            }

            myRigidbody.constraints = (RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ);
            internalNavMeshAgentEnabled = true;
            EndNavmeshLink();
            myNavMeshObstacle.enabled = false;
        }
        currentMovementCoroutine = null;
        yield return null;
    }

    /// <summary>
    /// Same matched climb as WoodlanderScramble, with climb height 4 and the high scramble state,
    /// and it restores the earlier root motion setting afterwards.
    /// </summary>
    IEnumerator ScoutScramble(OffMeshLinkData linkData)
    {
        if (debug) { UnityEngine.Debug.Log("Refugee_AI.ScoutScramble(OffMeshLinkData(" + (linkData.valid ? "valid" : "invalid") + "))", this); }
        if (myAnimator != null && myNavMeshAgent != null && myRigidbody != null)
        {
            internalNavMeshAgentEnabled = false;
            myRigidbody.constraints = RigidbodyConstraints.None;
            if (myCollider != null)
            {
                myCollider.isTrigger = true;
            }

            bool prevARM = myAnimator.applyRootMotion;
            myNPCAnimation.applyRootMotion = true;
            myAnimator.SetFloat("ClimbHeight", 4);
            myAnimator.SetTrigger("ClimbUp");
            Quaternion targetRotation = Quaternion.LookRotation((linkData.endPos - transform.position));
            Vector3 tempRotation = targetRotation.eulerAngles;
            tempRotation.x = 0;
            tempRotation.z = 0;
            targetRotation.eulerAngles = tempRotation;

            yield return new WaitUntil(() => myAnimator.GetCurrentAnimatorStateInfo(0).IsName("Mouse_Scramble_High")
                                    );

            if (debug)
            {
                UnityEngine.Debug.Log("Climbing now! Current percent complete: " + myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime);
                UnityEngine.Debug.DrawLine(transform.position, linkData.startPos, Color.red, 5);
            }
            myAnimator.MatchTarget(linkData.startPos, targetRotation, AvatarTarget.Root,
                                    new MatchTargetWeightMask(new Vector3(1, 0, 1), 1),
                                    myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime,
                                    myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime + 0.2f);

            if (debug)
            {
                UnityEngine.Debug.Log("Matching target! Current percent complete: " + myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime);
                UnityEngine.Debug.DrawLine(transform.position, linkData.startPos, Color.red, 5);
            }
            yield return new WaitUntil(() => myAnimator.isMatchingTarget);
            yield return new WaitWhile(() => myAnimator.isMatchingTarget);

            myAnimator.MatchTarget(
                                linkData.endPos,
                                targetRotation,
                                AvatarTarget.Root,
                                new MatchTargetWeightMask(Vector3.one, 1),
                                myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime,
                                0.8f);
            if (debug)
            {
                UnityEngine.Debug.Log("Finished climb! Current percent complete: " + myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime);
                UnityEngine.Debug.DrawLine(transform.position, linkData.endPos, Color.red, 5);
            }
            yield return new WaitWhile(() => myAnimator.GetCurrentAnimatorStateInfo(0).IsName("Mouse_Scramble_High")
                                    );
            myAnimator.InterruptMatchTarget(false);
            myNPCAnimation.applyRootMotion = prevARM;
            if (myCollider != null)
            {
                myCollider.isTrigger = false;
            }


            myRigidbody.constraints = (RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ);
            internalNavMeshAgentEnabled = true;
            EndNavmeshLink();
            myNavMeshObstacle.enabled = false;
        }
        currentMovementCoroutine = null;
        yield return null;
    }

    /// <summary>
    /// Prefers handing the link to a dolly track, which ExternalFinishDollyTrackNavLink later
    /// completes. Otherwise the refugee slides along the link, facing the link's right axis, which
    /// is negated for legacy OffMeshLinks, with the sidling animator flag held on for the whole
    /// slide.
    /// </summary>
    IEnumerator Sidle(OffMeshLinkData linkData)
    {
        if (debug) { UnityEngine.Debug.Log("Refugee_AI.Sidle(OffMeshLinkData(" + (linkData.valid ? "valid" : "invalid") + "))", this); }
        bool trackedLink = StartDollyTrackNavLink(linkData, myNavMeshAgent.navMeshOwner as NavMeshLink);

        if (!trackedLink && myNavMeshAgent != null)
        {
            Vector3 newRight = Vector3.zero;
            if (myNavMeshAgent.navMeshOwner is OffMeshLink)
            {
                newRight = -((OffMeshLink)myNavMeshAgent.navMeshOwner).transform.right;
            }
            else if (myNavMeshAgent.navMeshOwner is NavMeshLink)
            {
                newRight = ((NavMeshLink)myNavMeshAgent.navMeshOwner).transform.right;
            }
            Quaternion targetRotation = Quaternion.LookRotation(newRight);

            Vector3 tempRotation = targetRotation.eulerAngles;
            tempRotation.x = 0;
            tempRotation.z = 0;
            targetRotation.eulerAngles = tempRotation;

            myAnimator.SetBool("Sidling", true);

            float elapsedTime = 0.0f;
            while (elapsedTime < 1)
            {
                yield return new WaitForEndOfFrame();
                transform.rotation = targetRotation;
                transform.position = Vector3.Lerp(linkData.startPos, linkData.endPos, elapsedTime);

                elapsedTime += Time.deltaTime / (Vector3.Distance(linkData.startPos, linkData.endPos));
            }
            myAnimator.SetBool("Sidling", false);
            EndNavmeshLink();
        }
        if (debug) UnityEngine.Debug.Log("End of the Sidle coroutine, set the coroutine to null", this);
        currentMovementCoroutine = null;
        yield return null;
    }

    /// <summary>
    /// Parent saved before mole, dolly or timeline traversals reparent the refugee. Every finishing
    /// path restores it.
    /// </summary>
    private Transform prevParent;

    private DollyTrackNavLink myDollyTrackNavLink;

    /// <summary>
    /// A handoff needs a NavMeshLink carrying a DollyTrackNavLink, one of the four animated races,
    /// and an NPCAnimation. Returns true only when the track was started, so Sidle skips its own
    /// slide.
    /// </summary>
    private bool StartDollyTrackNavLink(OffMeshLinkData linkData, NavMeshLink actualLink)
    {
        bool rtnVal = false;
        if (debug) UnityEngine.Debug.Log("Is link null?" + actualLink, this);
        if (actualLink != null)
        {
            if (aIRace == AIEnum.AIRace.Mole || aIRace == AIEnum.AIRace.Mouse || aIRace == AIEnum.AIRace.Stoat || aIRace == AIEnum.AIRace.Stoat_Mila)
            {
                myDollyTrackNavLink = actualLink.GetComponent<DollyTrackNavLink>();
                if (myDollyTrackNavLink != null)
                {
                    if (myNPCAnimation != null)
                    {
                        InternalNavMeshBools(false, false);
                        myDollyTrackNavLink.StartFrom(linkData.startPos);
                        prevParent = this.transform.parent;
                        rtnVal = true;
                        myNPCAnimation.StartDollyTrackNavLink(myDollyTrackNavLink);
                    }
                }
            }
        }
        return (rtnVal);
    }

    /// <summary>
    /// Called when the dolly track is done. It re-enables navigation, completes the link, frees the
    /// traversal slot and restores the parent.
    /// </summary>
    public void ExternalFinishDollyTrackNavLink()
    {
        if (debug) { UnityEngine.Debug.Log("Finish the Sidle link!", this); }
        InternalNavMeshBools(true, true);
        EndNavmeshLink();
        currentMovementCoroutine = null;
        transform.SetParent(prevParent);
    }

    /// <summary>
    /// Hands the refugee to the TimelineBindingHelper on the legacy OffMeshLink. Without a link
    /// component it only logs an error, and without a helper nothing is bound.
    /// </summary>
    private void StartTimelineNavMeshLink(OffMeshLinkData linkData)
    {
        if (linkData.offMeshLink != null)
        {
            prevParent = gameObject.transform.parent;
            if (myNavMeshAgent != null)
            {
                timelineHelper = null;
                timelineHelper = linkData.offMeshLink.GetComponent<TimelineBindingHelper>();
                if (timelineHelper != null)
                {
                    timelineHelper.ReceiveObjectForBinding(gameObject);
                    return;
                }
            }
        }
        else
        {
            UnityEngine.Debug.LogError("No OffmeshLink, cannot start Timeline Navmesh Link", this);
        }
    }

    /// <summary>
    /// Ends as soon as the binding is made but leaves the traversal slot set, so Update starts no
    /// other link until the timeline side calls ExternalEndTimelineNavMeshLink or the ladder
    /// finishes.
    /// </summary>
    IEnumerator StartTimelineNavMeshLinkCoroutine(OffMeshLinkData linkData)
    {
        if (debug) { UnityEngine.Debug.Log("Refugee_AI.Ladder(OffMeshLinkData(" + (linkData.valid ? "valid" : "invalid") + "))", this); }
        StartTimelineNavMeshLink(linkData);
        yield return null;
    }

    public void ExternalEndTimelineNavMeshLink()
    {
        EndNavmeshLink();
        gameObject.transform.SetParent(prevParent);
        currentMovementCoroutine = null;
    }

    /// <summary>
    /// Always completes the link, restores the parent and unbinds any timeline. Physics, animator
    /// and navigation state are only rebuilt when a traversal slot was set, and in that case the
    /// rigidbody is also left kinematic with every axis frozen.
    /// </summary>
    public void ExternalForceOffNavMeshLink()
    {
        EndNavmeshLink();

        gameObject.transform.SetParent(prevParent);

        if (timelineHelper != null)
        {
            timelineHelper.UnbindObject(gameObject);
        }

        if (currentMovementCoroutine != null)
        {
            StopCoroutine(currentMovementCoroutine);
            currentMovementCoroutine = null;

            if (myAnimator != null)
            {
                myAnimator.InterruptMatchTarget(false);
                myAnimator.SetBool("Sidling", false);
                myAnimator.SetBool("InSqueezehole", false);
                myAnimator.SetBool("OnZipline", false);
            }

            if (myRigidbody != null)
            {
                myRigidbody.useGravity = true;
                myRigidbody.constraints = (RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ);
                myRigidbody.velocity = Vector3.zero;
                myRigidbody.angularVelocity = Vector3.zero;
                myRigidbody.isKinematic = true;
            }

            if (myCollider != null)
            {
                myCollider.isTrigger = false;
            }
            internalNavMeshAgentEnabled = true;
            myNavMeshObstacle.enabled = false;

            InternalNavMeshBools(true, true, true);
            ExternalNavMeshBools(true, true, true);

            // A mole caught mid-burrow is set back to Out, and its animation is told to leave the
            // burrow with no dig type.
            if (currentDigStage != DigStages.Out)
            {
                this.currentDigStage = DigStages.Out;
                thisDigInfo = null;
                if (myAnimationScript as NPCMoleAnimation != null)
                {
                    ((NPCMoleAnimation)myAnimationScript).ExitBurrow(MoleDigInfo.DigType.None);
                }
            }
            NPCAnimation thisAnim;
            if ((thisAnim = myAnimationScript as NPCAnimation) != null)
            {
                if (thisAnim.onDollyTrackLink)
                {
                    thisAnim.FinishDollyTrackNavLink();
                }
            }
            if (myNPCAnimation != null)
            {
                myNPCAnimation.applyRootMotion = false;
            }
        }
    }

    /// <summary>
    /// Replaces any running traversal with the ladder sequence, so the ladder then owns the
    /// traversal slot.
    /// </summary>
    public void ExternalActivateLadder()
    {
        if (currentMovementCoroutine != null)
        {
            StopCoroutine(currentMovementCoroutine);
        }
        currentMovementCoroutine = StartCoroutine(ActivateLadder());
    }

    /// <summary>
    /// Plays only the mounting director, then waits in turn for the mounting, climbing and
    /// dismounting graphs to become invalid. This relies on each director starting the next before
    /// its own graph ends. A helper that is not exactly a LadderBindingHelper skips straight to
    /// finishing the link.
    /// </summary>
    IEnumerator ActivateLadder()
    {
        if (timelineHelper != null && timelineHelper.GetType() == typeof(LadderBindingHelper))
        {
            LadderBindingHelper lbh = (LadderBindingHelper)timelineHelper;
            lbh.mountingDirector.Play();
            yield return new WaitWhile(() => lbh.mountingDirector.playableGraph.IsValid());
            yield return new WaitWhile(() => lbh.climbingDirector.playableGraph.IsValid());
            yield return new WaitWhile(() => lbh.dismountingDirector.playableGraph.IsValid());
        }
        EndNavmeshLink();
        gameObject.transform.SetParent(prevParent);
        currentMovementCoroutine = null;
        yield return null;
    }

    /// <summary>
    /// Rides between points 0.75 above the start and 0.65 above the end, at about three units per
    /// second: a 6 unit link gives 6 times 0.33, about 2 seconds. The final snap to the link end
    /// keeps the height offset from carrying over.
    /// </summary>
    IEnumerator Zipline(OffMeshLinkData linkData)
    {
        if (debug) { UnityEngine.Debug.Log("Refugee_AI.Zipline(OffMeshLinkData(" + (linkData.valid ? "valid" : "invalid") + "))", this); }
        if (myNavMeshAgent != null)
        {
            Quaternion targetRotation = Quaternion.LookRotation((linkData.endPos - transform.position));

            Vector3 startPosition = new Vector3(linkData.startPos.x, linkData.startPos.y + 0.75f, linkData.startPos.z);
            Vector3 endPosition = new Vector3(linkData.endPos.x, linkData.endPos.y + 0.65f, linkData.endPos.z);

            Vector3 tempRotation = targetRotation.eulerAngles;
            tempRotation.x = 0;
            tempRotation.z = 0;
            targetRotation.eulerAngles = tempRotation;

            myAnimator.SetBool("OnZipline", true);

            float elapsedTime = 0.0f;
            while (elapsedTime < 1)
            {
                yield return new WaitForEndOfFrame();
                transform.rotation = targetRotation;
                transform.position = Vector3.Lerp(startPosition, endPosition, elapsedTime);

                // The 0.33 factor shortens the duration compared with the one-unit-per-second
                // slides used by the other links.
                elapsedTime += (Time.deltaTime / (Vector3.Distance(linkData.startPos, linkData.endPos) * 0.33f));
            }
            transform.position = linkData.endPos;
            myAnimator.SetBool("OnZipline", false);
            EndNavmeshLink();
        }
        currentMovementCoroutine = null;
        yield return null;
    }

    /// <summary>
    /// Reads currentTarget, the Final target, without a null check, and never clears the traversal
    /// slot. The refugee climbs with root motion matched fully onto the target's position, then
    /// turns from the target's facing to its reverse over about half a second, then raises the
    /// event and counts as rescued.
    /// </summary>
    IEnumerator ClimbIntoDumbwaiter()
    {
        internalNavMeshAgentEnabled = false;
        if (myRigidbody != null)
        {
            myRigidbody.useGravity = false;
            myRigidbody.constraints = RigidbodyConstraints.FreezeRotation;
            myRigidbody.velocity = Vector3.zero;
            myRigidbody.angularVelocity = Vector3.zero;
            myRigidbody.isKinematic = true;
        }
        if (myCollider != null)
        {
            myCollider.isTrigger = true;
        }

        // Move refugee to be in dumbwaiter
        myNPCAnimation.applyRootMotion = true;
        myAnimator.SetFloat("ClimbHeight", 1);
        myAnimator.SetTrigger("ClimbUp");

        Quaternion targetRotation = currentTarget.transform.rotation;
        Vector3 tempRotation = targetRotation.eulerAngles;
        tempRotation.x = 0;
        tempRotation.z = 0;
        targetRotation.eulerAngles = tempRotation;
        if (debug)
        {
            UnityEngine.Debug.Log("Matching target! Current percent complete: " + myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime);
            UnityEngine.Debug.DrawLine(transform.position, currentTarget.transform.position, Color.red, 5);
        }

        yield return new WaitUntil(() => myAnimator.GetCurrentAnimatorStateInfo(0).IsName("Climb_On_Crate"));

        myAnimator.MatchTarget(currentTarget.transform.position, targetRotation, AvatarTarget.Root,
                                    new MatchTargetWeightMask(new Vector3(1, 1, 1), 1),
                                    myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime,
                                    0.8f);


        yield return new WaitWhile(() => myAnimator.GetCurrentAnimatorStateInfo(0).IsName("Climb_On_Crate")
                                    );

        myAnimator.InterruptMatchTarget(true);
        myNPCAnimation.applyRootMotion = false;
        if (myRigidbody != null)
        {
            myRigidbody.constraints = (RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ);
        }

        // Face dumbwaiter
        tempRotation = currentTarget.transform.eulerAngles + new Vector3(0f, 180f, 0f);
        Vector3 startRotation = currentTarget.transform.eulerAngles;
        float lerptime = 0f;
        while (lerptime < 1f)
        {
            // Interpolates the Euler angles, stepping by twice the delta time per fixed update, so
            // the turn finishes after roughly half a second.
            lerptime += (Time.deltaTime * 2f);
            transform.eulerAngles = Vector3.Slerp(startRotation, tempRotation, lerptime);
            yield return new WaitForFixedUpdate();
        }
        if (refugeeInDumbwaiter != null)
        {
            refugeeInDumbwaiter(this);
        }
        rescued = true;
    }

    /// <summary>
    /// Binds to the MinecartBindingHelper on the NavMeshLink, starts its enter reparenter and
    /// director, and holds the traversal slot until the director's graph is gone.
    /// </summary>
    IEnumerator MoleCart(OffMeshLinkData linkData)
    {
        if (myNavMeshAgent != null)
        {
            MinecartBindingHelper timelineHelper = (myNavMeshAgent.navMeshOwner as NavMeshLink).GetComponent<MinecartBindingHelper>();
            if (timelineHelper != null)
            {
                timelineHelper.ReceiveObjectForBinding(gameObject);
                timelineHelper.enterReparenter.Activate();

                timelineHelper.director.Play();
                yield return new WaitWhile(() => timelineHelper.director.playableGraph.IsValid());
            }
        }
        currentMovementCoroutine = null;
        yield return null;
    }

    /// <summary>
    /// Frees the traversal slot without touching physics or the link, so Update can start a new
    /// traversal next time the agent is on a link.
    /// </summary>
    public void ResetCurrentMovementCoroutine()
    {
        currentMovementCoroutine = null;
    }

    /// <summary>
    /// Releases SqueezeHole's wait for the warp and clears the squeeze-hole animator flag.
    /// </summary>
    private void SqueezeholeTeleport()
    {
        waitingToWarp = false;

        if (myAnimator != null)
        {
            myAnimator.SetBool("InSqueezehole", false);
        }

    }

    void MobilityActionComplete()
    {

    }


    void AllowHorizontalMovement()
    {

    }

    void ScrambleComplete()
    {

    }


    /// <summary>
    /// Takes one random item into the loot bag. An emptied container's target goes on the ignore
    /// list and is dropped, with a reset and re-think when no targets remain. A full bag also
    /// resets and re-thinks.
    /// </summary>
    public void AnimationEvent_LootGrabbed()
    {
        if (currentContainer != null)
        {
            Item takenItem = currentContainer.TakeRandomItem();
            if (takenItem != null)
            {
                if (debug) { UnityEngine.Debug.Log("Taking an item (" + takenItem.name + ") from " + currentContainer.name, this); }
                lootBag.AddItem(takenItem);
            }
            else
            {
                if (debug) { UnityEngine.Debug.Log("Could not take an item from " + currentContainer.name, this); }
            }
            if (currentContainer.IsEmpty())
            {
                targetsToIgnore.Add(currentTarget);
                RemoveCurrentBehaviour();
                RemoveCurrentTarget();
                if (targets.Count == 0)
                {
                    ResetAI();
                    ForceThink();
                }
            }
            if (lootBag.ItemCount() >= maxHeldItems)
            {
                ResetAI();
                ForceThink();
            }
        }
    }

    /// <summary>
    /// Moves one random item from the loot bag into the stash. An empty bag closes the stash, drops
    /// the target and resets the AI.
    /// </summary>
    public void AnimationEvent_LootStashed()
    {
        if (stashContainer != null)
        {
            Item returnedLoot = lootBag.TakeRandomItem();
            if (returnedLoot != null)
            {
                if (debug) { UnityEngine.Debug.Log("Taking an item (" + returnedLoot.name + ") from " + stashContainer.name, this); }
                stashContainer.AddItem(returnedLoot);
            }
            else
            {
                if (debug) { UnityEngine.Debug.Log("Could not take an item from " + stashContainer.name, this); }
            }
            if (lootBag.IsEmpty())
            {
                stashContainer.Close();
                RemoveCurrentTarget();
                ResetAI();
            }
        }
    }

    protected virtual void OnCollisionEnter(Collision collision)
    {

    }

    /// <summary>
    /// Stops the agent on its current spot before resetting, optionally dropping the current target
    /// first.
    /// </summary>
    public override void ExternalForceReset(bool removeCurrentTarget)
    {
        if (removeCurrentTarget)
        {
            RemoveCurrentTarget();
        }
        myNavMeshAgent.destination = transform.position;
        ResetAI();
    }

    /// <summary>
    /// Runs only once per control period. The rigidbody state is saved and physics is frozen only
    /// when both the collider and the rigidbody are set, and the animated races let the timeline
    /// drive them through root motion.
    /// </summary>
    public override void BeginTimelineControl()
    {
        if (!underTimelineControl)
        {
            base.BeginTimelineControl();
            if (myCollider != null && myRigidbody != null)
            {
                previousUseGravity = myRigidbody.useGravity;
                previousIsKinematic = myRigidbody.isKinematic;
                previousConstraints = myRigidbody.constraints;
                myRigidbody.useGravity = false;
                myRigidbody.isKinematic = true;
                myRigidbody.constraints = RigidbodyConstraints.None;
                myCollider.enabled = false;
                if (aIRace == AIEnum.AIRace.Mole || aIRace == AIEnum.AIRace.Stoat || aIRace == AIEnum.AIRace.Stoat_Mila || aIRace == AIEnum.AIRace.Mouse)
                {
                    if (myNPCAnimation != null)
                    {
                        myNPCAnimation.applyRootMotion = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Restores the saved rigidbody state and the collider before base end, mirroring
    /// BeginTimelineControl under the same collider and rigidbody condition.
    /// </summary>
    public override void EndTimelineControl()
    {
        if (underTimelineControl)
        {
            if (myCollider != null && myRigidbody != null)
            {
                myRigidbody.useGravity = previousUseGravity;
                myRigidbody.isKinematic = previousIsKinematic;
                myRigidbody.constraints = previousConstraints;
                myCollider.enabled = true;
                if (aIRace == AIEnum.AIRace.Mole || aIRace == AIEnum.AIRace.Stoat || aIRace == AIEnum.AIRace.Stoat_Mila || aIRace == AIEnum.AIRace.Mouse)
                {
                    if (myNPCAnimation != null)
                    {
                        myNPCAnimation.applyRootMotion = false;
                    }
                }
            }
            base.EndTimelineControl();
        }
    }
}

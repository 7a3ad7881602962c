/*
 * Drives one refugee NPC in Unity. A timed think step picks a state, the state is expanded into a
 * queue of behaviours, and each frame only the behaviour at the head of the queue runs until it
 * removes itself or the queue is rebuilt. UpdateAIState chooses the state from the captured and
 * gathering flags, the current waypoint, and whether any unused waypoint from the RefugeeManager
 * singleton is in sight; Decide keeps the higher-valued of the old and new state. Movement goes
 * through a NavMeshAgent, whose velocity becomes Forward and Turn animator values, and off-mesh
 * links are crossed by coroutines that let the agent traverse, lerp a climb, or play a
 * root-matched jump. Static events announce stat changes, reached waypoints and gathered
 * ingredients, and every enabled refugee resets its AI on matching gathers, a player leaving a
 * platform, or a finished cinematic.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public class Refugee : MonoBehaviour
{
    /// <summary>
    /// Raised with the waypoint when a gather finishes, or when GoToIngredient reaches a non-gather
    /// waypoint; every enabled refugee subscribes, so all refugees heading to that same waypoint
    /// reset.
    /// </summary>
    public delegate void RefugeeGatheredIngredient(RefugeeWaypoint ingredientWaypoint);
    public static event RefugeeGatheredIngredient refugeeGatheredIngredient;

    /// <summary>
    /// Raised from TravelToTarget after a plain waypoint has been reached and added to
    /// usedWaypoints.
    /// </summary>
    public delegate void RefugeeReachedWaypoint(RefugeeWaypoint ingredientWaypoint);
    public static event RefugeeReachedWaypoint refugeeReachedWaypoint;

    /// <summary>
    /// Raised by each Update* stat setter, passing this refugee.
    /// </summary>
    public delegate void RefugeeStatsUpdated(Refugee theRefugee);
    public static event RefugeeStatsUpdated refugeeStatsUpdated;

    /// <summary>
    /// When set, logs AI resets, behaviour removals, ingredient collection and waypoint visibility
    /// checks, and draws the jump landing point.
    /// </summary>
    public bool debug;
    /// <summary>
    /// When assigned, Update overwrites the agent destination with this transform every frame after
    /// the AI has run, so it overrides whatever the behaviours chose.
    /// </summary>
    public Transform debugDestination;

    public RefugeeManager.RefugeeID refugeeID;
    /// <summary>
    /// Decide replaces this only with a state whose enum value is at least as high; ResetAI sets it
    /// back to none.
    /// </summary>
    public RefugeeManager.RefugeeState myState;

    public RefugeeManager.NavigationSpeed myNavigationSpeed;

    /// <summary>
    /// Work queue: Act runs only element 0, and a behaviour finishes by removing itself with
    /// RemoveCurrentBehaviour, so the next one runs on the following frame.
    /// </summary>
    public List<RefugeeManager.RefugeeBehaviours> myBehaviours;

    /// <summary>
    /// Start replaces this with an empty list, so inspector entries are discarded and spots have to
    /// be added after Start for Hide to have anywhere to go.
    /// </summary>
    public List<GameObject> hidingLocations;
    /// <summary>
    /// Current hiding target chosen by Hide; ClearBehaviours nulls it so a fresh spot is picked
    /// next time.
    /// </summary>
    public GameObject myHideyHole;

    /// <summary>
    /// Waypoints farther than this are never treated as visible, whatever a raycast would report.
    /// </summary>
    public float maxSightDistance;
    public LayerMask sightLayerMask;

    /// <summary>
    /// Time.time after which Think calls Decide; each Decide pushes it timeBetweenThink seconds
    /// ahead.
    /// </summary>
    public float thinkNext;

    public Item waypointItem;

    public NavMeshAgent myNavMeshAgent;

    public Rigidbody myRigidbody;

    /// <summary>
    /// Waypoints already reached, matched by reference; RefugeeWaypointReady and SelectNextWaypoint
    /// skip them.
    /// </summary>
    public List<RefugeeWaypoint> usedWaypoints;

    public float heading;
    public float timeBetweenThink = 1;
    /// <summary>
    /// Start fills this with five values, but Wander only reads the first, 40 degrees.
    /// </summary>
    List<int> turningRadius = new List<int>();
    private float timeToNextWander;
    public float timeBetweenWander = 2f;

    public AITarget myTarget;

    bool captured = false;

    int currentWaypointIdx;
    /// <summary>
    /// The waypoint being worked on. Null means no target, which lets UpdateAIState fall through to
    /// hiding or waypoint selection.
    /// </summary>
    RefugeeWaypoint nextWaypoint;

    /// <summary>
    /// Set when TravelToTarget arrives at a Gather waypoint. It forces the GatherIngredient state
    /// until SetBlankState clears it.
    /// </summary>
    bool gathering = false;
    bool hiding = false;
    /// <summary>
    /// Countdown in seconds, set by GoToIngredient and spent by CollectIngredient.
    /// </summary>
    float timeForIngredientCollection;
    float maxTimeForIngredientCollection = 3;



    /// <summary>
    /// Used directly as the NavMeshAgent speed whenever the refugee starts moving to a hiding spot
    /// or travel target.
    /// </summary>
    [SerializeField] float m_MoveSpeedMultiplier = 1f;
    /// <summary>
    /// Animator playback speed while moving; UpdateAnimator drops it to 1 when the move vector is
    /// zero.
    /// </summary>
    [SerializeField] float m_AnimSpeedMultiplier = 1f;

    public float currentSpeed
    {
        get
        {
            // Speed in units per second derived from the navigation mode, used by
            // MoveAlongHeading.
            return CalculateCurrentSpeed(myNavigationSpeed);
        }
    }

    public bool hasDestination
    {
        get
        {
            return false;
        }
    }


    Animator m_Animator;
    Vector3 move;
    const float k_Half = 0.5f;
    float m_TurnAmount;
    float m_ForwardAmount;
    Vector3 m_GroundNormal;
    float m_CapsuleHeight;
    Vector3 m_CapsuleCenter;
    CapsuleCollider m_Capsule;
    public Animator myAnimator
    {
        get
        {
            return this.m_Animator;
        }
    }

    /// <summary>
    /// True while DoOffMeshLinkAnimation owns the link. It stops UpdateAnimator from starting a
    /// second coroutine for the same link, and AnimationFinished clears it.
    /// </summary>
    bool offMeshAnimating = false;
    /// <summary>
    /// True from the start of a jump until RefugeeJumpEnd.
    /// </summary>
    public bool isJumping;

    /// <summary>
    /// The four base needs. Start rolls each in 0..1, and the derived stats below average them, so
    /// they also stay in 0..1 while these do.
    /// </summary>
    public float food;
    public float water;
    public float warmth;
    public float rest;

    // derived stats
    public float morale
    {
        get
        {
            // Mean of food and water: food 0.8 and water 0.4 give 0.6. Each derived stat is
            // recomputed from the base needs on every read.
            return (this.food + this.water) / 2f;
        }
        set
        {
        }
    }

    public float constitution
    {
        get
        {
            // Mean of food and warmth.
            return (this.food + this.warmth) / 2;
        }
        set
        {
        }
    }

    public float resolve
    {
        get
        {
            // Mean of warmth and rest.
            return (this.warmth + this.rest) / 2;
        }
        set
        {
        }
    }

    public float benevolence
    {
        get
        {
            // Mean of rest and water.
            return (this.rest + this.water) / 2;
        }
        set
        {
        }
    }

    public float speed
    {
        get
        {
            // Second-level average: (constitution + morale) / 2 works out to (2·food + water +
            // warmth) / 4.
            return (this.constitution + this.morale) / 2;
        }
        set
        {
        }
    }

    public float security
    {
        get
        {
            // Works out to (food + 2·water + rest) / 4.
            return (this.morale + this.benevolence) / 2;
        }
        set
        {
        }
    }

    public float efficacy
    {
        get
        {
            // Works out to (2·rest + water + warmth) / 4.
            return (this.benevolence + this.resolve) / 2;
        }
        set
        {
        }
    }

    public float discernment
    {
        get
        {
            // Works out to (2·warmth + rest + food) / 4.
            return (this.resolve + this.constitution) / 2;
        }
        set
        {
        }
    }

    /// <summary>
    /// Slider overloads let a UI Slider's value drive the stat; each forwards to the float
    /// overload.
    /// </summary>
    public void UpdateFood(Slider theSlider)
    {
        UpdateFood(theSlider.value);
    }
    /// <summary>
    /// Stores the raw value with no clamping, then notifies any refugeeStatsUpdated listeners so
    /// displays of the derived stats can refresh.
    /// </summary>
    public void UpdateFood(float value)
    {
        this.food = value;
        if (refugeeStatsUpdated != null)
        {
            refugeeStatsUpdated(this);
        }
    }
    public void UpdateWater(Slider theSlider)
    {
        UpdateWater(theSlider.value);

    }
    public void UpdateWater(float value)
    {
        this.water = value;
        if (refugeeStatsUpdated != null)
        {
            refugeeStatsUpdated(this);
        }
    }
    public void UpdateRest(Slider theSlider)
    {
        UpdateRest(theSlider.value);
    }
    public void UpdateRest(float value)
    {
        this.rest = value;
        if (refugeeStatsUpdated != null)
        {
            refugeeStatsUpdated(this);
        }
    }
    public void UpdateWarmth(Slider theSlider)
    {
        UpdateWarmth(theSlider.value);
    }
    public void UpdateWarmth(float value)
    {
        this.warmth = value;
        if (refugeeStatsUpdated != null)
        {
            refugeeStatsUpdated(this);
        }
    }



    // core value indicators
    [SerializeField] int m_cvi_banker;
    /// <summary>
    /// Core value indicator setters clamp to 0..30: assigning 42 stores 30, and -3 stores 0. Values
    /// typed into the inspector go straight into the serialized field and skip this clamp.
    /// </summary>
    public int cvi_banker
    {
        get
        {
            return this.m_cvi_banker;
        }
        set
        {
            this.m_cvi_banker = Mathf.Clamp(value, 0, 30);
        }
    }
    [SerializeField] int m_cvi_builder;
    public int cvi_builder
    {
        get
        {
            return this.m_cvi_builder;
        }
        set
        {
            this.m_cvi_builder = Mathf.Clamp(value, 0, 30);
        }
    }
    [SerializeField] int m_cvi_innovator;
    public int cvi_innovator
    {
        get
        {
            return this.m_cvi_innovator;
        }
        set
        {
            this.m_cvi_innovator = Mathf.Clamp(value, 0, 30);
        }
    }

    [SerializeField] int m_cvi_merchant;
    public int cvi_merchant
    {
        get
        {
            return this.m_cvi_merchant;
        }
        set
        {
            this.m_cvi_merchant = Mathf.Clamp(value, 0, 30);
        }
    }

    // temperaments
    [SerializeField] int m_tem_supine;
    /// <summary>
    /// Temperaments use the same 0..30 clamp.
    /// </summary>
    public int tem_supine
    {
        get
        {
            return this.m_tem_supine;
        }
        set
        {
            this.m_tem_supine = Mathf.Clamp(value, 0, 30);
        }
    }
    [SerializeField] int m_tem_sanguine;
    public int tem_sanguine
    {
        get
        {
            return this.m_tem_sanguine;
        }
        set
        {
            this.m_tem_sanguine = Mathf.Clamp(value, 0, 30);
        }
    }
    [SerializeField]
    int m_tem_choleric;
    public int tem_choleric
    {
        get
        {
            return this.m_tem_choleric;
        }
        set
        {
            this.m_tem_choleric = Mathf.Clamp(value, 0, 30);
        }
    }
    [SerializeField]
    int m_tem_melancholy;
    public int tem_melancholy
    {
        get
        {
            return this.m_tem_melancholy;
        }
        set
        {
            this.m_tem_melancholy = Mathf.Clamp(value, 0, 30);
        }
    }
    public int tem_phlegmatic
    {
        get
        {
            // Integer average of the other four temperaments, truncated: 10, 11, 12 and 12 sum to
            // 45 and give 11.
            return (this.m_tem_choleric + this.m_tem_melancholy + this.m_tem_sanguine + this.m_tem_supine) / 4;
        }
    }

    // relationships
    [SerializeField] int m_rel_familiarity;
    /// <summary>
    /// Relationship values clamp to -15..15 instead, so they can go negative.
    /// </summary>
    public int rel_familiarity
    {
        get
        {
            return this.m_rel_familiarity;
        }
        set
        {
            this.m_rel_familiarity = Mathf.Clamp(value, -15, 15);
        }
    }

    [SerializeField] int m_rel_likability;
    public int rel_likability
    {
        get
        {
            return this.m_rel_likability;
        }
        set
        {
            this.m_rel_likability = Mathf.Clamp(value, -15, 15);
        }
    }
    [SerializeField] int m_rel_trust;
    public int rel_trust
    {
        get
        {
            return this.m_rel_trust;
        }
        set
        {
            this.m_rel_trust = Mathf.Clamp(value, -15, 15);
        }
    }

    // Use this for initialization
    void Start()
    {
        // Each base need starts at a random float in 0..1, inclusive at both ends.
        food = Random.Range(0f, 1f);
        water = Random.Range(0f, 1f);
        warmth = Random.Range(0f, 1f);
        rest = Random.Range(0f, 1f);

        myState = RefugeeManager.RefugeeState.none;
        // The first think is delayed by timeBetweenThink, so the refugee first decides one
        // interval after starting.
        thinkNext = Time.time + timeBetweenThink;

        // Fresh lists replace any serialized contents, so the behaviour queue, hiding spots and
        // used waypoints all start empty.
        myBehaviours = new List<RefugeeManager.RefugeeBehaviours>();
        hidingLocations = new List<GameObject>();
        usedWaypoints = new List<RefugeeWaypoint>();

        turningRadius.Add(40);

        turningRadius.Add(15);

        turningRadius.Add(20);
        turningRadius.Add(25);

        turningRadius.Add(45);

        offMeshAnimating = false;

        myRigidbody = GetComponent<Rigidbody>();

        // Registers with the RefugeeManager singleton, which owns the shared waypoint list this
        // refugee reads.
        Singleton<RefugeeManager>.instance.RefugeeActive(this);
    }

    private void OnEnable()
    {
        // Animator and capsule are cached here because OnEnable runs before Start and again on
        // each re-enable.
        m_Animator = GetComponent<Animator>();
        m_Animator.speed = m_AnimSpeedMultiplier;
        m_Capsule = GetComponent<CapsuleCollider>();
        m_CapsuleHeight = m_Capsule.height;
        m_CapsuleCenter = m_Capsule.center;

        // These subscriptions to static events are undone in OnDisable; otherwise a disabled or
        // destroyed refugee would still be invoked.
        Refugee.refugeeGatheredIngredient += IngredientGathered;
        PlayerExitedPlatformRide.playerLeftPlatform += PlayerLeftPlatform;
        PlayCinematic.cinematicCompleted += CinematicCompleted;
    }

    private void OnDisable()
    {
        Refugee.refugeeGatheredIngredient -= IngredientGathered;
        PlayerExitedPlatformRide.playerLeftPlatform -= PlayerLeftPlatform;
        PlayCinematic.cinematicCompleted -= CinematicCompleted;
    }

    void CinematicCompleted()
    {
        // After a cinematic, the waypoint, gathering flag, state and queue are all dropped so the
        // next think starts from scratch.
        SetBlankState();
        ResetAI();
    }

    void IngredientGathered(RefugeeWaypoint gatheredIngredient)
    {
        // Only refugees heading to that same waypoint react. This includes the refugee that raised
        // the event, since it subscribes to its own class event.
        if (nextWaypoint == gatheredIngredient)
        {
            SetBlankState();
            ResetAI();
        }
    }

    void PlayerLeftPlatform()
    {
        // While riding, popping RidePlatform leaves GetOffPlatform at the head, so next frame the
        // agent is re-enabled where the refugee stands; the second check then no longer matches.
        if(myBehaviours.Count > 0 && myBehaviours[0] == RefugeeManager.RefugeeBehaviours.RidePlatform)
        {
            RemoveCurrentBehaviour();
        }

        // If the player leaves before the refugee has boarded, the platform trip is abandoned and
        // the AI starts over.
        if(myBehaviours.Count > 0 && myBehaviours[0] == RefugeeManager.RefugeeBehaviours.GetOnPlatform)
        {
            nextWaypoint = null;
            ClearBehaviours();
            ResetAI();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The AI runs first, so destination or speed changes made this frame show up in the agent
        // velocity read next.
        RunAI();

        // Velocity is clamped to length 1, moved into local space and flattened on the ground
        // plane. Turn is the signed angle in radians from forward: a local (1,0,0) move gives Turn
        // π/2 and Forward 0, while (0,0,1) gives 0 and 1.
        move = myNavMeshAgent.velocity;

        if (move.magnitude > 1f) move.Normalize();
        move = transform.InverseTransformDirection(move);
        move = Vector3.ProjectOnPlane(move, m_GroundNormal);
        m_TurnAmount = Mathf.Atan2(move.x, move.z);
        m_ForwardAmount = move.z;

        UpdateAnimator(move);

        if (debugDestination != null)
        {
            myNavMeshAgent.destination = debugDestination.position;
        }
    }

    public void RefugeeJumpEnd()
    {
        // Ends a jump: gravity comes back on, and the body freezes position and rotation and stops
        // being kinematic. The off-mesh link is then completed and the agent resumes driving the
        // transform.
        myRigidbody.useGravity = true;
        myRigidbody.constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotation;
        myRigidbody.isKinematic = false;

        AnimationFinished();
        myNavMeshAgent.updatePosition = true;
        isJumping = false;
    }

    public void ForceWaypoint(RefugeeWaypoint setPosition)
    {
        // Resets first (state none, empty queue) and then forces an immediate Decide, so the new
        // waypoint takes effect this frame instead of after the think interval.
        nextWaypoint = setPosition;
        ResetAI();
        ForceThink();
    }

    void UpdateAnimator(Vector3 move)
    {
        // Manual links in area 0 are handed to the agent's own traversal. Every other link stops
        // the agent and is animated by DoOffMeshLinkAnimation, with offMeshAnimating blocking a
        // second start.
        if (myNavMeshAgent.isOnOffMeshLink == true && offMeshAnimating == false)
        {
            if (myNavMeshAgent.currentOffMeshLinkData.linkType == OffMeshLinkType.LinkTypeManual
                && myNavMeshAgent.currentOffMeshLinkData.offMeshLink.area == 0)
            {
                StartCoroutine(CrossWalkableOffMeshLink());
            }
            else
            {
                // if none of the special cases happened above, we are actually on an off-mesh link that needs help.
                offMeshAnimating = true;
                myNavMeshAgent.isStopped = true;
                StartCoroutine(DoOffMeshLinkAnimation(myNavMeshAgent.currentOffMeshLinkData));
            }
        }

        // Forward and Turn are damped over 0.1 s; Crouch and OnGround are written as constants
        // every frame.
        m_Animator.SetFloat("Forward", m_ForwardAmount, 0.1f, Time.deltaTime);
        m_Animator.SetFloat("Turn", m_TurnAmount, 0.1f, Time.deltaTime);
        m_Animator.SetBool("Crouch", false);
        m_Animator.SetBool("OnGround", true);
        // The speed multiplier applies only while moving, so idle animations play at normal speed.
        if (move.magnitude > 0)
        {
            m_Animator.speed = m_AnimSpeedMultiplier;
        }
        else
        {
            m_Animator.speed = 1f;
        }
    }

    protected virtual void RunAI()
    {
        // Think may rebuild the queue before Act runs its head in the same frame.
        Think();
        Act();
    }


    protected virtual void Think()
    {
        // Decide runs at most once per timeBetweenThink seconds (1 s by default), not every frame.
        if (thinkNext < Time.time)
        {
            Decide();
        }
    }

    protected RefugeeManager.RefugeeState UpdateAIState()
    {
        // Precedence: captured, then gathering, then the current waypoint's type, then hiding,
        // then whether a fresh waypoint is in sight. Hide is the fallback.
        RefugeeManager.RefugeeState newMode = RefugeeManager.RefugeeState.Hide;

        if (captured)
        {
            newMode = RefugeeManager.RefugeeState.Captured;
        }
        else if (gathering)
        {
            newMode = RefugeeManager.RefugeeState.GatherIngredient;
        }
        else if (nextWaypoint != null)
        {
            switch (nextWaypoint.myWaypointType)
            {
                case RefugeeManager.WaypointType.Gather:
                    newMode = RefugeeManager.RefugeeState.GatherIngredient;
                    break;
                case RefugeeManager.WaypointType.RidePlatform:
                    newMode = RefugeeManager.RefugeeState.RidingPlatform;
                    break;
                default:
                    newMode = RefugeeManager.RefugeeState.FollowingWaypoint;
                    break;
            }
        }
        else if (hiding)
        {
            newMode = RefugeeManager.RefugeeState.Hide;
        }
       
        else if(nextWaypoint == null && !gathering && RefugeeWaypointReady())
        {
            // The last two branches cover every remaining case, since earlier branches already
            // rule out a waypoint and gathering. The result is WaypointWaiting when an unused
            // waypoint is visible, Hide otherwise.
            newMode = RefugeeManager.RefugeeState.WaypointWaiting;
        }
        else if(nextWaypoint == null && !gathering && !RefugeeWaypointReady())
        {
            newMode = RefugeeManager.RefugeeState.Hide;
        }

        return newMode;
    }

    bool RefugeeWaypointReady()
    {
        bool isReady = false;

        // Scans the manager's waypoints in list order and stops at the first that is unused, has a
        // non-zero position and is in sight. A position of Vector3.zero is treated as unavailable.
        if(Singleton<RefugeeManager>.instance.refugeeWaypoints != null)
        {
            for (int i = 0; i < Singleton<RefugeeManager>.instance.refugeeWaypoints.Count; i++)
            {
                if (!UsedWaypoint(Singleton<RefugeeManager>.instance.refugeeWaypoints[i]))
                {
                    Vector3 new_waypoint = Singleton<RefugeeManager>.instance.GetWaypointPosition(i);
                    if (new_waypoint != Vector3.zero)
                    {
                        if (CheckIfWaypointVisible(new_waypoint))
                        {
                            isReady = true;
                            break;
                        }
                    }
                }
            }
        }
        return isReady;
    }

    bool CheckIfWaypointVisible(Vector3 waypoint)
    {
        float distanceToWaypoint = Vector3.Distance(transform.position, waypoint);

        RaycastHit hit = new RaycastHit();
        // Short-circuits: beyond maxSightDistance no ray is cast, so with a sight distance of 10 a
        // waypoint 12 units away is invisible outright. Within range, any sightLayerMask collider
        // between the refugee and the point blocks sight.
        bool waypointVisible = distanceToWaypoint <= maxSightDistance
            && !Physics.Raycast(transform.position, waypoint - transform.position, out hit, distanceToWaypoint, sightLayerMask);

        if (debug)
        {
            // The log message includes the first hit, and the hit object is passed as log context
            // so it can be selected from the console.
            string message = "Waypoint at " + waypoint + " is " + distanceToWaypoint + " units away and " + (waypointVisible ? "visible" : "not visible") + " from the refugee party's location.";
            if (hit.collider != null)
            {
                message += "\nDistance traveled to hit: " + hit.distance + ".  Oject hit is linked, name is: " + hit.collider.name + ".";
            }
            Debug.Log(message, hit.collider != null ? hit.collider.gameObject : null);

        }

        return waypointVisible;
    }

    public void Capture()
    {
        // myTarget is optional. The captured flag takes effect on the next think through
        // UpdateAIState.
        if (myTarget != null)
            myTarget.enabled = false;
        captured = true;
        Singleton<DialogManager>.instance.StartStory("NPC_Captured", transform);
    }

    public void Escape()
    {
        // Re-enables the target; the state changes on a later Decide, subject to the max rule
        // there.
        if (myTarget != null)
            myTarget.enabled = true;
        captured = false;
    }

    protected virtual void Decide()
    {
        Decide(false);
    }

    protected virtual void Decide(bool force)
    {
        RefugeeManager.RefugeeState newMode = UpdateAIState();
        // The new state wins only if its enum value is at least the current one's, so a
        // higher-valued state sticks until ResetAI sets myState back to none. With current 4 and
        // proposed 2, state 4 stays and the queue is not rebuilt unless forced.
        newMode = (RefugeeManager.RefugeeState)Mathf.Max((int)myState, (int)newMode);
        // Changing state, or forcing, discards the queue and rebuilds it from the state,
        // restarting the behaviour sequence from the top.
        if (newMode != myState || force)
        {
            myState = newMode;
            ClearBehaviours();
            SetBehaviours();
        }

        thinkNext = Time.time + timeBetweenThink;
    }

    protected virtual void ResetAI()
    {
        if (debug)
        {
            Debug.Log("Refugee.ResetAI()", this);
        }
        // Leaves nextWaypoint and gathering untouched; SetBlankState clears those as well.
        myState = RefugeeManager.RefugeeState.none;
        ClearBehaviours();
    }

    public void SetBlankState()
    {
        if (myNavMeshAgent != null)
        {
            // Speed drops to 0.1 instead of stopping the agent.
            myNavMeshAgent.speed = 0.1f;
        }
        nextWaypoint = null;
        gathering = false;
        ResetAI();
    }

    protected virtual void RemoveCurrentBehaviour()
    {
        if (debug)
        {
            Debug.Log("Base_AI.RemoveCurrentBehaviour()", this);
        }
        // A null or empty queue makes this a no-op, so extra calls after the last behaviour are
        // harmless.
        if (myBehaviours == null || myBehaviours.Count == 0)
        {
            return;
        }
        else
        {
            myBehaviours.RemoveAt(0);
        }
    }

    protected virtual void ClearBehaviours()
    {
        myHideyHole = null;
        myBehaviours.Clear();
    }

    protected virtual void SetBehaviours()
    {
        // Maps each state to its ordered behaviour list. Sequences ending in ResetAI clear
        // everything when that step is reached, so the next think chooses afresh.
        switch (myState)
        {
            case RefugeeManager.RefugeeState.Captured:
                myBehaviours.Add(RefugeeManager.RefugeeBehaviours.Captured);
                break;
            case RefugeeManager.RefugeeState.GatherIngredient:
                myBehaviours.Add(RefugeeManager.RefugeeBehaviours.GoToIngredient);
                myBehaviours.Add(RefugeeManager.RefugeeBehaviours.CollectIngredient);
                myBehaviours.Add(RefugeeManager.RefugeeBehaviours.ResetAI);
                break;
            case RefugeeManager.RefugeeState.FollowingWaypoint:
                myBehaviours.Add(RefugeeManager.RefugeeBehaviours.travelToTarget);
                myBehaviours.Add(RefugeeManager.RefugeeBehaviours.ResetAI);
                break;
            case RefugeeManager.RefugeeState.Hide:
                myBehaviours.Add(RefugeeManager.RefugeeBehaviours.Hide);
                break;
            case RefugeeManager.RefugeeState.WaitingForPlayer:
                myBehaviours.Add(RefugeeManager.RefugeeBehaviours.Hide);
                break;
            case RefugeeManager.RefugeeState.WaypointWaiting:
                myBehaviours.Add(RefugeeManager.RefugeeBehaviours.SelectNextWaypoint);
                myBehaviours.Add(RefugeeManager.RefugeeBehaviours.setTravelTarget);
                break;
            case RefugeeManager.RefugeeState.RidingPlatform:
                myBehaviours.Add(RefugeeManager.RefugeeBehaviours.GetOnPlatform);
                myBehaviours.Add(RefugeeManager.RefugeeBehaviours.RidePlatform);
                myBehaviours.Add(RefugeeManager.RefugeeBehaviours.GetOffPlatform);
                break;
            case RefugeeManager.RefugeeState.none:
            default:
                //leave empty
                break;
        }
    }

    protected virtual void Act()
    {
        // Only the head behaviour runs; an empty queue means the refugee does nothing until the
        // next Decide rebuilds it.
        if (myBehaviours.Count > 0)
        {
            switch (myBehaviours[0])
            {
                case RefugeeManager.RefugeeBehaviours.none:
                    Hide();
                    break;
                case RefugeeManager.RefugeeBehaviours.Captured:
                    Captured();
                    break;
                case RefugeeManager.RefugeeBehaviours.CollectIngredient:
                    CollectIngredient();
                    break;
                case RefugeeManager.RefugeeBehaviours.GoToIngredient:
                    GoToIngredient();
                    break;
                case RefugeeManager.RefugeeBehaviours.Hide:
                    Hide();
                    break;
                case RefugeeManager.RefugeeBehaviours.SelectNextWaypoint:
                    SelectNextWaypoint();
                    break;
                case RefugeeManager.RefugeeBehaviours.setTravelTarget:
                    SetTravelTarget();
                    break;
                case RefugeeManager.RefugeeBehaviours.travelToTarget:
                    TravelToTarget();
                    break;
                case RefugeeManager.RefugeeBehaviours.Waiting:
                    Hide();
                    break;
                case RefugeeManager.RefugeeBehaviours.ResetAI:
                    SetBlankState();
                    ResetAI();
                    break;
                case RefugeeManager.RefugeeBehaviours.GetOnPlatform:
                    GetOnPlatform();
                    break;
                case RefugeeManager.RefugeeBehaviours.RidePlatform:
                    RidePlatform();
                    break;
                case RefugeeManager.RefugeeBehaviours.GetOffPlatform:
                    GetOffPlatform();
                    break;
            }
        }
    }

    void Hide()
    {
        // Once a spot is chosen, the refugee slows to 0.2 within 1 unit of it. Hide never removes
        // itself from the queue.
        if (myHideyHole != null)
        {
            if (Vector3.Distance(transform.position, myNavMeshAgent.destination) < 1f)
            {
                myNavMeshAgent.speed = 0.2f;
                m_Animator.speed = m_AnimSpeedMultiplier;
            }
        }
        else
        {
            if (hidingLocations != null && hidingLocations.Count > 0)
            {
                // ----------------------------------------Random Hiding Spot
                int randomIndex = Random.Range(0, hidingLocations.Count);
                // Integer Random.Range excludes its upper bound, so any index from 0 to Count-1
                // can be picked.
                myHideyHole = hidingLocations[randomIndex];

                if (myNavMeshAgent != null)
                {
                    myNavMeshAgent.destination = myHideyHole.transform.position;
                    myNavMeshAgent.speed = m_MoveSpeedMultiplier;
                    m_Animator.speed = m_AnimSpeedMultiplier;
                }
            }
        }
    }

    void Captured()
    {
    }

    void CollectIngredient()
    {
        if (debug)
        {
            Debug.Log("Refugee.CollectIngredient()");
        }
        // Counts down by frame time from the 3 s set in GoToIngredient; the item is handed over on
        // the first frame the timer is negative.
        if (timeForIngredientCollection >= 0)
        {
            timeForIngredientCollection -= Time.deltaTime;
        }
        else
        {
            // The item, if any, is shown in a dialog and added to the player's inventory before
            // the waypoint object is destroyed.
            Item collectedItem = nextWaypoint.GetComponent<RefugeeWaypoint>().itemAtWaypoint;

            if (collectedItem != null)
            {
                Singleton<DialogBox>.instance.NewDialog("Item Collected: " + collectedItem.name);
                Singleton<PlayerInventory>.instance.AddItem(collectedItem);
            }

            Destroy(nextWaypoint.gameObject);
            RemoveCurrentBehaviour();
            // Listeners, including this refugee's IngredientGathered, then reset every refugee
            // that was heading to this waypoint.
            if(refugeeGatheredIngredient != null)
            {
                refugeeGatheredIngredient(nextWaypoint);
            }
        }
    }

    void GoToIngredient()
    {
        // Follows the waypoint if it has moved.
        if(nextWaypoint != null && nextWaypoint.transform.position != myNavMeshAgent.destination)
        {
            myNavMeshAgent.destination = nextWaypoint.transform.position;
        }

        // Within 0.5 units, a Gather waypoint starts the collection timer and hands over to
        // CollectIngredient. Any other type is reported through refugeeGatheredIngredient and the
        // AI is reset.
        if (Vector3.Distance(transform.position, myNavMeshAgent.destination) < 0.5)
        {
            if (nextWaypoint.GetComponent<RefugeeWaypoint>().myWaypointType == RefugeeManager.WaypointType.Gather)
            {
                timeForIngredientCollection = maxTimeForIngredientCollection;
                RemoveCurrentBehaviour();
            }
            else
            {
                if(refugeeGatheredIngredient != null)
                {
                    refugeeGatheredIngredient(nextWaypoint);
                }
                ClearBehaviours();
                ResetAI();
            }
        }
    }

    void SelectNextWaypoint()
    {
        SelectNextWaypoint(true);
    }

    void SelectNextWaypoint(bool removeBehaviour)
    {
        // Same scan as RefugeeWaypointReady, plus a NavMesh path check, so a visible waypoint that
        // cannot be fully reached is skipped.
        for (int i = 0; i < Singleton<RefugeeManager>.instance.refugeeWaypoints.Count; i++)
        {
            if (!UsedWaypoint(Singleton<RefugeeManager>.instance.refugeeWaypoints[i]))
            {
                Vector3 newWaypoint = Singleton<RefugeeManager>.instance.GetWaypointPosition(i);
                if (newWaypoint != Vector3.zero)
                {
                    if (CheckIfWaypointVisible(newWaypoint))
                    {

                        NavMeshPath testPath = new NavMeshPath();
                        myNavMeshAgent.CalculatePath(newWaypoint, testPath);
                        if (testPath.status == NavMeshPathStatus.PathComplete)
                        {
                            // With removeBehaviour true, the SelectNextWaypoint entry is popped so
                            // setTravelTarget runs next. With false, the queue is left alone,
                            // which lets TravelToTarget chain straight to the new waypoint.
                            currentWaypointIdx = i + 1;
                            nextWaypoint = Singleton<RefugeeManager>.instance.refugeeWaypoints[i];
                            if (removeBehaviour)
                            {
                                RemoveCurrentBehaviour();
                            }
                            else
                            {
                                break;
                            }
                            return;
                        }
                    }
                }
            }
        }
    }

    void SetTravelTarget()
    {
        // Without a waypoint there is nothing to travel to, so the queue and state are dropped.
        if (nextWaypoint == null)
        {
            ClearBehaviours();
            ResetAI();
            return;
        }

        Vector3 tgtPos = nextWaypoint.transform.position;
        if (myNavMeshAgent != null)
        {
            NavMeshHit potentialHit;
            // BuddyActivate and RidePlatform waypoints are targeted exactly. Other types snap to
            // the nearest NavMesh point within 2 units under area mask 1, falling back to the raw
            // position when none is found.
            if (nextWaypoint.GetComponent<RefugeeWaypoint>().myWaypointType == RefugeeManager.WaypointType.BuddyActivate || nextWaypoint.GetComponent<RefugeeWaypoint>().myWaypointType == RefugeeManager.WaypointType.RidePlatform)
            {
                myNavMeshAgent.destination = nextWaypoint.transform.position;
            }
            else
            {
                if (NavMesh.SamplePosition(tgtPos, out potentialHit, 2f, 1))
                {
                    myNavMeshAgent.destination = potentialHit.position;
                }
                else
                {
                    myNavMeshAgent.destination = nextWaypoint.transform.position;
                }
            }
            // This step never pops itself; it re-sends the destination every frame until the queue
            // is rebuilt or cleared.
            myNavMeshAgent.speed = m_MoveSpeedMultiplier;
            m_Animator.speed = m_AnimSpeedMultiplier;
        }
    }

    void TravelToTarget()
    {
        // Re-targets whenever the destination no longer equals the waypoint's position.
        if (nextWaypoint != null && nextWaypoint.transform.position != myNavMeshAgent.destination)
        {
            SetTravelTarget();
        }

        // The general arrival radius is 1 unit.
        if (Vector3.Distance(transform.position, myNavMeshAgent.destination) < 1f)
        {
            if (nextWaypoint != null)
            {
                // Gather waypoint: pop, flag gathering and force a rebuild, so the queue becomes
                // GoToIngredient, CollectIngredient, ResetAI.
                if (nextWaypoint.GetComponent<RefugeeWaypoint>().myWaypointType == RefugeeManager.WaypointType.Gather)
                {
                    RemoveCurrentBehaviour();
                    gathering = true;
                    waypointItem = nextWaypoint.GetComponent<RefugeeWaypoint>().itemAtWaypoint;
                    Decide(true);
                }
                else if (nextWaypoint.GetComponent<RefugeeWaypoint>().myWaypointType == RefugeeManager.WaypointType.RidePlatform || nextWaypoint.GetComponent<RefugeeWaypoint>().myWaypointType == RefugeeManager.WaypointType.BuddyActivate)
                {
                    // Platform and buddy waypoints need a much tighter 0.1 before popping, so the
                    // refugee ends up on the spot itself.
                    if(Vector3.Distance(transform.position, myNavMeshAgent.destination) < 0.1)
                    {
                        RemoveCurrentBehaviour();
                    }
                }
                else
                {
                    // Plain waypoint: record it as used and announce it. Then either chain to the
                    // next visible, reachable waypoint without touching the queue, or, if none is
                    // in sight, slow down and pop.
                    usedWaypoints.Add(nextWaypoint);
                    if (refugeeReachedWaypoint != null)
                    {
                        refugeeReachedWaypoint(nextWaypoint);
                    }
                    nextWaypoint = null;

                    if (RefugeeWaypointReady())
                    {
                        SelectNextWaypoint(false);
                    }
                    else
                    {
                        if (myNavMeshAgent != null)
                        {
                            myNavMeshAgent.speed = 0.1f;
                        }

                        nextWaypoint = null;
                        RemoveCurrentBehaviour();

                        // If the queue is now empty, the state resets so the next think starts
                        // from none.
                        if (myBehaviours.Count == 0)
                        {
                            ResetAI();
                        }
                    }
                }
            }
            else
            {
                // No waypoint: this step simply finishes.
                RemoveCurrentBehaviour();

                if (myBehaviours.Count == 0)
                {
                    ResetAI();
                }
            }
        }
    }

    void GetOnPlatform()
    {
        // Reuses travel; with a RidePlatform waypoint it pops itself only within 0.1 units, which
        // moves the queue on to RidePlatform.
        TravelToTarget();
        // Move to platform
    }

    void RidePlatform()
    {
        // The agent stays disabled while riding so it does not fight whatever moves the transform;
        // PlayerLeftPlatform pops this step.
        myNavMeshAgent.enabled = false;
        // enable the platform script to move the refugee
    }

    void GetOffPlatform()
    {
        // The agent's position is synced to where the transform ended up before re-enabling it;
        // then the platform sequence completes.
        myNavMeshAgent.nextPosition = transform.position;
        myNavMeshAgent.enabled = true;
        RemoveCurrentBehaviour();
    }

    protected virtual void ForceThink()
    {
        // Bypasses both the think timer and the state-change check.
        Decide(true);
    }

    protected virtual void Wander()
    {
        // A new random turn of up to ±40 degrees is chosen every timeBetweenWander seconds (2 by
        // default), while movement happens every frame at Regular speed.
        if (timeToNextWander < Time.time)
        {
            timeToNextWander = Time.time + timeBetweenWander;
            AdjustHeading(RandomDirection(turningRadius[0]));
        }
        myNavigationSpeed = RefugeeManager.NavigationSpeed.Regular;
        MoveAlongHeading();
    }

    protected float RandomDirection(float maxTurnRadius)
    {
        float turnRandom = UnityEngine.Random.value;
        float changeDir = UnityEngine.Random.value;
        // For example, turnRandom 0.25 with max 40 gives 10, and changeDir 0.7 flips it to -10;
        // results span -max..max.
        float turn = turnRandom * maxTurnRadius;

        if (changeDir > 0.5)
        {
            turn *= -1;
        }

        return turn;
    }

    protected void SetHeadingByDestination(Vector3 destination)
    {

        // Vector3.Angle returns 0..180 regardless of side, so the x comparison mirrors it: 90
        // degrees toward a point with larger x becomes 270.
        heading = Vector3.Angle(Vector3.up, destination - (transform.position));

        if (transform.position.x < destination.x)
        {
            heading = 360 - heading;
        }
    }

    protected void AdjustHeading(float turn)
    {
        // Adding 360 before the modulo keeps the result non-negative for turns down to -360: 10 +
        // (-40) + 360 = 330.
        heading += turn;
        heading += 360;
        heading %= 360; // bound it between: 0 -> 360
    }

    protected void MoveAlongHeading()
    {
        float velocity = currentSpeed;

        // The lerp factor is the frame time, so the body eases toward the heading rather than
        // snapping. Translation is along local forward at currentSpeed units per second.
        transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(new Vector3(0, heading, 0)), Time.deltaTime); // spins around in real 3d aabb space
        transform.Translate(Vector3.forward * Time.deltaTime * velocity);

        
    }

    protected virtual float CalculateCurrentSpeed(RefugeeManager.NavigationSpeed myMode)
    {
        float speed = 0f;

        // Slow gives 1, Regular 2, Fast 4. Any other mode gives 0, which leaves the refugee
        // standing still in MoveAlongHeading.
        switch (myMode)
        {
            case RefugeeManager.NavigationSpeed.Slow:
                speed = (float)1f;
                break;
            case RefugeeManager.NavigationSpeed.Regular:
                speed = (float)2f;
                break;
            case RefugeeManager.NavigationSpeed.Fast:
                speed = (float)4f;
                break;
            default:
                break;
        }
        return speed;
    }

    public bool UsedWaypoint(RefugeeWaypoint checkWP)
    {
        bool isUsed = false;
        // Linear scan by reference; duplicates in the list give the same answer.
        foreach(RefugeeWaypoint usedWaypoint in usedWaypoints)
        {
            if(usedWaypoint == checkWP)
            {
                isUsed = true;
            }
        }

        return isUsed;
    }

    public void RemoveUsedWaypoint(RefugeeWaypoint removeWP)
    {
        // Walks backwards so RemoveAt doesn't shift unvisited entries. Every copy of the waypoint
        // is removed, letting it be chosen again.
        for(int i = usedWaypoints.Count -1; i >= 0; i--)
        {
            if(usedWaypoints[i] == removeWP)
            {
                usedWaypoints.RemoveAt(i);
            }
        }
    }




    IEnumerator CrossWalkableOffMeshLink()
    {
        // Turns on the agent's own traversal until it leaves the link, then turns it back off so
        // other links are not crossed automatically.
        myNavMeshAgent.autoTraverseOffMeshLink = true;
        while (myNavMeshAgent.isOnOffMeshLink)
        {
            yield return null;
        }
        myNavMeshAgent.autoTraverseOffMeshLink = false;
    }

    /// <summary>
    /// Two phases: up to 0.5 s lining up at the link start, then either a 0.5 s lerp to the end
    /// with a climb trigger, or a root-matched jump.
    /// </summary>
    IEnumerator DoOffMeshLinkAnimation(OffMeshLinkData data)
    {

        // Track where the REfugee is, and where they need to go.
        Vector3 startPosition = transform.position;
        float startYRotation = transform.eulerAngles.y;

        // Calculate where the Refugee needs to be rotated towards
        float endYRotation = Quaternion.LookRotation(data.endPos - data.startPos).eulerAngles.y;

        // Used for timing
        float timeMoving = 0.0f;
        float normalizedTime = 0.0f;
        bool needsToBeAnimated = true;

        // Move to the link's start and turn towards its end over time.
        while (needsToBeAnimated == true && timeMoving < 0.5f)
        {
            // Each pass advances by frame time and stops early once both position (0.1 units) and
            // yaw (0.1 degrees) are close; otherwise it runs the full 0.5 s.
            timeMoving = Mathf.Min(timeMoving + Time.deltaTime, 0.5f);
            normalizedTime = timeMoving / 0.5f;
            needsToBeAnimated = false;
            if(Vector3.Distance(transform.position, data.startPos) > 0.1f)
            {
                needsToBeAnimated = true;
                transform.position = Vector3.Lerp(startPosition, data.startPos, normalizedTime);
            }

            if (Mathf.Abs(transform.eulerAngles.y - endYRotation) > 0.1f)
            {
                needsToBeAnimated = true;
                transform.eulerAngles = new Vector3(transform.eulerAngles.x, Mathf.LerpAngle(startYRotation, endYRotation, normalizedTime), transform.eulerAngles.z);
            }
            yield return new WaitForEndOfFrame();
            
        }

        // Teleports the Refugee to the OffMeshLink's start.
        transform.position = data.startPos;
        // Switch to the new rotation goal
        endYRotation = Quaternion.LookRotation(data.endPos - transform.position).eulerAngles.y;
        // The position has just been snapped to the link start; the body now faces straight at the
        // link end.
        transform.eulerAngles = new Vector3(transform.eulerAngles.x, endYRotation, transform.eulerAngles.z);

        Debug.Log("Off mesh link type: " + data.linkType.ToString());
        // Every link type except jump-across is climbed.
        if (data.linkType != OffMeshLinkType.LinkTypeJumpAcross)
        {
            timeMoving = 0.0f;
            needsToBeAnimated = true;
            myAnimator.SetTrigger("ClimbUpObject");

            while(needsToBeAnimated == true && timeMoving < 0.5f)
            {
                timeMoving = Mathf.Min(timeMoving + Time.deltaTime, 0.5f);
                normalizedTime = timeMoving / 0.5f;
                needsToBeAnimated = false;
                if(Vector3.Distance(transform.position, data.endPos) > 0.1f)
                {
                    needsToBeAnimated = true;
                    // The lerp starts from the position recorded before phase one.
                    transform.position = Vector3.Lerp(startPosition, data.endPos, normalizedTime);
                }
                yield return new WaitForEndOfFrame();
            }
            // Completes the link and lets the agent move again.
            AnimationFinished();
             
        }
        else
        {
            // Jump off
            m_Animator.SetBool("RefugeeJump", true);

            // Physics are held off during the jump so the animation and MatchTarget drive the
            // body. This coroutine does not finish the link; RefugeeJumpEnd does.
            myRigidbody.useGravity = false;
            myRigidbody.constraints = RigidbodyConstraints.FreezeRotation;
            myRigidbody.isKinematic = true;
            isJumping = true;

            // Waits in fixed-update steps until the animator's base layer is in the jump state,
            // since MatchTarget acts on the current state.
            while (!myAnimator.GetCurrentAnimatorStateInfo(0).IsName("Refugee Jump"))
            {
                yield return new WaitForFixedUpdate();
            }

            if (debug)
            {
                Debug.DrawRay(data.endPos, Vector3.up, Color.red, 2f);
            }
            // Pulls the root onto the link end, facing along the link, between normalized times
            // min(0.12, current) and 0.55 of the jump clip.
            myAnimator.MatchTarget(data.endPos, Quaternion.LookRotation(data.endPos - data.startPos),
                                            AvatarTarget.Root, new MatchTargetWeightMask(Vector3.one, 1), Mathf.Min(0.12f, myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime), 0.55f);
        }
    }

    void AnimationFinished()
    {
        // Completing the link moves the agent onto its far side; clearing the flag allows the next
        // link to be handled.
        myNavMeshAgent.CompleteOffMeshLink();
        myNavMeshAgent.isStopped = false;
        offMeshAnimating = false;
    }
}

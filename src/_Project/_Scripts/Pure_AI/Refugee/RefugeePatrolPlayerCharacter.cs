/*
 * Moves a refugee around a looping list of patrol waypoints using a NavMeshAgent, and passes the
 * agent's motion to an Animator. Each frame Update calls RunAI. Think calls Decide once thinkNext
 * has passed, and Decide rebuilds the myBehaviours queue when the state changes. Act runs only the
 * front entry, which removes itself when it finishes. The FollowingWaypoint queue picks a
 * waypoint, sets it as the destination, waits for arrival, then blanks and resets the AI so that a
 * later Decide starts another leg. Off-mesh links pause normal navigation: jump links hand control
 * to the Animator and rigidbody, and other links run a scripted coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class RefugeePatrolPlayerCharacter : MonoBehaviour {
    public bool debug = false;
    public Transform debugDestination;

    /// <summary>
    /// Current AI state. Decide only replaces it with a state whose underlying int is at least as
    /// large, and ResetAI sets it back to none.
    /// </summary>
    public RefugeeManager.RefugeeState myState = RefugeeManager.RefugeeState.none;
    public RefugeeManager.NavigationSpeed myNavigationSpeed = RefugeeManager.NavigationSpeed.Regular;
    /// <summary>
    /// Queue of pending steps. Act runs only index 0, and each step removes itself with
    /// RemoveCurrentBehaviour when it is done. Start replaces whatever the inspector held with an
    /// empty list.
    /// </summary>
    public List<RefugeeManager.RefugeeBehaviours> myBehaviours;
    /// <summary>
    /// Seconds between Decide calls. thinkNext holds the Time.time after which Think may decide
    /// again.
    /// </summary>
    public float timeBetweenThink = 1f;
    public float maxSightDistance = 0f;
    public LayerMask sightLayerMask;
    public float thinkNext = 0f;
    List<int> turningRadius = new List<int>();

    public Item waypointItem;

    // navigation stuff
    public NavMeshAgent myNavMeshAgent;
    /// <summary>
    /// Start overwrites this with the Rigidbody on the same object.
    /// </summary>
    public Rigidbody myRigidbody;
    public List<RefugeeWaypoint> patrolPoints;
    /// <summary>
    /// Yaw in degrees, kept in [0,360) by AdjustHeading and read by MoveAlongHeading.
    /// </summary>
    public float heading = 0f;
    // Wandering
    public float timeBetweenWander = 2f;
    private float timeToNextWander = 0f;

    // Tracking
    private int currentWaypointIdx;

    // Waypoint Stuff
    private RefugeeWaypoint nextWaypoint;
    /// <summary>
    /// Set on arrival at a waypoint whose item is named Sneak, and sent to the Animator's Crouch
    /// parameter every frame.
    /// </summary>
    public bool sneaking = false;


    private Animator m_Animator;

    /// <summary>
    /// SetTravelTarget uses m_MoveSpeedMultiplier as the agent's speed. m_AnimSpeedMultiplier is
    /// the Animator playback speed while the refugee moves.
    /// </summary>
    [SerializeField] float m_MoveSpeedMultiplier = 1f;
    [SerializeField] float m_AnimSpeedMultiplier = 1f;
    private Vector3 move;
    const float k_Half = 0.5f;
    private float m_TurnAmount;
    private float m_ForwardAmount;
    private Vector3 m_GroundNormal;
    private float m_CapsuleHeight;
    private Vector3 m_CapsuleCenter;
    private CapsuleCollider m_Capsule;
    public float currentSpeed {
        get {
            return CalculateCurrentSpeed(myNavigationSpeed);
        }
    }
    public bool hasDestination {
        get {
            return false;
        }
    }

    public Animator myAnimator {
        get {
            return m_Animator;
        }
    }
    /// <summary>
    /// True from the first frame on an off-mesh link until RefugeeJumpEnd or AnimationFinished
    /// clears it, so the handling for each link starts only once.
    /// </summary>
    public bool offMeshAnimating = false;
    public bool isJumping = false;
    /// <summary>
    /// When a prefab is assigned and this is set, Update drops a print each time the refugee is
    /// more than distanceBetweenPrint from lastScentPrint. lastScentPrint starts at the world
    /// origin.
    /// </summary>
    public bool leaveScentTrial = false;
    public float distanceBetweenPrint = 2f;
    public Vector3 lastScentPrint = Vector3.zero;
    public GameObject scentPrintPrefab;

    private void Start() {
        myState = RefugeeManager.RefugeeState.none;
        thinkNext = Time.time + timeBetweenThink;
        myBehaviours = new List<RefugeeManager.RefugeeBehaviours>();
        turningRadius.Add(40);
        turningRadius.Add(15);
        turningRadius.Add(20);
        turningRadius.Add(25);
        turningRadius.Add(45);
        offMeshAnimating = false;
        myRigidbody = GetComponent<Rigidbody>();
    }
    void OnEnable() {
        // The Animator and capsule are fetched on every enable. UpdateAnimator and SetTravelTarget
        // read m_Animator without a null check.
        m_Animator = GetComponent<Animator>();
        m_Animator.speed = m_AnimSpeedMultiplier;
        m_Capsule = GetComponent<CapsuleCollider>();
        m_CapsuleHeight = m_Capsule.height;
        m_CapsuleCenter = m_Capsule.center;
    }
    void OnDisable() {
    }

    private void Update() {
        RunAI();
        // Animation input comes from the agent's velocity, clamped below to length 1.
        move = myNavMeshAgent.velocity;
        // slow force to one if it's too fast:
        if (move.magnitude > 1f) {
            move.Normalize();
        }
        // Converted to local space so that x is sideways and z is forward. For example, a local
        // velocity of (1,0,0) gives Turn = Atan2(1,0) ≈ 1.57 radians and Forward = 0.
        move = transform.InverseTransformDirection(move);
        move = Vector3.ProjectOnPlane(move, m_GroundNormal);
        m_TurnAmount = Mathf.Atan2(move.x, move.z);
        m_ForwardAmount = move.z;
        UpdateAnimator(move);
        // A debug target overrides, every frame, whatever destination the AI set.
        if (debugDestination != null) {
            myNavMeshAgent.destination = debugDestination.position;
        }

        if (scentPrintPrefab != null && leaveScentTrial && Vector3.Distance(transform.position, lastScentPrint) > distanceBetweenPrint) {
            lastScentPrint = transform.position;
            GameObject clone = Instantiate(scentPrintPrefab);
            clone.transform.position = transform.position;
        }
    }
    /// <summary>
    /// Undoes the jump setup from UpdateAnimator: gravity and agent position sync come back, the
    /// rigidbody becomes non-kinematic with all movement frozen, and the off-mesh guard clears.
    /// </summary>
    public void RefugeeJumpEnd() {
        myRigidbody.useGravity = true;
        myRigidbody.constraints = RigidbodyConstraints.FreezeAll;
        myRigidbody.isKinematic = false;
        offMeshAnimating = false;
        myNavMeshAgent.updatePosition = true;
        isJumping = false;
    }
    void UpdateAnimator(Vector3 move) {
        if (myNavMeshAgent.isOnOffMeshLink) {
            Debug.Log(myNavMeshAgent.updatePosition.ToString());
            if (!offMeshAnimating) {
                offMeshAnimating = true;
                // For jump-across links, the agent stops writing the position, the Animator plays
                // RefugeeJump, and the rigidbody becomes kinematic without gravity.
                if (myNavMeshAgent.currentOffMeshLinkData.linkType == OffMeshLinkType.LinkTypeJumpAcross) {
                    myNavMeshAgent.updatePosition = false;
                    m_Animator.SetBool("RefugeeJump", true);

                    myRigidbody.useGravity = false;
                    myRigidbody.constraints = RigidbodyConstraints.FreezeRotation;
                    myRigidbody.isKinematic = true;
                    isJumping = true;
                } else {
                    // Other link types stop the agent while the coroutine moves the transform.
                    // AnimationFinished resumes the agent.
                    myNavMeshAgent.isStopped = true;
                    StartCoroutine(DoOffMeshLinkAnimation(myNavMeshAgent.currentOffMeshLinkData));
                }
            }
        }
        // update the animator parameters
        m_Animator.SetFloat("Forward", m_ForwardAmount, 0.1f, Time.deltaTime);
        // Forward and Turn are damped over 0.1 s, so sudden velocity changes blend in. OnGround is
        // always reported as true.
        m_Animator.SetFloat("Turn", m_TurnAmount, 0.1f, Time.deltaTime);
        m_Animator.SetBool("Crouch", sneaking);
        m_Animator.SetBool("OnGround", true);

        // the anim speed multiplier allows the overall speed of walking/running to be tweaked in the inspector,
        // which affects the movement speed because of the root motion.
        if (move.magnitude > 0) {
            // The multiplier applies only while the refugee moves. When it is still, playback
            // falls back to normal speed.
            m_Animator.speed = m_AnimSpeedMultiplier;
        } else {
            m_Animator.speed = 1;
        }
    }

    protected virtual void RunAI() {
        Think();
        Act();
    }

    protected virtual void Think() {
        // Decide runs at most once per timeBetweenThink seconds, while Act still runs every frame.
        if (thinkNext < Time.time) {
            Decide();
        }
    }

    protected RefugeeManager.RefugeeState UpdateAIState() {
        return RefugeeManager.RefugeeState.FollowingWaypoint;
    }

    bool RefugeeWaypointReady() {
        return true;
    }

    bool CheckIfWaypointVisible(Vector3 waypoint) {
        return true;
    }

    protected virtual void Decide() {
        Decide(false);
    }

    /// <summary>
    /// Mathf.Max on the enum's int values means that a lower-valued state from UpdateAIState never
    /// replaces the current one. With force set, the queue is rebuilt even when the state is
    /// unchanged, which restarts the sequence at its first step.
    /// </summary>
    protected virtual void Decide(bool force) {
        RefugeeManager.RefugeeState newState = UpdateAIState();
        newState = (RefugeeManager.RefugeeState)Mathf.Max((int)myState, (int)newState);
        if (debug) {
            Debug.Log("NewState: " + newState);
        }
        if (force || newState != myState) {
            myState = newState;
            ClearBehaviours();
            SetBehaviours();
        }
        // The next decision is scheduled whether or not anything changed.
        thinkNext = Time.time + timeBetweenThink;
    }

    protected virtual void ResetAI() {
        if (debug) {
            Debug.Log("Refugee.ResetAI()", this);
        }
        myState = RefugeeManager.RefugeeState.none;
        ClearBehaviours();
    }

    /// <summary>
    /// A speed of 0.1 nearly halts the agent until SetTravelTarget restores m_MoveSpeedMultiplier.
    /// Clearing nextWaypoint makes SetTravelTarget and TravelToTarget reset the AI if they run
    /// before a new waypoint is picked.
    /// </summary>
    void SetBlankState() {
        if (myNavMeshAgent != null) {
            myNavMeshAgent.speed = 0.1f;
        }
        nextWaypoint = null;
    }

    protected virtual void RemoveCurrentBehaviour() {
        if (debug) {
            Debug.Log("Base_AI.RemoveCurrentBehaviour()", this);
        }
        // A null or empty queue is left as it is.
        if (myBehaviours != null && myBehaviours.Count > 0) {
            myBehaviours.RemoveAt(0);
        }
    }

    protected virtual void ClearBehaviours() {
        myBehaviours.Clear();
    }

    protected virtual void SetBehaviours() {
        if (debug) {
            Debug.Log("Base_AI.SetBehaviours()", this);
        }
        switch (myState) {
            case RefugeeManager.RefugeeState.none:
            break;
            case RefugeeManager.RefugeeState.FollowingWaypoint:
            if (debug) {
                Debug.Log("Base_AI.SetBehaviours().FollowingWaypoint", this);
            }
            // The order matters. The waypoint must be chosen before SetTravelTarget reads it, and
            // the final ResetAI step returns the state to none so that a later Decide starts
            // another leg.
            myBehaviours.Add(RefugeeManager.RefugeeBehaviours.SelectNextWaypoint);
            myBehaviours.Add(RefugeeManager.RefugeeBehaviours.setTravelTarget);
            myBehaviours.Add(RefugeeManager.RefugeeBehaviours.travelToTarget);
            myBehaviours.Add(RefugeeManager.RefugeeBehaviours.ResetAI);
            break;
            default:
            break;
        }
    }

    protected virtual void Act() {
        // Only the front step runs each frame. A step that cannot finish stays at the front and is
        // retried on the next frame.
        if (myBehaviours.Count > 0) {
            switch (myBehaviours[0]) {
                case RefugeeManager.RefugeeBehaviours.SelectNextWaypoint:
                SelectNextWaypoint();
                break;
                case RefugeeManager.RefugeeBehaviours.setTravelTarget:
                SetTravelTarget();
                break;
                case RefugeeManager.RefugeeBehaviours.travelToTarget:
                TravelToTarget();
                break;
                case RefugeeManager.RefugeeBehaviours.ResetAI:
                // SetBlankState runs first so the agent slows and the old waypoint is dropped
                // before the state returns to none.
                SetBlankState();
                ResetAI();
                break;
            }
        }
    }
    void SelectNextWaypoint() {
        SelectNextWaypoint(true);
    }
    void SelectNextWaypoint(bool removeBehaviour) {
        if (patrolPoints != null && patrolPoints.Count > 0) {
            // The index advances before it is used. With three points and the index at 0, the
            // picks are point 1, then 2, then 0 through the modulo. With no patrol points the step
            // is not removed and is retried every frame.
            currentWaypointIdx++;
            currentWaypointIdx = currentWaypointIdx % patrolPoints.Count;
            nextWaypoint = patrolPoints[currentWaypointIdx];
            if (removeBehaviour) {
                RemoveCurrentBehaviour();
            }
        }
    }

    void SetTravelTarget() {
        // If a waypoint exists but the agent does not, neither branch runs and this step repeats
        // each frame. If there is no waypoint, the queue is dropped and the AI resets.
        if (myNavMeshAgent != null && nextWaypoint != null) {
            myNavMeshAgent.destination = nextWaypoint.transform.position;
            myNavMeshAgent.speed = m_MoveSpeedMultiplier;
            m_Animator.speed = m_AnimSpeedMultiplier;
            RemoveCurrentBehaviour();
        } else if (nextWaypoint == null) {
            ClearBehaviours();
            ResetAI();
        }
    }

    void TravelToTarget() {
        // The destination is sent again if the waypoint has moved, so a moving waypoint is
        // followed.
        if (nextWaypoint != null && nextWaypoint.transform.position != myNavMeshAgent.destination) {
            myNavMeshAgent.destination = nextWaypoint.transform.position;
        }
        if (nextWaypoint != null) {
            // Arrival means being within 1 unit of the destination.
            if (Vector3.Distance(transform.position, myNavMeshAgent.destination) < 1f) {
                if (nextWaypoint != null) {
                    sneaking = false;
                    // sneaking is cleared on every arrival and set only when the waypoint's item
                    // is named exactly Sneak, so it lasts until the next arrival.
                    if (nextWaypoint.itemAtWaypoint != null && nextWaypoint.itemAtWaypoint.name == "Sneak") {
                        Debug.Log(string.Concat("nextWaypoint.itemAtWaypoint:", nextWaypoint.itemAtWaypoint, " nextWaypoint.itemAtWaypoint.name:", nextWaypoint.itemAtWaypoint.name));
                        sneaking = true;
                    }
                    RemoveCurrentBehaviour();
                    // If the queue ran out here, the AI resets at once instead of waiting for a
                    // ResetAI step.
                    if (myBehaviours.Count == 0) {
                        ResetAI();
                    }
                } else {
                    RemoveCurrentBehaviour();
                    if (myBehaviours.Count == 0) {
                        ResetAI();
                    }
                }
            }
        } else {
            ResetAI();
        }
    }
    protected virtual void ForceThink() {
        Decide(true);
    }

    /// <summary>
    /// Returns a turn whose size is between 0 and maxTurnRadius and whose sign is random. For
    /// example, max 40, random 0.25 and direction 0.8 give -10.
    /// </summary>
    protected float RandomDirection(float maxTurnRadius) {
        float random = Random.value;
        float direction = Random.value;
        float turn = random * maxTurnRadius;
        if (direction > 0.5) {
            turn *= -1;
        }
        return turn;
    }

    protected void SetHeadingByDestination(Vector3 destination) {
        // The angle from world up to the offset lies between 0 and 180 degrees. It is mirrored to
        // 360 minus that value when the destination has the larger x, so 90 becomes 270.
        heading = Vector3.Angle(Vector3.up, destination - transform.position);
        if (transform.position.x < destination.x) {
            heading = 360 - heading;
        }
    }

    protected void AdjustHeading(float turn) {
        heading += turn;
        // Adding 360 before the modulo keeps the result in [0,360) for turns down to -360. Heading
        // 10 with turn -30 gives -20, then 340.
        heading += 360;
        heading %= 360;
    }

    protected void MoveAlongHeading() {
        float aiMoveSpeed = currentSpeed;
        // Rotation eases toward the heading yaw by a Time.deltaTime fraction each frame. The body
        // moves forward along its current facing at currentSpeed units per second.
        transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(new Vector3(0, heading, 0)), Time.deltaTime);
        transform.Translate(Vector3.forward * Time.deltaTime * aiMoveSpeed);
    }

    /// <summary>
    /// Slow, Regular and Fast map to 1, 2 and 4. Any other mode gives 0.
    /// </summary>
    protected virtual float CalculateCurrentSpeed(RefugeeManager.NavigationSpeed myMode) {
        float myRetVal = 0f;
        switch (myMode) {
            case RefugeeManager.NavigationSpeed.Slow:
            myRetVal = 1f;
            break;
            case RefugeeManager.NavigationSpeed.Regular:
            myRetVal = 2f;
            break;
            case RefugeeManager.NavigationSpeed.Fast:
            myRetVal = 4f;
            break;
            default:
            break;
        }
        return myRetVal;
    }

    IEnumerator DoOffMeshLinkAnimation(OffMeshLinkData data) {
        Vector3 startPosition = transform.position;
        float startYRotation = transform.eulerAngles.y;
        // The yaw the refugee must face to look from the link start toward its end.
        float targetYRotation = Quaternion.LookRotation(data.endPos - data.startPos).eulerAngles.y;
        float duration = 0.5f;

        // orient the refugee to the correct yaw before starting animation
        float timer = 0f;
        float t = 0.0f;
        bool keepLerping = true;
        // Phase one lasts at most 0.5 s: the refugee slides to the link start and turns to
        // targetYRotation. The loop ends early once both are within 0.1.
        while (keepLerping && timer < duration) {
            timer = Mathf.Min(timer + Time.deltaTime, duration);
            t = timer / duration;
            keepLerping = false;
            if (Vector3.Distance(transform.position, data.startPos) > 0.1f) {
                keepLerping = true;
                transform.position = Vector3.Lerp(startPosition, data.startPos, t);
            }
            if (Mathf.Abs(transform.eulerAngles.y - targetYRotation) > 0.1f) {
                keepLerping = true;
                transform.eulerAngles = new Vector3(transform.eulerAngles.x, Mathf.LerpAngle(startYRotation, targetYRotation, t), transform.eulerAngles.z);
            }
            yield return new WaitForEndOfFrame();
        }

        myAnimator.SetTrigger("ClimbUpObject");
        // Phase two starts from wherever phase one left the transform.
        startPosition = transform.position;

        timer = 0f;
        keepLerping = true;

        // The refugee slides to the link end over at most 0.5 s while the climb animation plays.
        while (keepLerping && timer < duration) {
            timer = Mathf.Min(timer + Time.deltaTime, duration);
            t = timer / duration;
            keepLerping = false;
            if (Vector3.Distance(transform.position, data.endPos) > 0.1f) {
                keepLerping = true;
                transform.position = Vector3.Lerp(startPosition, data.endPos, t);
            }
            yield return new WaitForEndOfFrame();
        }

        AnimationFinished();
    }

    /// <summary>
    /// Hands control back to the agent: the link is marked done, movement resumes, and
    /// offMeshAnimating clears so the next link can start.
    /// </summary>
    void AnimationFinished() {
        myNavMeshAgent.CompleteOffMeshLink();
        myNavMeshAgent.isStopped = false;
        offMeshAnimating = false;
    }
}

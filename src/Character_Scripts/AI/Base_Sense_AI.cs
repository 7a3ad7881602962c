using UnityEngine;
using UnityEngine.AI;
using System.Collections;
using System.Collections.Generic;

public class Base_Sense_AI : Base_AI
{
    public delegate void AIStatusChanged(Base_Sense_AI theAI, AIStatus status);
    public static event AIStatusChanged aIStatusChanged;

    public enum AIStatus { none, hide, move, gather }


    #region Inspector

    public NavmeshAgentContainer navAgentContainer; // Set to something in the editor if you want to manage nav mesh positioning faster

    [Header("Target Tracking")]
    public AITarget currentTarget;

    protected AITarget temporaryTarget;
    public List<AITarget> targets;  // The AI will build a list of possible targets.
    public List<AITargetManager.AITargetType> myRelevantTargetTypes;

    //A list of targets to permanently ignore
    public List<AITarget> targetsToIgnore;

    // Animation Script
    public CharacterAnimation myAnimationScript;

    public float noiseFollowDuration = 5f; //how long the ai will follow a player noise
    public float targetReachedDistance; //How close to the target marker I need to be before it is removed

    [Header("Hearing")]
    public float hearingModifier;
    public int noiseImportance;

    // Navmesh agent settings
    public NavMeshAgent myNavMeshAgent;
    public NavMeshObstacle myNavMeshObstacle; // We still need to be able to turn these off (intersecting AI will shuffle back and forth).  Set them in the inspector

    protected bool
        _internalNavMeshAgentUpdatePosition = true,
        _internalNavMeshAgentUpdateRotation = true;
    bool
        _internalNavMeshAgentEnabled = true,
        _internalNavMeshAgentUpdateUpAxis = true;
    /// <summary>
    /// _externalUpdateUpAxis has no initializer and starts false, so every push of updateUpAxis
    /// leaves it off until externalUpdateUpAxis is set true.
    /// </summary>
    protected bool
        _externalUpdatePosition = true,
        _externalUpdateRotation = true,
        _externalEnabled = true,
        _externalUpdateUpAxis;

    protected bool waitForAnimationToMove = false;

    // Movement and animation state
    protected Vector3 move;
    protected const float k_Half = 0.5f;
    protected float m_TurnAmount;
    protected float m_ForwardAmount;
    protected Vector3 m_GroundNormal;
    protected float m_CapsuleHeight;
    protected Vector3 m_CapsuleCenter;
    protected CapsuleCollider m_Capsule;

    protected Coroutine currentCoroutine;

    public NavMeshLink myLinkData
    {
        get;
        protected set;
    }

    /// <summary>
    /// Each agent flag is pushed as internal AND external, so either side can switch a feature off
    /// and both must agree to turn it on. A setter re-applies only its own flag, and nothing is
    /// pushed while myNavMeshAgent is null.
    /// </summary>
    protected bool internalNavMeshAgentEnabled
    {
        get
        {
            return _internalNavMeshAgentEnabled;
        }
        set
        {
            _internalNavMeshAgentEnabled = value;
            if (myNavMeshAgent != null)
            {
                myNavMeshAgent.enabled = _internalNavMeshAgentEnabled && _externalEnabled;
            }
        }
    }
    protected bool internalNavMeshAgentUpdateUpAxis
    {
        get
        {
            return _internalNavMeshAgentUpdateUpAxis;
        }
        set
        {
            _internalNavMeshAgentUpdateUpAxis = value;
            if (myNavMeshAgent != null)
            {
                myNavMeshAgent.updateUpAxis = _internalNavMeshAgentUpdateUpAxis && _externalUpdateUpAxis;
            }
        }
    }
    public bool externalUpdatePosition
    {
        get
        {
            return _externalUpdatePosition;
        }
        set
        {
            _externalUpdatePosition = value;
            if (myNavMeshAgent != null)
            {
                myNavMeshAgent.updatePosition = _internalNavMeshAgentUpdatePosition && _externalUpdatePosition;
            }
        }
    }
    public bool externalUpdateRotation
    {
        get
        {
            return _externalUpdateRotation;
        }
        set
        {
            _externalUpdateRotation = value;
            if (myNavMeshAgent != null)
            {
                myNavMeshAgent.updateRotation = _internalNavMeshAgentUpdateRotation && _externalUpdateRotation;
            }
        }
    }
    public bool externalEnabled
    {
        get
        {
            return _externalEnabled;
        }
        set
        {
            _externalEnabled = value;
            if (myNavMeshAgent != null)
            {
                myNavMeshAgent.enabled = _internalNavMeshAgentEnabled && _externalEnabled;
            }
        }
    }
    public bool externalUpdateUpAxis
    {
        get
        {
            return _externalUpdateUpAxis;
        }
        set
        {
            _externalUpdateUpAxis = value;
            if (myNavMeshAgent != null)
            {
                myNavMeshAgent.updateUpAxis = _internalNavMeshAgentUpdateUpAxis && _externalUpdateUpAxis;
            }
        }
    }

    bool _underTimelineControl = false;
    public bool underTimelineControl
    {
        get
        {
            return _underTimelineControl;
        }
        protected set
        {
            _underTimelineControl = value;
        }
    }

    //Animation Speed Multipliers
    [Header("Animation Speed Multipliers")]
    [SerializeField]
    private float m_MoveSpeedMultiplier = 1f;
    [SerializeField]
    private float m_AnimSpeedMultiplier = 1f; // The same as above, but for over all animation speed.  
    //  Merged with move speed multiplier, but without a locomotion script to interpret move speed, we're separating it.

    public Transform groupIconPositionTransform;    // Add a child empty object to use a custom placement for this character's group icon
    [Header("Group Icon Controls")]
    public Vector3 groupIconPositionOffset = new Vector3(0f, 1f, 0f);   // If no position transform is provided, the icon uses type height value and this	

    protected RigidbodyConstraints previousConstraints;
    protected bool previousUseGravity;
    protected bool previousIsKinematic;

    public float maxWanderDistance = 10f; //The AI can travel 10inches from its current spot when wandering.  Not how far it can GO.

    //Animation Speed Controls
    [SerializeField]
    private float m_timeToSpeedCheck = 0.1f; // This is the current time until the next speed check
    private float m_minTimeToSpeedCheck = 0.1f;
    private float m_maxTimeToSpeedCheck = 0.2f;
    #endregion


    #region Get/Set

    AIStatus m_currentStatus = AIStatus.none;
    public AIStatus currentStatus
    {
        get
        {
            return m_currentStatus;
        }
        set
        {
            // The event fires only when the value changes, and before it is stored. A handler
            // reading theAI.currentStatus still sees the old status; the new one comes in as the
            // argument.
            if (aIStatusChanged != null && m_currentStatus != value)
            {
                aIStatusChanged(this, value);
            }
            m_currentStatus = value;
        }
    }

    #endregion


    #region MonoBehaviour

    protected override void OnEnable()
    {
        base.OnEnable();
        // These are static events, so the handlers must be removed in OnDisable or a disabled AI
        // keeps reacting to noises and target changes.
        NoiseManager.noiseMadeAt += NoiseManager_noiseMadeAt;
        AITargetManager.targetLost += AITargetManager_targetLost;
        // A random first delay spreads the terrain checks of AIs enabled on the same frame.
        m_timeToSpeedCheck = Random.Range(m_minTimeToSpeedCheck, m_maxTimeToSpeedCheck);

        m_Animator = GetComponent<Animator>();
        if (m_Animator != null)
        {
            m_Animator.speed = m_AnimSpeedMultiplier; // Set the animator's actual speed
        }

        AITargetManager.removeTargetsOfType += AITargetManager_removeTargetsOfType;

        if (navAgentContainer != null)
        {
            navAgentContainer.Register(myNavMeshAgent);
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        NoiseManager.noiseMadeAt -= NoiseManager_noiseMadeAt;
        AITargetManager.targetLost -= AITargetManager_targetLost;
        AITargetManager.removeTargetsOfType -= AITargetManager_removeTargetsOfType;

        if (navAgentContainer != null)
        {
            navAgentContainer.Unregister(myNavMeshAgent);
        }
    }


    /// <summary>
    /// Removes all targets of a certain type
    /// </summary>
    void AITargetManager_removeTargetsOfType(AITargetManager.AITargetType forgetType)
    {
        // Walked backwards so RemoveAt does not skip the next entry.
        for (int i = targets.Count - 1; i >= 0; --i)
        {
            if (targets[i].myType == forgetType)
            {
                targets.RemoveAt(i);
            }
        }
        // Losing the current target this way resets the AI so it can pick again.
        if (currentTarget != null && currentTarget.myType == forgetType)
        {
            currentTarget = null;
            ResetAI();
        }
    }

    protected override void Update()
    {
        base.Update();

        if (m_Animator != null)
        {
            if (aIRace == AIEnum.AIRace.Mouse || aIRace == AIEnum.AIRace.Rat)
            {
                if (myNavigationSpeed == AIEnum.NavigationSpeed.Stationary)
                {
                    m_TurnAmount = 0f;
                    move = Vector2.zero;
                    m_ForwardAmount = 0f;
                }
                else
                {
                    // Velocity is capped at length 1, turned into local space and flattened onto
                    // the ground plane.
                    move = myNavMeshAgent.velocity;
                    if (move.magnitude > 1f) move.Normalize();
                    move = transform.InverseTransformDirection(move);
                    move = Vector3.ProjectOnPlane(move, m_GroundNormal);

                    // Atan2 over PI maps the heading to -1..1: straight ahead is 0, straight right
                    // 0.5, straight back 1.
                    m_TurnAmount = Mathf.Atan2(move.x, move.z) / Mathf.PI;
                    if (debug) Debug.Log("Turn amount: " + m_TurnAmount.ToString(), this);

                    // A zero modifier would zero the forward amount, so it is forced to 1.
                    if (m_TerrainSpeedModifier == 0f)
                    {
                        m_TerrainSpeedModifier = 1f; //failsafe
                    }

                    m_ForwardAmount = move.z * m_TerrainSpeedModifier;
                }

            }
        }
        UpdateAnimator(move);
    }

    protected override void UpdateAnimator(Vector3 move)
    {
        if (m_Animator != null)
        {
            if (aIRace == AIEnum.AIRace.Rat)
            {
                // Forward is the local forward speed scaled into 0..1. For example, move.z 1 and
                // currentSpeed 3 over a divisor of 6 give 0.5. Inside this branch aIRace is Rat,
                // so the very-fast divisor is the one used.
                float speedValue = move.z;
                if (myNavigationSpeed != AIEnum.NavigationSpeed.Stationary)
                {
                    speedValue *= currentSpeed; // We need to multiply the move vector by the speed to get the correct animation speed
                }
                if (myNavigationSpeed == AIEnum.NavigationSpeed.VeryFast ||
                    myNavigationSpeed == AIEnum.NavigationSpeed.Fast ||
                    aIRace == AIEnum.AIRace.Rat)
                {
                    speedValue /= AIVeryFastSpeedModifier;
                }
                else
                {
                    speedValue /= AINormalSpeedModifier; // If we're not moving very fast, but moving, we need to divide the move value by normal move speed to get a number we can use
                }
                speedValue = Mathf.Clamp01(speedValue); // We should never get a move value that is higher than 1f

                if (aIRace == AIEnum.AIRace.Rat)
                {
                    // Damped over 0.1 s so the animator eases between values.
                    m_Animator.SetFloat("Forward", speedValue, 0.1f, Time.deltaTime);
                    m_Animator.SetFloat("Turn", m_TurnAmount, 0.1f, Time.deltaTime);
                    m_Animator.SetBool("OnGround", true); // We're always on the ground, Rats don't jump
                }

                if (GetType() != typeof(Rat_AI) && GetType() != typeof(Rat_Archer_AI))
                {
                    if (myAnimationScript == null)
                    {
                        m_Animator.SetBool("Crouch", false);
                    }
                }
                if (move.magnitude > 0f)
                {
                    m_Animator.speed = m_AnimSpeedMultiplier;
                }
                else
                {
                    m_Animator.speed = m_AnimSpeedMultiplier;
                }
            }
        }
    }

    protected virtual void NoiseManager_noiseMadeAt(Vector3 position, float volume, NoiseManager.NoiseType type)
    {
        // Heard within volume times hearingModifier: volume 10 with modifier 0.5 reaches 5 units.
        if (Vector3.Distance(transform.position, position) <= volume * hearingModifier)
        {
            // A sound only competes when there is no target, when the target is itself a sound, or
            // when the target ranks below the importance of sound targets.
            if (currentTarget == null
                || currentTarget.myType == AITargetManager.AITargetType.Sound
                || currentTarget.importance < Singleton<AITargetManager>.instance.ImportanceValueForType(AITargetManager.AITargetType.Sound))
            {
                // Earlier sound targets are dropped so only the newest noise is followed, and each
                // removal goes through RemoveTarget, which resets the AI. The new target becomes
                // current only if a sound was current; otherwise it waits on the list for
                // ChooseTarget.
                bool removedCurrentNoiseTarget = RemoveCurrentNoiseTargets();
                AITarget newTarget = Singleton<AITargetManager>.instance.CreateTarget(position, AITargetManager.AITargetType.Sound);
                if (newTarget != null)
                {
                    newTarget.ExpireAfter(noiseFollowDuration);
                    targets.Add(newTarget);

                    if (removedCurrentNoiseTarget)
                    {
                        currentTarget = newTarget;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Moves every sound target to the new noise and restarts its expiry instead of creating a
    /// target. Returns true when the current target is among them. Nothing changes if the noise is
    /// out of hearing range.
    /// </summary>
    protected bool MoveCurrentNoiseTarget(Vector3 newPosition, float volume)
    {
        bool returnResult = false;
        if (Vector3.Distance(transform.position, newPosition) <= volume * hearingModifier)
        {
            if (targets != null && targets.Count > 0)
            {
                for (int i = targets.Count - 1; i >= 0; i--)
                {
                    if (targets[i] != null && targets[i].myType == AITargetManager.AITargetType.Sound)
                    {
                        if (currentTarget == targets[i])
                        {
                            returnResult = true;
                        }
                        targets[i].transform.position = newPosition;
                        targets[i].ExpireAfter(noiseFollowDuration);
                    }
                }
            }
        }
        return returnResult;
    }

    protected bool RemoveCurrentNoiseTargets()
    {
        bool returnResult = false;
        if (targets != null && targets.Count > 0)
        {
            // Walked backwards so removals don't shift entries not yet visited. A target that
            // RemoveTarget re-appends lands past the index and is not visited again.
            for (int i = targets.Count - 1; i >= 0; i--)
            {
                if (targets[i].myType == AITargetManager.AITargetType.Sound)
                {
                    if (currentTarget == targets[i])
                    {
                        returnResult = true;
                    }
                    RemoveTarget(targets[i]);
                }
            }
        }
        return returnResult;
    }

    protected void AITargetManager_targetLost(AITarget lostTarget)
    {
        if (debug) Debug.Log("Base_Sense_AI.AITargetManager_targetLost(" + lostTarget.name + ")", this);
        targets.Remove(lostTarget);
        if (currentTarget == lostTarget)
        {
            currentTarget = null;
            ResetAI();
        }
    }

    protected override void Start()
    {
        base.Start();
        if (targets == null)
        {
            targets = new List<AITarget>();
        }
    }

    protected override void RunAI()
    {
        base.RunAI();
    }

    #endregion

    #region Get/Set Terrain Speed Modifiers

    protected void GetTerrainModifiers()
    {
        if (m_timeToSpeedCheck > 0)
        {
            m_timeToSpeedCheck -= Time.deltaTime;
        }
        else
        {
            m_timeToSpeedCheck = Random.Range(m_minTimeToSpeedCheck, m_maxTimeToSpeedCheck);
            // The LayerModifiers value is an offset from 1: -0.3 gives 0.7. Anything below -1
            // clamps to 0, which the zero checks in Update and ChangeSpeed then replace with 1.
            m_TerrainSpeedModifier = Singleton<LayerModifiers>.instance.GetSpeedModifier(myNavMeshAgent) + 1f;
            if (m_TerrainSpeedModifier < 0)
            {
                m_TerrainSpeedModifier = 0;
            }
        }
    }
    #endregion

    #region AI Control

    /// <summary>
    /// This class should choose a current target ASAP.
    /// BT functionality below.
    /// Look for a target.
    ///     Move to the target.
    /// else Wander.
    /// </summary>

    #region Decisions

    protected override AIEnum.AIState UpdateAIState()
    {
        // The base state is always overwritten. No target and an empty list means search, a filled
        // list means chooseTarget, and any current target means travelToTarget.
        AIEnum.AIState returnState = base.UpdateAIState();

        if (currentTarget == null)
        { // If we don't have a current target, we need to find a new one
            if (targets.Count <= 0)
            { // If we don't have any targets at all, we should search
                returnState = AIEnum.AIState.search;
            }
            if (targets.Count > 0)
            { // If we have a target that might not be set, but we do have something on our list, we need to figure it out
                returnState = AIEnum.AIState.chooseTarget;
            }
        }
        else
        { // If we have a target, we're heading in that direction until we're done
            returnState = AIEnum.AIState.travelToTarget;
        }

        return returnState;
    }

    // Animal AI Visual Range Disable:
    protected override void DecideAIState(bool force)
    {
        base.DecideAIState(force);

        if (myAIVision != null)
        {
            // Vision stays on unless the state is sleep and the behaviour list is empty or starts
            // with sleep.
            myAIVision.gameObject.SetActive(myState != AIEnum.AIState.sleep || (myBehaviours.Count != 0 && myBehaviours[0] != AIEnum.AIBehaviours.sleep));
        }
    }
    #endregion


    #region Behaviours

    ////These controls determine the current thought the AI is thinking about
    ////They can literally choose different state machines.
    ////For example, chase a player may use several different AI parts to choose the player,
    ////chase the player, run from the player dependening on the logic loop for the anim.
    ////Idle for instance might have a check in it to sit, or pick flowers.
    ////If the AI design tells us a character should pick a random activity from a list of options
    ////that can all be done at various times, we could have chooseActivity choose randomly between any of the outcomes as  players.
    ////As long as it always returns true in a filter so we always get something.  we can also make it mandated as a system event.
    protected override void SetBehaviours()
    {
        // Behaviours are appended and run front first, and each pops itself with
        // RemoveCurrentBehaviour when done. The search steps must keep this order, since
        // StartLookingForTargets resets the timer LookForTargets uses.
        if (debug) Debug.Log("Base_Sense_AI.SetBehaviours()\nCurrent State: " + myState.ToString(), this);
        switch (myState)
        {
            case AIEnum.AIState.wander:
                myBehaviours.Add(AIEnum.AIBehaviours.wander);
                break;
            case AIEnum.AIState.chooseTarget:
                myBehaviours.Add(AIEnum.AIBehaviours.chooseTarget);
                break;
            case AIEnum.AIState.search:
                myBehaviours.Add(AIEnum.AIBehaviours.travelToSearchLocation);
                myBehaviours.Add(AIEnum.AIBehaviours.startLookingForTargets);
                myBehaviours.Add(AIEnum.AIBehaviours.lookForTargets);
                myBehaviours.Add(AIEnum.AIBehaviours.endSearch);
                break;
            case AIEnum.AIState.travelToTarget:
                myBehaviours.Add(AIEnum.AIBehaviours.setTravelTarget); // - Implemented
                myBehaviours.Add(AIEnum.AIBehaviours.travelToTarget); // - Implemented
                break;
        }
    }

    /// <param name="currentBehaviour"></param>
    /// <returns> If the AI's status is being managed. </returns>
    protected virtual bool UpdateAIStatus(AIEnum.AIBehaviours currentBehaviour)
    {
        // Returns true only for moving behaviours. Everything else becomes none in SetAIStatus
        // unless an override claims it.
        switch (currentBehaviour)
        {
            case AIEnum.AIBehaviours.wander:
                currentStatus = AIStatus.move;
                return true;
            case AIEnum.AIBehaviours.travelToSearchLocation:
                currentStatus = AIStatus.move;
                return true;
            case AIEnum.AIBehaviours.travelToTarget:
                currentStatus = AIStatus.move;
                return true;
        }
        return false;
    }

    /// <summary>
    /// Custom AI behaviours will change the status from none if they need to
    /// </summary>
    protected virtual void SetAIStatus(AIEnum.AIBehaviours currentBehaviour)
    {
        if (!UpdateAIStatus(currentBehaviour))
        {
            currentStatus = AIStatus.none;
        }
    }

    protected override void ChooseBehaviour()
    {
        if (myBehaviours.Count > 0)
        {
            // Status is set before Act so listeners see the status of the behaviour about to run.
            SetAIStatus(myBehaviours[0]);
            Act(myBehaviours[0]);
        }
    }

    // These behaviours are for the A.I. brain.  They match the behaviour switch above.  The logic is choose different tasks that the brain then behaviours act out.
    //This id where we should apply modifiers for traveling
    //The modifiers will make a "normal" movement speed vs. an override speed.
    protected override void Act(AIEnum.AIBehaviours behaviour)
    {
        switch (behaviour)
        {
            // chooseTarget and endSearch leave the navigation speed as it is.
            case AIEnum.AIBehaviours.chooseTarget:
                ChooseTarget();
                break;
            case AIEnum.AIBehaviours.wander:
                ChangeSpeed(AIEnum.NavigationSpeed.Regular);
                Wander();
                break;
            case AIEnum.AIBehaviours.travelToSearchLocation:
                ChangeSpeed(AIEnum.NavigationSpeed.Regular);
                TravelToSearchLocation();
                break;
            case AIEnum.AIBehaviours.startLookingForTargets:
                ChangeSpeed(AIEnum.NavigationSpeed.Stationary);
                StartLookingForTargets();
                break;
            case AIEnum.AIBehaviours.lookForTargets:
                ChangeSpeed(AIEnum.NavigationSpeed.Stationary);
                LookForTargets();
                break;
            case AIEnum.AIBehaviours.endSearch:
                EndSearch();
                break;
            case AIEnum.AIBehaviours.setTravelTarget:
                // The agent is held still while its destination is set.
                ChangeSpeed(AIEnum.NavigationSpeed.Stationary);
                SetTravelTarget();
                break;
            case AIEnum.AIBehaviours.travelToTarget:
                ChangeSpeed(AIEnum.NavigationSpeed.Regular);
                TravelToTarget();
                break;
            default:
                base.Act(behaviour);
                break;
        }
    }

    protected override void ForceThink()
    {
        // The target is chosen before base.ForceThink, so it runs with the new currentTarget.
        ChooseTarget();
        base.ForceThink();
    }

    protected virtual void ChooseTarget()
    {
        if (debug) Debug.Log("Base_Sense_AI.ChooseTarget()", this);
        // Destroyed Unity objects compare equal to null and are purged first.
        targets.RemoveAll(item => item == null);
        if (targets.Count > 0)
        {
            temporaryTarget = targets[0];

            for (int i = 1; i < targets.Count; i++)
            {
                if (debug) Debug.Log("Checking against current target\nCurrent target: " + temporaryTarget.name + ", importance: " + temporaryTarget.importance + "\nNew Target: " + targets[i].name + ", importance: " + targets[i].importance, targets[i]);
                // Strict greater-than keeps the earliest entry among targets of equal importance.
                if (targets[i].importance > temporaryTarget.importance)
                {
                    //choose the most important target
                    temporaryTarget = targets[i];
                }
            }

            // The old state is exited only when the target actually changes.
            if (temporaryTarget != currentTarget)
            {
                GracefullyExitState(myState);
            }

            currentTarget = temporaryTarget;
            if (debug) Debug.Log("Final target: " + currentTarget.name, currentTarget);

            // Pops chooseTarget only when it is the running behaviour, because ForceThink also
            // calls this.
            if (myBehaviours != null && myBehaviours.Count > 0 && myBehaviours[0] == AIEnum.AIBehaviours.chooseTarget)
            {
                RemoveCurrentBehaviour();
            }
        }
        else
        {
            currentTarget = null;
            ResetAI();
        }
    }

    protected virtual bool TravelToSearchLocation()
    {
        // Travel to a search location does not require seeing the target.
        if (TravelToTarget(false))
        {
            RemoveCurrentBehaviour();
            return true;
        }
        return false;
    }

    protected float searchTime = 0f;
    [Header("Searching")]
    public float maxSearchTime;
    public float searchRotationAmount;
    protected float initialSearchDirection;

    protected virtual void StartLookingForTargets()
    {
        searchTime = 0f;
        initialSearchDirection = transform.localEulerAngles.y;
        RemoveCurrentBehaviour();
    }

    protected virtual void LookForTargets()
    {
        searchTime += Time.deltaTime;
        // Sweeps around the start heading. With searchRotationAmount 45 the AI swings 45 degrees
        // each way, one full swing about every 6.3 seconds.
        transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, initialSearchDirection + Mathf.Sin(searchTime) * searchRotationAmount, transform.localEulerAngles.z);
        // Stops once maxSearchTime has passed and y minus the start heading is under 3 degrees,
        // then snaps to the start heading.
        if (searchTime > maxSearchTime && transform.localEulerAngles.y - initialSearchDirection < 3f)
        { 
            Vector3 resetRotation = transform.localEulerAngles;
            resetRotation.y = initialSearchDirection;
            transform.localEulerAngles = resetRotation;
            RemoveCurrentBehaviour();
        }
    }

    protected void EndSearch()
    {
        if (currentTarget != null)
        {
            // Only Search and Patrol targets are dropped when a search ends, and RemoveTarget
            // re-appends the Patrol ones.
            if (currentTarget.myType == AITargetManager.AITargetType.Search ||
                currentTarget.myType == AITargetManager.AITargetType.Patrol)
            {
                RemoveCurrentTarget();
            }
        }
        RemoveCurrentBehaviour();
    }

    protected virtual void SetTravelTarget()
    {
        if (currentTarget != null)
        {
            if (myNavMeshAgent != null)
            {
                SetNavMeshAgentDestination(currentTarget.transform.position);
            }
            // The behaviour is popped even when there is no agent to steer.
            RemoveCurrentBehaviour();
        }
        else
        {
            ResetAI();
        }
    }

    protected virtual bool TravelToTarget()
    {
        if (TravelToTarget(true))
        {
            // AIWander targets are dropped on arrival, which resets the AI. Other targets stay
            // current and only the behaviour is popped.
            if (currentTarget.myType == AITargetManager.AITargetType.AIWander)
            {
                RemoveCurrentTarget();
            }
            else
            {
                RemoveCurrentBehaviour();
            }
            return true;
        }
        return false;
    }

    protected void SetNavMeshAgentDestination(Vector3 position)
    {
        if (debug) Debug.Log("Base_Sense_AI.SetNavMeshAgentDestination(" + position.ToString() + ")");
        // A disabled or off-navmesh agent only logs, and its destination stays as it was.
        // myNavMeshAgent must not be null here.
        if ((myNavMeshAgent.enabled) && (myNavMeshAgent.isOnNavMesh))
        {
            NavMeshHit hit;
            // The target is snapped to the nearest navmesh point within 2 units; if there is none,
            // the AI resets.
            if (NavMesh.SamplePosition(position, out hit, 2f, NavMesh.AllAreas))
            {
                myNavMeshAgent.destination = hit.position;
            }
            else
            {
                ResetAI();
            }
        }
        else
        {
            Debug.Log("Name: " + name + " myNavMeshAgent.enabled: " + myNavMeshAgent.enabled.ToString() + " myNavMeshAgent.isOnNavMesh: " + myNavMeshAgent.isOnNavMesh.ToString());
        }
    }

    //Make sure the Layers are set in the inspector
    public LayerMask visibleLayers;
    public LayerMask hiddenVisibleLayers; //A secondary vis layer for vents and other hiding places

    //Vision Controls
    [Header("Vision")]
    public AIVision myAIVision; // Optional vision component (can be used for AI placement when out of the predator's vision cone)
    public Transform eyes;
    public float visualRange;
    public float hiddenVisualRange;
    public float visualAngle; //A higher angle means the AI has a wider viewing range from looking forward
    //Raycast holder
    protected RaycastHit[] hits;

    protected bool CanSeeTarget(AITarget checkTarget)
    {
        return CanSeeTarget(checkTarget, false);
    }

    protected bool CanSeeTarget(AITarget checkTarget, bool ignoreVisionAngleCheck)
    {
        if (hits == null)
        {
            // Only 20 hits fit; with more colliders on the ray, the rest are not reported.
            hits = new RaycastHit[20]; // pretty static number, but we don't expect too many hits anyway
        }
        bool returnResult = false;
        float currentVisualRange = visualRange;
        LayerMask currentLayers = visibleLayers;

        // A hiding target switches both the range and the layer mask.
        if (checkTarget.hideScript != null && checkTarget.hideScript.hiding)
        { // If the target hides, we want to use the hiddenVisualRange and layers
            currentVisualRange = hiddenVisualRange;
            currentLayers = hiddenVisibleLayers;
        }

        GameObject targetRaycast = checkTarget.raycastTarget != null ? checkTarget.raycastTarget : checkTarget.gameObject; // If we have a raycast target for this object, use it, if not, raycast against the gameobject position
        
        Ray testRay = new Ray(eyes.transform.position, targetRaycast.transform.position - eyes.transform.position);
        if (debug) Debug.Log("Can I see my target?", this);
        Vector3 targetVector = targetRaycast.transform.position - eyes.transform.position;
        targetVector.y = 0f; // No need for vertical vision cone checks
        // visualAngle is measured from forward to either side on the horizontal plane, so 60 gives
        // a 120 degree cone.
        if (ignoreVisionAngleCheck || Vector3.Angle(transform.forward, targetVector) <= visualAngle)
        {
            if (debug) Debug.Log("Angle check passed or ignored.  Performing raycast.", this);
            int numHits = Physics.RaycastNonAlloc(testRay, hits, currentVisualRange, currentLayers);
            if (numHits > 0)
            {
                int hitIndex = FootStepManager.IndexOfClosestRaycastHit(eyes.transform.position, hits, numHits);
                if (debug) Debug.Log("I see something.", hits[hitIndex].collider.gameObject);
                // Only the nearest hit counts. Anything on the chosen layers in front of the
                // target blocks sight, and the hit collider must sit on the raycast object itself.
                if (hits[hitIndex].collider.gameObject == targetRaycast)
                {
                    if (debug) Debug.Log("I see my target!");
                    returnResult = true;
                }
                else
                {
                    if (debug) Debug.Log("I don't see my target(" + targetRaycast.name + "), I see " + hits[hitIndex].collider.gameObject.name);
                }
            }
            else
            {
                if (debug) Debug.Log("No vision raycast hits.");
            }
        }
        else
        {
            if (debug) Debug.Log("Vision angle check failed. Angle to target is " + Vector3.Angle(transform.forward, targetVector));
        }
        return returnResult;
    }

    protected virtual bool TravelToTarget(bool useRaycast)
    {
        // While an animation holds the AI, travel never reports arrival;
        // AnimationEvent_ResumeMovement clears the flag.
        if (waitForAnimationToMove)
        { // An event can set this to false for us to let the AI move
            return false;
        }

        bool returnResult = false;
        if (myNavMeshAgent != null)
        {
            if (currentTarget != null)
            {
                Vector3 targetPos = currentTarget.movementTarget != null ? currentTarget.movementTarget.transform.position : currentTarget.transform.position;
                // The path is set again only when the target position differs from the
                // destination. With useRaycast a new position is taken only while the target is
                // visible, so otherwise the agent keeps heading for where it was last seen. A
                // position off the navmesh is snapped, never equals the destination, and is
                // sampled again on every call.
                if (targetPos != myNavMeshAgent.destination)
                {
                    if (useRaycast)
                    {
                        if (CanSeeTarget(currentTarget))
                        {
                            SetNavMeshAgentDestination(targetPos);
                        }
                    }
                    else
                    {
                        SetNavMeshAgentDestination(targetPos);
                    }
                }
                // Arrival is measured to the agent's destination, not to the target. With
                // raycasting, a target that moved out of sight counts as reached at its last seen
                // spot. preciseLocation targets need 0.3 units; others use targetReachedDistance.
                if (Vector3.Distance(transform.position, myNavMeshAgent.destination) < (currentTarget.preciseLocation ? 0.3f : targetReachedDistance))
                {

                    returnResult = true;
                }
            }
            else
            {
                RemoveCurrentTarget(); // Something happened with current target, reset nav mesh agent to reset the target
            }
        }
        // Turning on arrival matches the target's own rotation, not the direction to it.
        if (returnResult && currentCoroutine == null && currentTarget.rotateOnArrival)
        {
            StartCoroutine(RotateToTarget());
        }
        return returnResult;
    }

    //We want to see if this effects how fast the AI accelerates / de accelerates
    protected virtual void ChangeSpeed(AIEnum.NavigationSpeed newSpeed)
    {
        // A target's overrideSpeed replaces any moving speed, but never Stationary.
        if (currentTarget != null && currentTarget.overrideSpeed > 0f && newSpeed != AIEnum.NavigationSpeed.Stationary)
        {
            myNavigationSpeed = AIEnum.NavigationSpeed.OverrideFromTarget;
            AICustomSpeedModifier = currentTarget.overrideSpeed;
        }
        else
        {
            myNavigationSpeed = newSpeed;
        }
        if (m_TerrainSpeedModifier == 0f) // Failsafe for when m_TerrainSpeedModifier is zero, which wrecks character's speed entirely
        {
            m_TerrainSpeedModifier = 1f;
        }
        if (newSpeed != AIEnum.NavigationSpeed.Stationary)
        {
            if (myNavMeshAgent != null)
            {
                // Agent speed is currentSpeed scaled by terrain: 3 at a modifier of 0.5 gives 1.5.
                myNavMeshAgent.speed = currentSpeed * m_TerrainSpeedModifier;
                // isStopped may only be set on an agent placed on a navmesh.
                if (myNavMeshAgent.isOnNavMesh)
                {
                    myNavMeshAgent.isStopped = false;
                }
            }
        }
        else
        {
            if (myNavMeshAgent != null)
            {
                myNavMeshAgent.speed = 0f;
                if (myNavMeshAgent.isOnNavMesh)
                {
                    myNavMeshAgent.isStopped = true;
                }
            }
        }
    }

    #endregion

    #region Targets

    /// <summary>
    /// Removes all targets.
    /// </summary>
    protected virtual void RemoveAllTargets()
    {
        RemoveAllTargets(true, true);
    }

    /// <param name="fullRemove">If true, all targets will be removed, if false, some targets will remain.</param>
    protected virtual void RemoveAllTargets(bool fullRemove)
    {
        RemoveAllTargets(fullRemove, true);
    }

    /// <param name="fullRemove">If true, all targets will be removed, if false, some targets will remain.</param>
    /// <param name="removeKeep">If false, targets that are not deleted on arrival are kept as well.</param>
    protected virtual void RemoveAllTargets(bool fullRemove, bool removeKeep)
    {
        if (debug) Debug.Log(string.Format("Base_Sense_AI.RemoveAllTargets(bool fullremove={0}, bool removeKeep={1})", fullRemove, removeKeep), gameObject);
        // Only (true, true) clears everything. Every other combination keeps Player and Refugee
        // targets, and removeKeep false also keeps dontDeleteOnArrival ones, so fullRemove only
        // matters when removeKeep is true.
        if (fullRemove && removeKeep)
        {
            targets.Clear();
        }
        else
        {
            if (removeKeep)
            {
                if (targets != null && targets.Count > 0)
                {
                    for (int i = targets.Count - 1; i >= 0; i--)
                    {
                        if (debug) Debug.Log("Targets Count: " + targets.Count + " index: " + i + " For: " + gameObject.name, gameObject);
                        if (targets[i] != null && targets[i].myType != AITargetManager.AITargetType.Player && targets[i].myType != AITargetManager.AITargetType.Refugee)
                        {
                            targets.RemoveAt(i);
                        }
                    }
                }
            }
            else
            {
                if (targets != null && targets.Count > 0)
                {
                    for (int i = targets.Count - 1; i >= 0; i--)
                    {
                        if (debug) Debug.Log("Targets Count: " + targets.Count + " index: " + i + " For: " + gameObject.name, gameObject);
                        if (targets[i] != null && targets[i].myType != AITargetManager.AITargetType.Player && targets[i].myType != AITargetManager.AITargetType.Refugee && targets[i].dontDeleteOnArrival == false)
                        {
                            targets.RemoveAt(i);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Clears all targets and replaces the target list with this target.
    /// </summary>
    public virtual void ReplaceTargetsWith(AITarget newTarget)
    {
        // Player and Refugee stay current, matching the targets that RemoveAllTargets(false, true)
        // keeps.
        if (currentTarget != null && currentTarget.myType != AITargetManager.AITargetType.Player && currentTarget.myType != AITargetManager.AITargetType.Refugee)
        {
            currentTarget = null;
        }

        RemoveAllTargets(false, true);

        ReceiveTarget(newTarget);
    }

    /// <summary>
    /// Simply recieves a target, from another source.
    /// </summary>
    public virtual void ReceiveTarget(AITarget newTarget)
    {
        if (debug) Debug.Log("Base_Sense_AI.ReceiveTarget(" + (newTarget != null ? newTarget.name : "null") + ")", newTarget);
        if (debug && newTarget != null) Debug.Log(newTarget.PrintMe(), newTarget);
        // Targets already known or on the ignore list are skipped; targetsToIgnore must not be
        // null.
        if (newTarget != null && !targetsToIgnore.Contains(newTarget) && !targets.Contains(newTarget))
        {
            NavMeshPath path = new NavMeshPath();
            bool hasTarget = false; // Basic bool for this, without the rest of the gauntlet, becomes a spagetti nightmare

            if (gameObject.activeInHierarchy && myNavMeshAgent.isActiveAndEnabled)
            { // A few stopper checks here
                // A Scent target is accepted only when a complete navmesh path reaches it; other
                // types pass.
                if (newTarget.myType != AITargetManager.AITargetType.Scent ||
                    (myNavMeshAgent.CalculatePath(newTarget.transform.position, path) && path.status == NavMeshPathStatus.PathComplete))
                { // We then know that the agent is free to proceed to the target
                    hasTarget = true;
                }
            }
            else
            { // If either the gameobject or agent is inactive, it won't be able to run the commands to get rid of the current target
                if (debug) Debug.Log("Either " + gameObject.name + " is inactive or it's nav mesh is, either way just take the new target of " + newTarget.name);
                hasTarget = true;
            }

            if (hasTarget)
            {
                if (debug) Debug.Log("<color=teal>Got new target of: " + newTarget.name + "</color>");
                targets.Add(newTarget);
                ResetAI();
                // For Player or Refugee the current target is dropped, with another reset, so the
                // next think chooses again with the new one on the list.
                if (newTarget.myType == AITargetManager.AITargetType.Player || newTarget.myType == AITargetManager.AITargetType.Refugee)
                {
                    RemoveCurrentTarget(true);
                    if (debug) Debug.Log("FORCE THINK FOR PLAYER / REFUGEE");
                }
            }
            else
            {
                if (debug) Debug.Log("<color=teal>Got new target of: " + newTarget.name + "</color>");
                // A rejected target that the manager owns is handed back to it for removal.
                if (newTarget.managed)
                {
                    Singleton<AITargetManager>.instance.RemoveTarget(newTarget);
                }
            }
        }
    }

    protected void RemoveCurrentTarget()
    {
        RemoveCurrentTarget(true);
    }

    protected void RemoveCurrentTarget(bool resetAI)
    {
        if (debug) Debug.Log("Base_Sense_AI.RemoveCurrentTarget(" + resetAI.ToString() + ")", this);
        RemoveTarget(currentTarget, resetAI);
    }

    public virtual void RemoveTarget(AITarget targetToRemove)
    {
        RemoveTarget(targetToRemove, true);
    }

    /// <summary>
    /// Patrol, QuickPatrol and dontDeleteOnArrival targets are taken out and appended again at the
    /// end of the list. ChooseTarget keeps the earliest of equally important targets, so this
    /// rotates through them: with A, B and C of equal importance, removing A leaves B, C, A, and B
    /// is chosen next.
    /// </summary>
    protected virtual void RemoveTarget(AITarget targetToRemove, bool resetAI)
    {
        if (targetToRemove != null)
        {
            if (debug) Debug.LogWarning("Remove Target");
            // A oneUse target goes on the permanent ignore list, so ReceiveTarget rejects it from
            // then on.
            if (targetToRemove.oneUse)
            {
                targetsToIgnore.Add(targetToRemove);
            }

            if (targetToRemove == currentTarget)
            {
                currentTarget = null;
            }
            targets.Remove(targetToRemove);

            if (targetToRemove.myType == AITargetManager.AITargetType.Patrol ||
                targetToRemove.myType == AITargetManager.AITargetType.QuickPatrol ||
                targetToRemove.dontDeleteOnArrival)
            {
                if (debug) Debug.LogWarning("Add Patrol Target");
                targets.Add(targetToRemove);
            }
            else if (targetToRemove.myType == AITargetManager.AITargetType.Gather)
            {
                targetToRemove.gameObject.SetActive(false);
            }
        }
        // The manager is told to remove the target even when it was re-added above or is null.
        Singleton<AITargetManager>.instance.RemoveTarget(targetToRemove);

        if (resetAI)
        {
            ResetAI();
        }
    }

    #endregion

    #region Speed & Turn

    protected override void UpdateSpeed()
    {
        CalculateCurrentSpeed(myNavigationSpeed);
    }

    protected override float CalculateCurrentSpeed(AIEnum.NavigationSpeed myMode)
    {
        // Terrain scales the base speed: base 4 at a modifier of 0.75 gives 3.
        return base.CalculateCurrentSpeed(myMode) * m_TerrainSpeedModifier;
    }

    protected IEnumerator RotateToTarget()
    {
        float t = 0f;
        Quaternion startRotation = transform.rotation;
        // The target's rotation is read once, so a target that turns after this starts is not
        // followed.
        Quaternion targetRotation = currentTarget.gameObject.transform.rotation;

        WaitForEndOfFrame frame = new WaitForEndOfFrame();
        float angle = Quaternion.Angle(startRotation, targetRotation);

        // The step is divided by the start angle so the turn runs at AITurnSpeed degrees per
        // second: 90 degrees at 180 per second takes 0.5 s. When the angle is 0 the division gives
        // infinity and the loop ends after one frame, since Slerp clamps t to 1.
        while (t < 1f)
        {
            t += (Time.deltaTime / angle) * AITurnSpeed;
            transform.rotation = Quaternion.Slerp(startRotation, targetRotation, t);
            yield return frame;
        }
        currentCoroutine = null;
    }

    protected IEnumerator RotateToFaceTarget()
    {
        float t = 0f;
        Quaternion startRotation = transform.rotation;

        //Find the correct Y and set only the Y rotation
        transform.LookAt(currentTarget.transform);
        // Only the yaw from LookAt is kept; pitch and roll are zeroed so the character stays
        // upright.
        Vector3 targetRotation = new Vector3(0f, transform.eulerAngles.y, 0f);

        // The rotation is put back at once so the LookAt snap never shows; the loop then turns to
        // the yaw gradually.
        transform.rotation = startRotation;
        WaitForEndOfFrame frame = new WaitForEndOfFrame();
        float angle = Quaternion.Angle(startRotation, Quaternion.Euler(targetRotation));

        while (t < 1f)
        {
            t += (Time.deltaTime / angle) * AITurnSpeed;
            transform.rotation = Quaternion.Slerp(startRotation, Quaternion.Euler(targetRotation), t);
            yield return frame;
        }
        currentCoroutine = null;
    }

    #endregion

    #region NavMeshBools
    // Setters for NavMeshAgents' bool states. Internal bools should be managed during derived states only, external bools should be managed by character's broad controls

    public void InternalNavMeshBools(bool newPosBool, bool newRotBool)
    {
        // The two-argument overload keeps the current up-axis flag.
        InternalNavMeshBools(newPosBool, newRotBool, _internalNavMeshAgentUpdateUpAxis);
    }

    protected void InternalNavMeshBools(bool newPosBool, bool newRotBool, bool newUpAxisBool)
    {
        _internalNavMeshAgentUpdatePosition = newPosBool;
        _internalNavMeshAgentUpdateRotation = newRotBool;
        _internalNavMeshAgentUpdateUpAxis = newUpAxisBool;
        UpdateNavMeshAgentBools();
    }

    public void ExternalNavMeshBools(bool newPosBool, bool newRotBool)
    {
        ExternalNavMeshBools(newPosBool, newRotBool, _externalUpdateUpAxis);
    }

    public void ExternalNavMeshBools(bool newPosBool, bool newRotBool, bool newUpAxisBool)
    {
        _externalUpdatePosition = newPosBool;
        _externalUpdateRotation = newRotBool;
        _externalUpdateUpAxis = newUpAxisBool;
        UpdateNavMeshAgentBools();
    }

    /// <summary>
    /// Writes all four combined flags at once. Unlike the property setters it does not check
    /// myNavMeshAgent for null.
    /// </summary>
    void UpdateNavMeshAgentBools()
    {
        myNavMeshAgent.updatePosition = _internalNavMeshAgentUpdatePosition && _externalUpdatePosition;
        myNavMeshAgent.updateRotation = _internalNavMeshAgentUpdateRotation && _externalUpdateRotation;
        myNavMeshAgent.enabled = _internalNavMeshAgentEnabled && _externalEnabled;
        myNavMeshAgent.updateUpAxis = _internalNavMeshAgentUpdateUpAxis && _externalUpdateUpAxis;
    }

    public void UpdateNavMeshAgentPositionToCurrent()
    {
        if (myNavMeshAgent != null)
        {
            // With updatePosition off, the agent does not follow the transform, so this brings it
            // back in line.
            myNavMeshAgent.nextPosition = this.transform.position; // This makes the agent teleport to the correct spot
        }
    }

    #endregion

    #region Animation Event Callbacks

    public void AnimationEvent_ResumeMovement()
    {
        // Called from an animation event; lets TravelToTarget proceed again.
        waitForAnimationToMove = false;
    }

    #endregion

    #region Timeline Control

    public virtual void BeginTimelineControl()
    {
        // Repeated calls do nothing while already under timeline control.
        if (underTimelineControl == false)
        {
            underTimelineControl = true;

            if (myNavMeshObstacle != null)
            {
                myNavMeshObstacle.enabled = false; // If we don't do this and the agent is inside the navmesh obstacle, it won't move at all
            }
        }
    }

    public virtual void EndTimelineControl()
    {
        if (underTimelineControl)
        {
            // The agent is moved to where the timeline left the character before control returns,
            // so paths start from there.
            UpdateNavMeshAgentPositionToCurrent();
            underTimelineControl = false;
        }
    }

    #endregion

    #endregion
}

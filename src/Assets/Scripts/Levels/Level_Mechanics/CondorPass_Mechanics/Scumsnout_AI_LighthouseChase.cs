/*
 * Drives a NavMeshAgent character that chases the player, scaling its speed with distance, and
 * breaks off into one action at a time. The actions are melee attacks, smashing or kicking
 * obstacles, jumping or climbing navmesh links, throwing an object when the player is out of
 * reach, and taunting when it cannot throw. Update starts a new action only while the single
 * currentCoroutine slot is empty. Obstacle, climb and jump actions hand movement from the agent to
 * animator root motion with MatchTarget, then warp the agent back to the transform. Throw, taunt
 * and smash sequences are finished by animation event methods, which restore ChasePlayer, so those
 * events must fire for chasing to resume. Checkpoint events stop the character and resume it after
 * a distance-based delay, and ResetBehaviour returns it to a neutral chase state on disable or
 * while F1 is held.
 */
using DarkTonic.MasterAudio;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class Scumsnout_AI_LighthouseChase : MonoBehaviour
{
    /// <summary>
    /// When set, logs state changes and decisions and draws debug lines and rays in the scene view.
    /// </summary>
    public bool debug;

    /// <summary>
    /// The active behaviour. Update only drives chase movement in ChasePlayer, and the action
    /// coroutines and animation events set this field and later return it to ChasePlayer.
    /// </summary>
    public State currentState;    
    /// <summary>
    /// Stunned has no speed case in UpdateSpeed, so entering it drops the agent speed to 0; JumpGap
    /// also suppresses UpdateAnimator.
    /// </summary>
    public enum State
    {
        ChasePlayer,
        AttackPlayer,
        SmashObstacle,
        ClimbObstacle,
        JumpGap,
        Stunned,
        ThrowObject,
        Taunting
    }

    [Header("External References")]
    public GameObject player;
    /// <summary>
    /// Its velocity is used to lead the player: throws aim at position plus velocity times
    /// throwAirTime, and attacks aim half a second ahead.
    /// </summary>
    public Rigidbody playerRigidbody;
    public Animator myAnimator;
    public Rigidbody myRigidbody;
    /// <summary>
    /// Made a trigger during climbs and jumps so the body can pass through level geometry while
    /// root motion moves it; Start does not fill it in automatically.
    /// </summary>
    public Collider myCollider;    
    public ScumsnoutWeapon myWeapon;
    public NavMeshAgent myNavMeshAgent;
    /// <summary>
    /// When set, the chase destination becomes this transform instead of the player, and throws at
    /// the player run on a separate cart-follow timer.
    /// </summary>
    public Transform alternateFollowTarget;

    /// <summary>
    /// Chase speed is interpolated between minSpeed and maxSpeed as distance to the player goes
    /// from minSpeedDistance to maxSpeedDistance; the same distance range maps the checkpoint
    /// resume delay from maxCheckpointDelay down to minCheckpointDelay.
    /// </summary>
    [Header("Speed Variables")]
    public float minSpeed;
    public float maxSpeed;
    public float minSpeedDistance;
    public float maxSpeedDistance;
    public float minCheckpointDelay;
    public float maxCheckpointDelay;

    /// <summary>
    /// Destination and speed are recomputed at most once per updateInterval seconds; the two
    /// multipliers scale agent speed and yaw rate into the animator's Forward and Turn floats.
    /// </summary>
    [Header("Update Speed/Destination Variables")]
    public float updateInterval;
    /// <summary>
    /// Reused NavMeshPath, so a new path object is not allocated on each destination update.
    /// </summary>
    private float nextUpdateTime;
    private NavMeshPath pathToTarget;
    public float animatorForwardMultiplier;
    public float animatorTurnMultiplier;
    private float distanceToPlayer;
    /// <summary>
    /// Radius used when snapping a destination or smash target onto the navmesh; if nothing is
    /// found within it, the raw position is used.
    /// </summary>
    public float navmeshSampleDistance = 1f;

    //Attacking
    [Header("Attack Variables")]
    public float attackDistance;
    /// <summary>
    /// The integer value is written to the animator's Attack_Kind parameter; an obstacle marked
    /// Punt goes to the kick routine instead of an attack animation.
    /// </summary>
    public enum AttackKind { Random = -1, Sideswipe = 0, Backhand = 1, Overhand = 2, Punt = 3 }

    //Punt Obstacle
    [Header("Smash & Punt Obstacle Variables")]
    public Vector3 puntVelocity;

    //Throwing
    [Header("Throw Object Variables")]
    public float throwAirTime;
    /// <summary>
    /// Minimum seconds between throws at the end of a partial path; cart-follow throws also need
    /// cartFollowThrowInterval to have elapsed.
    /// </summary>
    public float throwInterval;
    public float cartFollowThrowInterval;
    /// <summary>
    /// A throw target is accepted only when its flat distance lies in this range and its height
    /// difference is at most maxVerticleDistance.
    /// </summary>
    public float minHorizontalDistance;
    public float maxHorizontalDistance;
    public float maxVerticleDistance;
    public ScumsnoutWeapon_ThrownObject defaultThrownObject;
    public Transform attachPoint;
    /// <summary>
    /// Non-null from the moment a throw animation is triggered until AnimationEvent_FinishedThrow,
    /// and ThrowObject starts no new throw while it is set.
    /// </summary>
    private ScumsnoutWeapon_ThrownObject currentThrownObject;
    /// <summary>
    /// Landing point the release event uses to compute the launch velocity.
    /// </summary>
    private Vector3 currentThrowLocation;
    private float nextThrowTime;
    private float nextCartFollowThrowTime;
    /// <summary>
    /// Yaw from the previous frame, differenced in UpdateAnimator to get a turn rate.
    /// </summary>
    private float lastRotation;

    //Sounds
    [Header("Sounds")]
    [SoundGroup]
    public string playerHitSound;

    //Animation Strings
    private const string attackTriggerName = "Attack";
    /// <summary>
    /// These trigger names also serve as the state names or tags the coroutines wait on, so the
    /// animator controller's names must match them.
    /// </summary>
    private const string kickTriggerName = "Kick";
    private const string climbTriggerName = "Climb";
    private const string jumpTriggerName = "Jump";
    private const string throwTriggerName = "Throw";
    private const string tauntTriggerName = "Taunt";

    [Header("Footstep Camera Shake Variables")]
    public AnimationCurve amplitudeDistanceCurve;
    public AnimationCurve frequencyDistanceCurve;
    public float shakeDuration;

    /// <summary>
    /// While Time.time is below this value, Update does nothing; holding F1 pushes it five seconds
    /// ahead.
    /// </summary>
    private float skipUpdateTill;
    /// <summary>
    /// The single action slot. Update starts a jump, climb, smash, throw, taunt or attack only when
    /// this is null, and each action or its finishing event clears it.
    /// </summary>
    private Coroutine currentCoroutine;
    /// <summary>
    /// The obstacle currently in range; only one is held at a time.
    /// </summary>
    private Scumsnout_SmashableObstacle currentSmashableObstacle;
    /// <summary>
    /// Set by Stop and cleared by Resume; while set, chase speed is forced to 0.
    /// </summary>
    private bool stopped;
    private WaitForSeconds debugDelay;

    private void OnEnable()
    {
        // OnDisable removes these subscriptions, so repeated enable and disable cycles do not
        // stack duplicate handlers.
        SaveManager.checkPointResetStarted += SaveManager_checkPointResetStarted;
        SaveManager.checkPointReset += SaveManager_checkPointReset;
        PlayerManager.playerCharacterSet += PlayerManager_playerCharacterSet;
        // A player chosen before this component was enabled is picked up here directly instead of
        // waiting for playerCharacterSet.
        if (Singleton<PlayerManager>.instance_Initialised && Singleton<PlayerManager>.instance.validPlayer)
        {
            PlayerManager_playerCharacterSet(Singleton<PlayerManager>.instance.playerCharacter, Singleton<PlayerManager>.instance.playerMovement);
        }
        // Clears any stop left from a checkpoint reset and applies the chase speed at once.
        Resume();

        Debug.Log("[Scumsnout_AI] Enabled");

        // The check-in loop logs active flags, position and agent state every three seconds for as
        // long as it runs, and a new loop is started on each enable.
        debugDelay = new WaitForSeconds(3f);
        StartCoroutine(DebugCheckIn());
    }

    IEnumerator DebugCheckIn()
    {
        while(true)
        {
            Debug.Log("[Scumsnout_AI] Check In:" +
                "\nActive In Heirarchy: " + gameObject.activeInHierarchy +
                "\nActive Self: " + gameObject.activeSelf +
                "\nPosition: " + transform.position + 
                "\nNavMeshAgent Enabled: " + myNavMeshAgent.enabled);
            yield return debugDelay;
        }
    }

    private void OnDisable()
    {
        SaveManager.checkPointResetStarted -= SaveManager_checkPointResetStarted;
        SaveManager.checkPointReset -= SaveManager_checkPointReset;
        PlayerManager.playerCharacterSet -= PlayerManager_playerCharacterSet;

        //Warp to my current location, and stop moving, in case I was mid animation and so the object gets deleted when my parent is deleted
        if (myNavMeshAgent != null)
        {
            // A punt or climb may have left the agent disabled; it is re-enabled and any link is
            // completed so that the warp and the restored position and rotation sync take effect.
            myNavMeshAgent.enabled = true;
            myNavMeshAgent.CompleteOffMeshLink();
            myNavMeshAgent.Warp(transform.position);
            myNavMeshAgent.isStopped = false;
            myNavMeshAgent.updatePosition = true;
            myNavMeshAgent.updateRotation = true;
        }

        // Also stops the tracked action coroutine and cross-fades the animator back to Grounded.
        ResetBehaviour();
    }

    private void SaveManager_checkPointResetStarted()
    {
        // Speed drops to 0 at once while the checkpoint reset runs.
        Stop();
    }

    private void SaveManager_checkPointReset()
    {
        // Recomputed here because Update may not have run since the reset moved the characters.
        distanceToPlayer = Vector3.Distance(transform.position, player.transform.position);
        if (minCheckpointDelay < 0)
        {
            minCheckpointDelay = 0;
        }
        // Clamps the delay range: the minimum is not negative, and the maximum is at least the
        // minimum and at least half a second.
        maxCheckpointDelay = Mathf.Max(minCheckpointDelay, 0.5f, maxCheckpointDelay);
        // Mathf.Lerp clamps its fraction, so a distant character resumes after minCheckpointDelay
        // and a near one after maxCheckpointDelay. Example: with distances 5 to 25, delays 0.5 to
        // 3 and the player 15 away, the fraction is 0.5 and the delay is 1.75 seconds.
        StartCoroutine(ResumeAfter(Mathf.Lerp(maxCheckpointDelay, minCheckpointDelay, (distanceToPlayer - minSpeedDistance) / (maxSpeedDistance - minSpeedDistance))));
    }

    //This might only be needed the first time the load is triggered, but I'm not sure
    private void PlayerManager_playerCharacterSet(PlayerManager.Character character, PlayerMovement_Base playerMovement)
    {
        // Takes the player GameObject from the movement component and caches its Rigidbody for the
        // velocity predictions used in throws and attacks.
        player = playerMovement.gameObject;
        if (player != null)
        {
            playerRigidbody = player.GetComponent(typeof(Rigidbody)) as Rigidbody;
        }
    }

    void Start()
    {
        // Animator, Rigidbody and NavMeshAgent are looked up on this GameObject only when not
        // assigned; the collider and weapon are not looked up.
        if (myAnimator == null)
        {
            myAnimator = GetComponent(typeof(Animator)) as Animator;
        }

        if (myRigidbody == null)
        {
            myRigidbody = GetComponent(typeof(Rigidbody)) as Rigidbody;
        }

        if (myNavMeshAgent == null)
        {
            myNavMeshAgent = GetComponent(typeof(NavMeshAgent)) as NavMeshAgent;
        }

        // Lets the first throw happen as soon as its other conditions hold, with no initial
        // cooldown.
        nextThrowTime = Time.time;

        // Seeds the previous yaw so the first Turn value reflects real rotation rather than a jump
        // from zero.
        lastRotation = transform.eulerAngles.y;
    }

    void Update()
    {
        // Debug reset: clears the current action and freezes the AI for five seconds from the last
        // frame the key is held.
        if (Input.GetKey(KeyCode.F1))
        {
            ResetBehaviour();
            skipUpdateTill = Time.time + 5f;
        }
        if (skipUpdateTill > Time.time)
            return;

        // Computed each frame and shared with UpdateSpeed for the distance-based chase speed.
        distanceToPlayer = Vector3.Distance(transform.position, player.transform.position);
        
        //
        //First: Check Settings
        //

        //If I'm on an off-mesh link, gaps are jumped and climbs are climbed
        if (myNavMeshAgent.isOnOffMeshLink && currentCoroutine == null && myNavMeshAgent.currentOffMeshLinkData.offMeshLink == null)
        {
            // Only links built as NavMeshLink components reach here, because the check above
            // excludes legacy OffMeshLink links. Area 2 starts a jump and area 3 a climb; any
            // other area starts nothing.
            NavMeshLink currentLink = myNavMeshAgent.navMeshOwner as NavMeshLink;
            if (currentLink != null)
            {
                switch (currentLink.area)
                {
                    case 2: //Gaps
                        currentCoroutine = StartCoroutine(Jump(myNavMeshAgent.currentOffMeshLinkData));
                        break;
                    case 3: //Climbs
                        currentCoroutine = StartCoroutine(Climb(myNavMeshAgent.currentOffMeshLinkData));
                        break;
                }
            }
        }

        //If I'm near an obstacle, and it's in front of me
        if (currentSmashableObstacle != null && currentCoroutine == null)
        {
            // The flattened vector runs from this character to the obstacle, so an angle of 0
            // means the obstacle is straight ahead and maxGetAttentionAngle sets how far
            // off-centre it may be.
            Vector3 fromObstacleToMeFlatDirection = currentSmashableObstacle.transform.position - transform.position;
            fromObstacleToMeFlatDirection.y = 0f;
            float angle = Vector3.Angle(transform.forward, fromObstacleToMeFlatDirection);
            
            // Debugging for the angle
            if (debug)
            {
                Debug.Log("Angle: " + angle);
                Debug.DrawLine(currentSmashableObstacle.transform.position, transform.position, Color.white, 1f);
                Debug.DrawRay(transform.position, transform.forward, Color.white, 1f);
            }

            //Smash or punt it
            if (angle <= currentSmashableObstacle.maxGetAttentionAngle)
            {
                // Smash and punt both occupy the slot, and the destination is then re-aimed at the
                // obstacle's movementPoint or position.
                if (currentSmashableObstacle.attackKind != AttackKind.Punt)
                {
                    currentCoroutine = StartCoroutine(SmashObstacle(currentSmashableObstacle.attackKind));
                }
                else
                {
                    currentCoroutine = StartCoroutine(PuntObstacle(currentSmashableObstacle.attackKind));
                }
                UpdateDestination();
                
            }
        }

        //If I can't reach the player or the alternateFollowTarget
        if (myNavMeshAgent.path.status == NavMeshPathStatus.PathPartial && currentCoroutine == null)
        {
            // A partial path means the destination cannot be reached. Once the agent stands within
            // 0.1 of the path's last corner, it throws if the predicted player position is in
            // range and the cooldown has passed, or otherwise taunts; in range but still cooling
            // down does nothing.
            if(debug)
                Debug.Log("Can't reach player", this);

            //if target point is reached
            if(myNavMeshAgent.path.corners != null && myNavMeshAgent.path.corners.Length > 0 &&  Vector3.Distance(transform.position, myNavMeshAgent.path.corners[myNavMeshAgent.path.corners.Length - 1]) < 0.1f)
            {
                //The player's estimated location in the future
                Vector3 estimatedTargetLocation = player.transform.position + playerRigidbody.velocity * throwAirTime;

                //If I can throw to the player
                if (CanThrowToLocation(estimatedTargetLocation))
                {
                    if (Time.time > nextThrowTime)
                    {
                        currentCoroutine = StartCoroutine(ThrowObject(defaultThrownObject, estimatedTargetLocation));
                        nextThrowTime = Time.time + throwInterval;
                    }
                }
                else
                {
                    // A taunt has no cooldown, so it repeats each time the previous one finishes
                    // while the path stays partial and the player stays out of range.
                    currentCoroutine = StartCoroutine(Taunt());
                }                
            }
        }

        //If I'm close enough to the player
        if (distanceToPlayer <= attackDistance && currentCoroutine == null)
            currentCoroutine = StartCoroutine(AttackPlayer());

        //
        //Second: Action States - done after settings so that the NavMeshAgent has time to prepare for the jump/climb
        //
        switch(currentState)
        {
            // Only ChasePlayer refreshes destination and speed; in other states the agent keeps
            // whatever destination, speed and stop flags the action set.
            case State.ChasePlayer:
                ChasePlayer();
                break;
        }
        // Skipped during a jump so Forward and Turn do not change while the jump animation and
        // target matching run.
        if (currentState != State.JumpGap)
            UpdateAnimator();

        // Stored after the animator update so the next frame's turn rate covers exactly one frame
        // of rotation.
        lastRotation = transform.eulerAngles.y;
    }

    //Update the my destination, and then movement speed for chasing
    private void ChasePlayer()
    {
        if (debug)
        {
            Debug.Log("Path Status: " + myNavMeshAgent.path.status + (myNavMeshAgent.pathPending ? " (pending)" : ""));
        }

        // Throttles path calculation: destination and speed are refreshed together at most once
        // per updateInterval.
        if (Time.time > nextUpdateTime)
        {
            UpdateDestination();
            UpdateSpeed();
            nextUpdateTime = Time.time + updateInterval;
        }
    }

    /// <summary>
    /// Picks the target: the player, alternateFollowTarget when one is set, or the held obstacle's
    /// movementPoint or position. While following the alternate target it may also start a throw at
    /// the player, which needs both cooldowns to have passed and the predicted point to be in
    /// range.
    /// </summary>
    private void UpdateDestination()
    {
        if (debug)
        {
            Debug.Log("Updating destination");
        }

        if (currentSmashableObstacle == null)
        {
            if (alternateFollowTarget == null)
            {
                SetDestination(player.transform.position);
            }
            else
            {
                SetDestination(alternateFollowTarget.transform.position);

                //Allows me to throw at the player while following the cart
                if (Time.time > nextThrowTime && Time.time > nextCartFollowThrowTime)
                {
                    //The player's estimated location in the future
                    Vector3 estimatedTargetLocation = player.transform.position + playerRigidbody.velocity * throwAirTime;
                    // Both timers advance, so the next cart-follow throw waits for the longer of
                    // throwInterval and cartFollowThrowInterval.
                    if (CanThrowToLocation(estimatedTargetLocation))
                    {
                        currentCoroutine = StartCoroutine(ThrowObject(defaultThrownObject, estimatedTargetLocation));
                        nextThrowTime = Time.time + throwInterval;
                        nextCartFollowThrowTime = Time.time + cartFollowThrowInterval;
                    }
                }
            }
        }
        else if (currentSmashableObstacle.movementPoint != null)
        {
            SetDestination(currentSmashableObstacle.movementPoint.position);
        }
        else
        {
            SetDestination(currentSmashableObstacle.transform.position);
        }
    }

    //Makes the target position the navmesh hit
    private bool SetDestination(Vector3 targetPosition)
    {
        // Snaps the target onto the navmesh within navmeshSampleDistance using the agent's area
        // mask; a point further off stays as given, and path calculation may then fail or give
        // only a partial path.
        NavMeshHit hit = new NavMeshHit();
        if(NavMesh.SamplePosition(targetPosition, out hit, navmeshSampleDistance, myNavMeshAgent.areaMask))
        {
            targetPosition = hit.position;
        }

        //First I need to calculate the path before updating the agent, because if I update the agent I can't calculate the path until the agent is finished moving
        if (pathToTarget == null)
        {
            pathToTarget = new NavMeshPath();
        }
        // The path is calculated into the reusable object before being assigned. A partial path
        // still counts as found and is assigned, which is what Update detects; a false result
        // leaves the agent's current path unchanged.
        if (myNavMeshAgent != null && myNavMeshAgent.CalculatePath(targetPosition, pathToTarget))
        {
            myNavMeshAgent.path = pathToTarget;
            return true;
        }
        return false;
    }

    private void UpdateSpeed()
    {
        if (myNavMeshAgent != null)
        {
            if (debug)
            {
                Debug.Log("Updating speed");
            }

            float speed = 0;
            // Only ChasePlayer and AttackPlayer get a nonzero speed; every other state, including
            // Stunned, leaves speed at 0.
            switch (currentState)
            {
                case State.ChasePlayer:
                case State.AttackPlayer: //Both have the same speed calculations
                    if (stopped)
                    {
                        speed = 0f;
                    }
                    else
                    {
                        // Beyond maxSpeedDistance the speed is maxSpeed, and inside
                        // minSpeedDistance it is minSpeed. Example: with distances 5 to 25, speeds
                        // 2 to 8 and the player 20 away, the fraction is 0.75 and the speed is
                        // 6.5.
                        if (distanceToPlayer > maxSpeedDistance)
                        {
                            speed = maxSpeed;
                        }
                        else if (distanceToPlayer < minSpeedDistance)
                        {
                            speed = minSpeed;
                        }
                        else
                        {
                            speed = Mathf.Lerp(minSpeed, maxSpeed, (distanceToPlayer - minSpeedDistance) / (maxSpeedDistance - minSpeedDistance));
                        }
                    }
                    break;
            }
            myNavMeshAgent.speed = speed;
        }
    }

    private void UpdateAnimator()
    {
        if (myAnimator != null)
        {
            // Yaw change this frame in degrees, divided by frame time to get degrees per second,
            // then scaled. Example: 3 degrees in a 0.02 second frame with multiplier 0.01 gives
            // 1.5. A zero frame time with no turn gives 0/0, which is NaN, hence the checks below.
            float fA = Mathf.DeltaAngle(lastRotation, transform.eulerAngles.y) / Time.deltaTime * animatorTurnMultiplier;
            float fB = myAnimator.GetFloat("Turn");
            if (float.IsNaN(fB))
                fB = 0;
            if (float.IsNaN(fA))
                fA = 0;
            // Lerping by frame time smooths Turn: at 60 frames per second it moves about 1.7
            // percent of the way to the new value each frame.
            myAnimator.SetFloat("Turn", Mathf.Lerp(fB, fA, Time.deltaTime));
            // Forward follows the magnitude of the agent's velocity, not its set speed.
            myAnimator.SetFloat("Forward", myNavMeshAgent.velocity.magnitude * animatorForwardMultiplier);
        }
    }

    /// <summary>
    /// Always plays the Backhand attack. With no animator it ends in the same frame and returns to
    /// ChasePlayer.
    /// </summary>
    private IEnumerator AttackPlayer()
    {
        //State setup
        if (debug)
        {
            Debug.Log("CurrentState set from '" + currentState.ToString() + "' to 'AttackPlayer'");
        }
        currentState = State.AttackPlayer;

        //Animation setup
        if (myAnimator != null)
        {
            // Cancels any match still running from an earlier action without snapping to that
            // match's target.
            myAnimator.InterruptMatchTarget(false);
            myAnimator.SetInteger("Attack_Kind", (int)AttackKind.Backhand);
            myAnimator.SetTrigger(attackTriggerName);

            //Target Calculations
            Vector3 targetPosition = player.transform.position + playerRigidbody.velocity * 0.5f;
            // The aim point leads the player by half a second of velocity, while facing uses the
            // player's current position; the root is matched to a point one unit short of the aim
            // point along that facing.
            Quaternion targetRotation = Quaternion.LookRotation(player.transform.position - transform.position);
            Vector3 matchTargetPosition = targetPosition - targetRotation * Vector3.forward;
            Vector3 matchTargetRotationEulerAngles = targetRotation.eulerAngles;
            // Zeroing pitch and roll keeps the character upright when the player is above or below
            // it.
            matchTargetRotationEulerAngles.x = 0;
            matchTargetRotationEulerAngles.z = 0;
            targetRotation.eulerAngles = matchTargetRotationEulerAngles;

            // Debugging for match targe
            if (debug)
            {
                Debug.DrawRay(targetPosition, Vector3.up, Color.red, 1f);
                Debug.DrawLine(matchTargetPosition, targetPosition, Color.white, 1f);
                Debug.DrawRay(matchTargetPosition, Vector3.up, Color.green, 1f);
            }

            //Add A Weapon if I have one
            if (myWeapon != null)
            {
                myWeapon.SetWeaponActive(true);
            }

            //Play Animation
            int layerindex = myAnimator.GetLayerIndex("Upper Body Attacks");
            if (debug) Debug.Log("Scumsnout started an attack on layer " + layerindex + ", Current percent complete: " + myAnimator.GetCurrentAnimatorStateInfo(layerindex).normalizedTime);
            // Waits for a state tagged Attack on the upper-body layer, matches the root from the
            // current normalized time until 0.2 of that state, then waits for the tagged state to
            // end.
            yield return new WaitUntil(() => myAnimator.GetCurrentAnimatorStateInfo(layerindex).IsTag(attackTriggerName));
            if (debug) Debug.Log("Scumsnout has attacked on layer " + layerindex + ", Current percent complete: " + myAnimator.GetCurrentAnimatorStateInfo(layerindex).normalizedTime);
            myAnimator.MatchTarget(matchTargetPosition, targetRotation, AvatarTarget.Root, new MatchTargetWeightMask(Vector3.one, 1f), myAnimator.GetCurrentAnimatorStateInfo(layerindex).normalizedTime, 0.2f);
            yield return new WaitWhile(() => myAnimator.GetCurrentAnimatorStateInfo(layerindex).IsTag(attackTriggerName));
            if (debug) Debug.Log("Scumsnout finished an attack on layer " + layerindex + ", Current percent complete: " + myAnimator.GetCurrentAnimatorStateInfo(layerindex).normalizedTime);

            //Remove the weapon when enabled, in case it gets cut off by the animation unexpectedly. This way we ensure that it doesn't appear that the enemy is just floating holding a weapon
            if (myWeapon != null)
            {                
                myWeapon.SetWeaponActive(false);
            }
        }

        //Clean Up State
        currentCoroutine = null;
        if (debug)
        {
            Debug.Log("CurrentState set from '" + currentState.ToString() + "' to 'ChasePlayer'");
        }
        currentState = State.ChasePlayer;
    }

    /// <summary>
    /// Plays the hit sound and reports the death, with the given cause, to the DeathManager.
    /// </summary>
    public void PlayerHit(DeathManager.PlayerDeathCause cause)
    {
        if (debug)
        {
            Debug.Log("Scumsnout_AI_LighthouseChase.PlayerHit()");
        }
        MasterAudio.PlaySoundAndForget(playerHitSound);
        Singleton<DeathManager>.instance.PlayerDeath(cause);
    }

    public void EnteredSmashableObstacle(Scumsnout_SmashableObstacle newObstacle)
    {
        if (debug)
        {
            Debug.Log("Scumsnout_AI_LighthouseChase.EnteredSmashableObstacle(" + (newObstacle == null ? "null" : newObstacle.name) + ")", this);
        }
        // The first obstacle entered is kept; another entered while one is held is ignored until
        // the held one is exited or cleared.
        if (newObstacle != null && currentSmashableObstacle == null)
        {
            currentSmashableObstacle = newObstacle;
        }
    }

    public void ExitedSmashableObstacle(Scumsnout_SmashableObstacle oldObstacle)
    {
        if (debug)
        {
            Debug.Log("Scumsnout_AI_LighthouseChase.ExitedSmashableObstacle(" + (oldObstacle == null ? "null" : oldObstacle.name) + ")", this);
        }
        // Only the held obstacle clears the reference, so leaving any other obstacle changes
        // nothing.
        if (oldObstacle != null && currentSmashableObstacle == oldObstacle)
        {
            currentSmashableObstacle = null;

            //Potentially interrupt the smash state
            if (currentState == State.SmashObstacle && currentCoroutine != null)
            {
                if (debug)
                {
                    Debug.Log("CurrentState set from '" + currentState.ToString() + "' to 'ChasePlayer'");
                }
                // A smash in progress is abandoned: state returns to ChasePlayer and, if the agent
                // is enabled, it is warped to the transform and given back position and rotation
                // control. The smash coroutine keeps running and clears currentCoroutine when its
                // attack state ends.
                currentState = State.ChasePlayer;
                myNavMeshAgent.ResetPath();
                if (myNavMeshAgent.enabled)
                {
                    myAnimator.applyRootMotion = false;
                    myNavMeshAgent.Warp(this.transform.position);
                    myNavMeshAgent.isStopped = false;
                    myNavMeshAgent.updatePosition = true;
                    myNavMeshAgent.updateRotation = true;
                }
            }
        }
    }

    /// <summary>
    /// Ends with the state still SmashObstacle and the agent stopped;
    /// AnimationEvent_ObstacleSmashed or ExitedSmashableObstacle return the character to chasing.
    /// </summary>
    private IEnumerator SmashObstacle(AttackKind attackKind)
    {
        if (debug)
        {
            Debug.Log("Scumsnout_AI_LighthouseChase.SmashObstacle(" + attackKind + ")", this);
        }

        //Setup
        if (debug)
        {
            Debug.Log("CurrentState set from '" + currentState.ToString() + "' to 'SmashObstacle'");
        }
        currentState = State.SmashObstacle;
        // The agent stops and stops writing the transform, and root motion from the attack
        // animation moves the body instead.
        myNavMeshAgent.isStopped = true;
        myNavMeshAgent.updatePosition = false;
        myNavMeshAgent.updateRotation = false;
        myAnimator.InterruptMatchTarget(false);
        myAnimator.applyRootMotion = true;

        //Calculate match target
        Vector3 fromEnemyToTarget = currentSmashableObstacle.transform.position - transform.position;
        fromEnemyToTarget.y = 0f;
        Quaternion targetRotation = Quaternion.LookRotation(fromEnemyToTarget, Vector3.up);
        // The standing point is attackDistance short of the obstacle on the flat line from this
        // character. Example: an obstacle 10 units straight ahead with attackDistance 3 gives a
        // point 7 units ahead, which is then snapped to the navmesh.
        Vector3 targetPosition = currentSmashableObstacle.transform.position - fromEnemyToTarget.normalized * attackDistance;

        NavMeshHit hit = new NavMeshHit();
        if (NavMesh.SamplePosition(targetPosition, out hit, navmeshSampleDistance, myNavMeshAgent.areaMask))
        {
            targetPosition = hit.position;
        }

        // Debugging for match target
        if (debug)
        {
            Debug.DrawRay(targetPosition, Vector3.up, Color.red, 5f);
            Debug.DrawRay(targetPosition, targetRotation * Vector3.forward, Color.red, 5f);
        }

        //Play animation
        myAnimator.SetInteger("Attack_Kind", (int)attackKind);
        myAnimator.SetTrigger(attackTriggerName);
        int layerindex = myAnimator.GetLayerIndex("Upper Body Attacks");
        if (debug) Debug.Log("started attack on layer " + layerindex);
        yield return new WaitUntil(() => myAnimator.GetCurrentAnimatorStateInfo(layerindex).IsTag(attackTriggerName));
        if (debug) Debug.Log("has attacked on layer " + layerindex);
        // The root is matched to the standing point and facing between the current normalized time
        // and 0.2 of the attack state.
        myAnimator.MatchTarget(targetPosition, targetRotation, AvatarTarget.Root, new MatchTargetWeightMask(Vector3.one, 1f), myAnimator.GetCurrentAnimatorStateInfo(layerindex).normalizedTime, .2f);
        yield return new WaitWhile(() => myAnimator.GetCurrentAnimatorStateInfo(layerindex).IsTag(attackTriggerName));
        if (debug) Debug.Log("finished attack on layer " + layerindex);

        // Only the slot is freed here; state and agent control are restored by the smash event or
        // by leaving the obstacle.
        currentCoroutine = null;
    }

    /// <summary>
    /// Called from the attack animation and ignored unless the state is SmashObstacle.
    /// </summary>
    public void AnimationEvent_ObstacleSmashed()
    {
        if (currentState == State.SmashObstacle)
        {
            // The weapon's position is the hit point when there is a weapon; otherwise this
            // character's position is used.
            Vector3 hitPoint = myWeapon != null ? myWeapon.transform.position : transform.position;
            // A missing obstacle or a true result from SmashAtPoint ends the smash and hands
            // movement back to the agent at the current transform; a false result leaves state and
            // agent as they are.
            if (currentSmashableObstacle == null || currentSmashableObstacle.SmashAtPoint(hitPoint))
            {
                currentSmashableObstacle = null;

                if (debug)
                {
                    Debug.Log("CurrentState set from '" + currentState.ToString() + "' to 'ChasePlayer'");
                }
                currentState = State.ChasePlayer;
                myAnimator.applyRootMotion = false;
                myNavMeshAgent.Warp(this.transform.position);
                myNavMeshAgent.isStopped = false;
                myNavMeshAgent.updatePosition = true;
                myNavMeshAgent.updateRotation = true;
            }
        }
    }

    /// <summary>
    /// Turns the agent off and lets root motion move the body through the Kick state on the base
    /// layer; the obstacle itself is launched by AnimationEvent_ObstaclePunted.
    /// </summary>
    private IEnumerator PuntObstacle(AttackKind attackKind)
    {
        if (debug)
        {
            Debug.Log("Scumsnout_AI_LighthouseChase.PuntObstacle(" + attackKind + ")", this);
        }

        //Setup
        if (debug)
        {
            Debug.Log("CurrentState set from '" + currentState.ToString() + "' to 'SmashObstacle'");
        }
        currentState = State.SmashObstacle;
        myNavMeshAgent.enabled = false;
        myAnimator.applyRootMotion = true;

        //Calculate Target
        Vector3 fromEnemyToTarget = currentSmashableObstacle.transform.position - transform.position;
        fromEnemyToTarget.y = 0f;
        Quaternion targetRotation = Quaternion.LookRotation(fromEnemyToTarget, Vector3.up);
        Vector3 targetPosition = currentSmashableObstacle.transform.position - fromEnemyToTarget.normalized * attackDistance;

        // Debugging for match target
        Debug.DrawRay(targetPosition, Vector3.up, Color.red, 5f);
        Debug.DrawRay(targetPosition, targetRotation * Vector3.forward, Color.red, 5f);

        //Play Animation
        myAnimator.SetTrigger(kickTriggerName);
        int layerindex = 0;
        if (debug) Debug.Log("started attack on layer " + layerindex);
        // Waits for the base-layer state named Kick to start and then to end, so the kick trigger
        // name must also be that state's name.
        yield return new WaitUntil(() => myAnimator.GetCurrentAnimatorStateInfo(layerindex).IsName(kickTriggerName));
        if (debug) Debug.Log("has attacked on layer " + layerindex);
        yield return new WaitWhile(() => myAnimator.GetCurrentAnimatorStateInfo(layerindex).IsName(kickTriggerName));
        if (debug) Debug.Log("finished attack on layer " + layerindex);

        //Cleanup
        myAnimator.applyRootMotion = false;
        // Navigation resumes from where the kick left the body, after which the slot is freed and
        // the state returns to ChasePlayer.
        myNavMeshAgent.Warp(this.transform.position);
        myNavMeshAgent.enabled = true;
        currentCoroutine = null;
        if (debug)
        {
            Debug.Log("CurrentState set from '" + currentState.ToString() + "' to 'ChasePlayer'");
        }
        currentState = State.ChasePlayer;
    }

    //Specific Obstacle Animation Event
    public void AnimationEvent_ObstaclePunted()
    {
        if (debug)
        {
            Debug.Log("Scumsnout_AI_LighthouseChase.AnimationEvent_ObstaclePunted()", this);
        }

        // Acts only during a smash state with an obstacle held, and drops the obstacle reference
        // once it is passed the punt.
        if (currentState == State.SmashObstacle && currentSmashableObstacle != null)
        {
            // puntVelocity is in this character's local space, and TransformDirection turns it
            // into world space. Example: (0, 5, 10) becomes 10 along this character's forward and
            // 5 upward.
            currentSmashableObstacle.PuntAtPosition(transform.TransformDirection(puntVelocity), transform.position);
            currentSmashableObstacle = null;
        }
    }

    public void EnteredClimb(Scumsnout_Climb newClimb)
    {

    }

    /// <summary>
    /// Handles an area-3 link. With the agent disabled and constraints lifted, root motion from the
    /// Climb 2m state moves the body, matched first to the link start and then to its end. Without
    /// an animator, agent or rigidbody, it only returns to ChasePlayer.
    /// </summary>
    private IEnumerator Climb(OffMeshLinkData linkData)
    {
        if (debug)
        {
            Debug.Log("Scumsnout_AI_LighthouseChase.Climb(OffMeshLinkData(" + (linkData.valid ? "valid" : "invalid") + "))", this);
        }
        if (debug)
        {
            Debug.Log("CurrentState set from '" + currentState.ToString() + "' to 'ClimbObstacle'");
        }
        currentState = State.ClimbObstacle;

        //Check I have what I need
        if (myAnimator != null
            && myNavMeshAgent != null
            && myRigidbody != null)
        {
            // Turning off the agent, lifting all rigidbody constraints and making the collider a
            // trigger lets root motion alone move the body through the climb; all three are
            // restored afterwards.
            myNavMeshAgent.enabled = false;
            myRigidbody.constraints = RigidbodyConstraints.None;
            if (myCollider != null)
            {
                myCollider.isTrigger = true;
            }
            myAnimator.InterruptMatchTarget(false);
            myAnimator.applyRootMotion = true;
            myAnimator.SetTrigger(climbTriggerName);

            //Target Calculations
            Quaternion targetRotation = Quaternion.LookRotation(linkData.endPos - transform.position);
            // Facing is toward the link end from the current position, yaw only, so the body stays
            // upright.
            Vector3 matchTargetRotationEulerAngles = targetRotation.eulerAngles;
            matchTargetRotationEulerAngles.x = 0;
            matchTargetRotationEulerAngles.z = 0;
            targetRotation.eulerAngles = matchTargetRotationEulerAngles;

            //Wait for Animation to start
            if (debug)
            {
                Debug.Log("Matching target! Current percent complete: " + myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime);
                Debug.DrawLine(transform.position, linkData.startPos, Color.red, 5f);
            }
            // The wait uses the state name Climb 2m rather than the trigger name and holds until
            // that state is entered.
            yield return new WaitUntil(() => myAnimator.GetCurrentAnimatorStateInfo(0).IsName("Climb 2m")); //Wait for the animation to start

            //Move to the climb starting point during the first bit of the animation, before we start the animation
            myAnimator.MatchTarget(linkData.startPos, targetRotation, AvatarTarget.Root, new MatchTargetWeightMask(Vector3.one, 1f), myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime, 0.3f);
            if (debug)
            {
                Debug.Log("Climbing now! Current percent complete: " + myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime);
                Debug.DrawLine(transform.position, linkData.startPos, Color.red, 5f);
            }
            yield return new WaitWhile(() => myAnimator.GetCurrentAnimatorStateInfo(0).IsName("Climb 2m")); //Wait for the animation to end - after this point we want to get the climb to be as exact as possible

            //After the climb animation is done, fly to the final point
            myAnimator.MatchTarget(linkData.endPos, targetRotation, AvatarTarget.Root, new MatchTargetWeightMask(Vector3.one, 1f), myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime, 0.8f);
            if (debug)
            {
                Debug.Log("Finished climb! Current percent complete: " + myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime);
                Debug.DrawLine(transform.position, linkData.startPos, Color.red, 5f);
            }

            //Cleanup after climb
            myAnimator.applyRootMotion = false;
            if (myCollider != null)
            {
                myCollider.isTrigger = false;
            }
            // FreezeAll is the resting constraint state, also restored after jumps and timeline
            // control.
            myRigidbody.constraints = RigidbodyConstraints.FreezeAll;
            // Re-enabled before the link is completed below.
            myNavMeshAgent.enabled = true;

            //Do this so that the NavAgent doesn't try moving us to the start of the link at the end of this frame (which teleports us back to the beginning)
            myNavMeshAgent.CompleteOffMeshLink();
        }

        //Cleanup
        currentCoroutine = null;
        if (debug)
        {
            Debug.Log("CurrentState set from '" + currentState.ToString() + "' to 'ChasePlayer'");
        }
        currentState = State.ChasePlayer;
    }

    /// <summary>
    /// Handles an area-2 link. Unlike the climb, the agent stays enabled but stops writing
    /// position, rotation and up axis, so the link stays current and can be completed after the
    /// jump; its velocity before the jump is restored afterwards.
    /// </summary>
    private IEnumerator Jump(OffMeshLinkData linkData)
    {
        if (debug)
        {
            Debug.Log("Scumsnout_AI_LighthouseChase.Jump(OffMeshLinkData(" + (linkData.valid ? "valid" : "invalid") + "))", this);
        }
        if (debug)
        {
            Debug.Log("CurrentState set from '" + currentState.ToString() + "' to 'JumpGap'");
        }
        currentState = State.JumpGap;

        //Check I have what I need
        if(myAnimator != null
            && myNavMeshAgent != null
            && myRigidbody != null)
        {
            //Store relevant info
            Vector3 overflowVelocity = myNavMeshAgent.velocity; //If I'm not warped precisely, instead of the off-mesh not completing, it will warp the nav agent to the nearest position on the navmesh, and when I complete after the jump the first position on the post-gap navmesh will be used, carrying the nav agents forward velocity to the new location, just like hitting the air at the end of the ramp

            //Turn off the navmesh agent and turn on the rigidbody, turn on the animator for root motion
            myNavMeshAgent.updatePosition = false;
            myNavMeshAgent.updateRotation = false;
            myNavMeshAgent.updateUpAxis = false;
            // Constraints are lifted and the collider is made a trigger so root motion can carry
            // the body across the gap without colliding.
            myRigidbody.constraints = RigidbodyConstraints.None;
            if (myCollider != null)
            {
                myCollider.isTrigger = true;
            }
            myAnimator.InterruptMatchTarget(false);
            myAnimator.applyRootMotion = true;
            myAnimator.SetTrigger(jumpTriggerName);

            //Target Calculations
            Quaternion targetRotation = Quaternion.LookRotation(linkData.endPos - transform.position);
            // Only yaw is kept, so the body stays upright toward the link end.
            Vector3 matchTargetRotationEulerAngles = targetRotation.eulerAngles;
            matchTargetRotationEulerAngles.x = 0;
            matchTargetRotationEulerAngles.z = 0;
            targetRotation.eulerAngles = matchTargetRotationEulerAngles;

            //Jump
            int layerindex = 0;
            if (debug)
            {
                Debug.Log("Matching target! Current normalized time: " + myAnimator.GetCurrentAnimatorStateInfo(layerindex).normalizedTime);
                Debug.DrawLine(transform.position, linkData.startPos, Color.red, 5f);
            }
            // Waits for the state named Jump on the base layer, then matches the root to the link
            // end by 0.5 of that state.
            yield return new WaitUntil(() => myAnimator.GetCurrentAnimatorStateInfo(layerindex).IsName(jumpTriggerName));
            myAnimator.MatchTarget(linkData.endPos, targetRotation, AvatarTarget.Root, new MatchTargetWeightMask(Vector3.one, 1f), myAnimator.GetCurrentAnimatorStateInfo(layerindex).normalizedTime, 0.5f);
            if (debug)
            {
                Debug.Log("Jumping now! Current percent complete: " + myAnimator.GetCurrentAnimatorStateInfo(layerindex).normalizedTime);
                Debug.DrawLine(transform.position, linkData.startPos, Color.red, 5f);
            }

            yield return new WaitWhile(() => myAnimator.GetCurrentAnimatorStateInfo(layerindex).IsName(jumpTriggerName));
            if (debug)
            {
                Debug.Log("Finished jump! Current percent complete: " + myAnimator.GetCurrentAnimatorStateInfo(layerindex).normalizedTime);
                Debug.DrawLine(transform.position, linkData.startPos, Color.red, 5f);
            }

            //Cleanup after jump
            myAnimator.applyRootMotion = false;
            if (myCollider != null)
            {
                myCollider.isTrigger = false;
            }
            myRigidbody.constraints = RigidbodyConstraints.FreezeAll;
            // The link is completed before the warp below, so the agent is placed past the link at
            // the body's landing position.
            myNavMeshAgent.CompleteOffMeshLink();

            //Prepare for NavMesh movement
            myNavMeshAgent.Warp(this.transform.position);
            myNavMeshAgent.updatePosition = true;
            myNavMeshAgent.updateRotation = true;
            myNavMeshAgent.updateUpAxis = true;
            // Restores the run-up velocity so the character keeps moving on landing.
            myNavMeshAgent.velocity = overflowVelocity;
        }

        //Cleanup
        currentCoroutine = null;
        if (debug)
        {
            Debug.Log("CurrentState set from '" + currentState.ToString() + "' to 'ChasePlayer'");
        }
        currentState = State.ChasePlayer;
    }

    /// <summary>
    /// Starts a throw only when the location is in range, no object is already being thrown and
    /// there is an animator. It stops the agent, turns over one second to face the target, triggers
    /// the throw and exits with currentCoroutine still set; the attach, release and finish events
    /// carry the rest. Otherwise it waits a frame and frees the slot itself.
    /// </summary>
    private IEnumerator ThrowObject(ScumsnoutWeapon_ThrownObject thrownObject, Vector3 throwLocation)
    {
        if (debug)
        {
            Debug.Log("Scumsnout_AI_LighthouseChase.ThrowObject(" + thrownObject.name + ", " + throwLocation + ")", this);
        }

        if (CanThrowToLocation(throwLocation))
        {
            //Turn to throw the object at the location - no clue why I can't just set myAnimator.rootPosition here or in my moveTo function
            if (currentThrownObject == null && myAnimator != null)
            {
                if (myNavMeshAgent != null)
                {
                    myNavMeshAgent.isStopped = true;
                    myNavMeshAgent.updatePosition = false;
                    myNavMeshAgent.updateRotation = false;
                }

                Vector3 fromEnemyToTarget = throwLocation - transform.position;
                fromEnemyToTarget.y = 0f;
                Quaternion targetRotation = Quaternion.LookRotation(fromEnemyToTarget);

                if (debug)
                {
                    Debug.Log("Final throw rotation: " + targetRotation.eulerAngles);
                }

                float fromAngle = transform.eulerAngles.y;
                float toAngle = targetRotation.eulerAngles.y;
                float time = 0f;
                float duration = 1f;
                // LerpAngle takes the short way round, so turning from 350 to 10 degrees passes
                // through 0 as a 20 degree turn. The loop ends once the yaw is within 0.1 degrees
                // of toAngle, which the normalized time reaching 1 brings about.
                while(Mathf.Abs(transform.eulerAngles.y - toAngle) > 0.1f)
                {
                    time = Mathf.Min(time + Time.deltaTime, duration);
                    float normalizedTime;
                    if (duration > 0)
                    {
                        normalizedTime = time / duration;
                    }
                    else
                    {
                        normalizedTime = 1f;
                    }
                    transform.eulerAngles = new Vector3(transform.eulerAngles.x, Mathf.LerpAngle(fromAngle, toAngle, normalizedTime), transform.eulerAngles.z);
                    yield return null;
                }
                // Snaps exactly onto the target yaw.
                transform.eulerAngles = new Vector3(transform.eulerAngles.x, toAngle, transform.eulerAngles.z);

                //Set State and Play Animation
                if (debug)
                {
                    Debug.Log("CurrentState set from '" + currentState.ToString() + "' to 'ThrowObject'");
                }
                currentState = State.ThrowObject;
                // The object and landing point are stored for the attach and release events.
                currentThrownObject = thrownObject;
                currentThrowLocation = throwLocation;
                // Throw_Kind 0 is the only throw variant selected here.
                myAnimator.SetInteger("Throw_Kind", 0);
                myAnimator.SetTrigger(throwTriggerName);
                // Ends without clearing currentCoroutine; AnimationEvent_FinishedThrow clears it.
                yield break;
            }
        }
        // The one-frame wait before freeing the slot keeps Update from retrying in the same frame.
        yield return null;
        currentCoroutine = null;
    }

    /// <summary>
    /// Parents the stored object to the attach point at zero local offset and rotation, shows it,
    /// and keeps its weapon off while it is held.
    /// </summary>
    public void AnimationEvent_AttachThrownObject()
    {
        if (debug)
        {
            Debug.Log("Scumsnout_AI_LighthouseChase.AnimationEvent_AttachThrownObject()", this);
        }
        if (currentThrownObject != null && attachPoint != null)
        {
            currentThrownObject.transform.parent = attachPoint;
            currentThrownObject.transform.localPosition = Vector3.zero;
            currentThrownObject.transform.localRotation = Quaternion.identity;
            currentThrownObject.SetWeaponActive(false);
            currentThrownObject.gameObject.SetActive(true);
        }
    }

    public void AnimationEvent_ReleaseThrownObject()
    {
        if (debug)
        {
            Debug.Log("Scumsnout_AI_LighthouseChase.AnimationEvent_ReleaseThrownObject()", this);
        }
        if (currentThrownObject != null)
        {
            // Unparents the object, then solves for a launch that lands on currentThrowLocation
            // after exactly throwAirTime seconds under gravity, with no drag term.
            currentThrownObject.transform.parent = null;

            //Calculations
            float deltaHeight = currentThrownObject.transform.position.y - currentThrowLocation.y;
            float horizontalDistance = Vector2.Distance(new Vector2(currentThrowLocation.x, currentThrowLocation.z), new Vector2(currentThrownObject.transform.position.x, currentThrownObject.transform.position.z));
            // From the height change, -deltaHeight = v*T - g*T*T/2 with g = -Physics.gravity.y.
            // Example: T = 1, g = 9.81 and the object 2 above the target give 4.905 - 2 = 2.905
            // upward.
            float verticleVelocity = (throwAirTime * 0.5f * -Physics.gravity.y) - (deltaHeight / throwAirTime);
            // A constant horizontal speed covers the flat distance in T; 8 units in 1 second is 8
            // per second.
            float horizontalVelocity = horizontalDistance / throwAirTime;
            // Assigning a Vector2 to a Vector3 puts the z difference in y; the two lines below
            // move it back to z and zero y, leaving (dx, 0, dz), which is then normalized.
            Vector3 finalVelocity = (new Vector2(currentThrowLocation.x, currentThrowLocation.z) - new Vector2(currentThrownObject.transform.position.x, currentThrownObject.transform.position.z));
            finalVelocity.z = finalVelocity.y;
            finalVelocity.y = 0f;
            finalVelocity.Normalize();
            finalVelocity = (finalVelocity * horizontalVelocity) + (Vector3.up * verticleVelocity);

            if (debug)
            {
                Debug.Log("Final Velocity: " + finalVelocity + "\nHorizontal Velocity: " + horizontalVelocity + "\nVerticle Velocity: " + verticleVelocity + "\nHorizontal Delta: " + horizontalDistance + "\nVerticle Delta: " + deltaHeight);
            }

            // The weapon is armed only at release, not while the object is held.
            currentThrownObject.SetWeaponActive(true);
            currentThrownObject.myRigidBody.velocity = finalVelocity;
        }        
    }

    /// <summary>
    /// Clears the stored object and target, restarts the throw cooldown from now, frees the slot,
    /// and gives movement back to the agent at the current transform.
    /// </summary>
    public void AnimationEvent_FinishedThrow()
    {
        if (debug)
        {
            Debug.Log("Scumsnout_AI_LighthouseChase.AnimationEvent_FinishedThrow()", this);
        }
        currentThrownObject = null;
        currentThrowLocation = Vector3.zero;

        if (debug)
        {
            Debug.Log("CurrentState set from '" + currentState.ToString() + "' to 'ChasePlayer'");
        }
        currentState = State.ChasePlayer;
        nextThrowTime = Time.time + throwInterval;
        currentCoroutine = null;

        if (myNavMeshAgent != null)
        {
            myNavMeshAgent.Warp(this.transform.position);
            myNavMeshAgent.isStopped = false;
            myNavMeshAgent.updatePosition = true;
            myNavMeshAgent.updateRotation = true;
        }
    }

    /// <summary>
    /// Example: with maxVerticleDistance 4 and a horizontal range of 5 to 20, a target 3 below and
    /// 12 away passes; one 3 away horizontally fails the minimum.
    /// </summary>
    private bool CanThrowToLocation(Vector3 targetLocation)
    {
        //Check verticle distance
        float verticleDistance = Mathf.Abs(transform.position.y - targetLocation.y);
        float horizontalDistance = Mathf.Abs(Vector2.Distance(new Vector2(transform.position.x, transform.position.z), new Vector2(targetLocation.x, targetLocation.z)));
        if (debug)
        {
            Debug.Log("Can I throw at target?\nVerticle Distance: " + verticleDistance + " (Max: " + maxVerticleDistance + ")\nHorizontal Distance: " + horizontalDistance + " (Min: " + minHorizontalDistance + ", Max: " + maxHorizontalDistance + ")");
        }
        return verticleDistance <= maxVerticleDistance && minHorizontalDistance <= horizontalDistance && horizontalDistance <= maxHorizontalDistance;
    }

    /// <summary>
    /// Turns over one second to face the player's current position and triggers the taunt;
    /// currentCoroutine stays set and the state stays Taunting until AnimationEvent_TauntFinished.
    /// </summary>
    protected IEnumerator Taunt()
    {
        if (debug)
        {
            Debug.Log("CurrentState set from '" + currentState.ToString() + "' to 'Taunting'");
        }
        currentState = State.Taunting;

        //Turn to face the player before taunting
        if (myNavMeshAgent != null)
        {
            // The agent stops writing position and rotation so the turn below is not overwritten.
            myNavMeshAgent.updatePosition = false;
            myNavMeshAgent.updateRotation = false;
        }

        Vector3 fromEnemyToTarget = player.transform.position - transform.position;
        fromEnemyToTarget.y = 0f;
        Quaternion targetRotation = Quaternion.LookRotation(fromEnemyToTarget);

        if (debug)
        {
            Debug.Log("Final taunt rotation: " + targetRotation.eulerAngles);
        }

        float fromAngle = transform.eulerAngles.y;
        float toAngle = targetRotation.eulerAngles.y;
        float time = 0f;
        float duration = 1f;
        // Uses the same short-way LerpAngle turn as the throw.
        while (Mathf.Abs(transform.eulerAngles.y - toAngle) > 0.1f)
        {
            time = Mathf.Min(time + Time.deltaTime, duration);
            float normalizedTime;
            if (duration > 0)
            {
                normalizedTime = time / duration;
            }
            else
            {
                normalizedTime = 1f;
            }
            transform.eulerAngles = new Vector3(transform.eulerAngles.x, Mathf.LerpAngle(fromAngle, toAngle, normalizedTime), transform.eulerAngles.z);
            yield return null;
        }
        transform.eulerAngles = new Vector3(transform.eulerAngles.x, toAngle, transform.eulerAngles.z);

        myAnimator.SetTrigger(tauntTriggerName);
    }

    /// <summary>
    /// Warps the agent to the current transform before restoring its control, so it resumes from
    /// where the taunt left the body, then frees the slot.
    /// </summary>
    public void AnimationEvent_TauntFinished()
    {
        if (myNavMeshAgent != null)
        {
            myNavMeshAgent.Warp(this.transform.position);
            myNavMeshAgent.updatePosition = true;
            myNavMeshAgent.updateRotation = true;
        }

        if (debug)
        {
            Debug.Log("CurrentState set from '" + currentState.ToString() + "' to 'ChasePlayer'");
        }
        currentState = State.ChasePlayer;
        currentCoroutine = null;
    }

    /// <summary>
    /// The stun coroutine is not tracked in currentCoroutine, so ResetBehaviour does not stop it; a
    /// second call starts another timer, and whichever ends first returns to ChasePlayer.
    /// </summary>
    public void GetStunned(float duration)
    {
        StartCoroutine(Stunned(duration));
    }

    private IEnumerator Stunned(float duration)
    {
        if (debug)
        {
            Debug.Log("CurrentState set from '" + currentState.ToString() + "' to 'Stunned'");
        }

        currentState = State.Stunned;
        // UpdateSpeed has no Stunned case, so the agent speed becomes 0 right away.
        UpdateSpeed();

        yield return new WaitForSeconds(duration);

        if (debug)
        {
            Debug.Log("CurrentState set from '" + currentState.ToString() + "' to 'ChasePlayer'");
        }
        currentState = State.ChasePlayer;
        // Restores the distance-based speed, or 0 if the character is stopped.
        UpdateSpeed();
    }

    public void Stop()
    {
        stopped = true;
        // Applied at once rather than at the next chase update.
        UpdateSpeed();
    }

    public void Resume()
    {
        stopped = false;
        UpdateSpeed();
    }

    /// <summary>
    /// A coroutine: callers must start it with StartCoroutine, as the checkpoint handler does.
    /// </summary>
    public IEnumerator ResumeAfter(float delay)
    {
        if (debug)
        {
            Debug.Log("Min delay for scumsnout to wait is: " + minCheckpointDelay + ", Max Delay is: " + maxCheckpointDelay + ", delay used: " + delay + "\nMin distance: " + minSpeedDistance + ", Max Distance: " + maxSpeedDistance + ", Current distance: " + distanceToPlayer);
        }
        yield return new WaitForSeconds(delay);
        Resume();
        yield break;
    }

    public void ResetBehaviour()
    {
        if (debug)
        {
            Debug.Log("CurrentState set from '" + currentState.ToString() + "' to 'ChasePlayer'");
        }
        currentState = State.ChasePlayer;

        // Only the tracked action coroutine is stopped; stun and resume-delay coroutines keep
        // running.
        if (currentCoroutine != null)
        {
            StopCoroutine(currentCoroutine);
            currentCoroutine = null;
        }
        currentSmashableObstacle = null;

        if (myAnimator != null)
        {
            myAnimator.SetFloat("Forward", 0f);
            myAnimator.SetFloat("Turn", 0);
            // Clears triggers that were set but not yet consumed, so an old action animation does
            // not start after the reset.
            myAnimator.ResetTrigger(attackTriggerName);
            myAnimator.ResetTrigger(kickTriggerName);
            myAnimator.ResetTrigger(climbTriggerName);
            myAnimator.ResetTrigger(jumpTriggerName);
            myAnimator.ResetTrigger(throwTriggerName);
            myAnimator.ResetTrigger(tauntTriggerName);
            // CrossFade's duration is a fraction of the state's length, not seconds.
            myAnimator.CrossFade("Grounded", 0.25f);
        }

        if (myNavMeshAgent != null)
        {
            myNavMeshAgent.isStopped = false;
            myNavMeshAgent.updatePosition = true;
            myNavMeshAgent.updateRotation = true;
            myNavMeshAgent.updateUpAxis = true;

            // Clears the destination; the next ChasePlayer update sets a fresh one.
            myNavMeshAgent.ResetPath();
        }
    }

    /// <summary>
    /// Frees the rigidbody and turns on interpolation for the time an outside timeline moves the
    /// character.
    /// </summary>
    public void BeginTimelineControl()
    {
        if (myRigidbody != null)
        {
            myRigidbody.interpolation = RigidbodyInterpolation.Interpolate;
            myRigidbody.constraints = RigidbodyConstraints.None;
        }
    }

    /// <summary>
    /// Returns the rigidbody to no interpolation with all constraints frozen, the same freeze used
    /// after climbs and jumps.
    /// </summary>
    public void EndTimelineControl()
    {
        if (myRigidbody != null)
        {
            myRigidbody.interpolation = RigidbodyInterpolation.None;
            myRigidbody.constraints = RigidbodyConstraints.FreezeAll;
        }
    }
}

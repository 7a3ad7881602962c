/*
 * Drives an enemy in the town square through four states: capturing the player, searching random
 * waypoints while the player is hidden, walking to and breaking a destructible the player is in,
 * and standing stunned. AIDestructible's static enter and exit events keep a queue of
 * destructibles whose first entry is the current target, and they flip playerVisible as hiding
 * spots are entered and left. UpdateAIState picks a state and SetBehaviours fills myBehaviours
 * with an ordered list. ChooseBehaviour acts on the first entry until that behaviour's method
 * removes it. Taunts, smashes and throws finish through animation events, so the animator clips
 * must call those methods.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class Scumsnout_AI_LilygroveTownSquare : Base_Sense_AI {
    /// <summary>
    /// Candidates for LookForTargets in the search state; when null or empty, the lookForTargets
    /// step is dropped without picking a new target.
    /// </summary>
    public List<AITarget>       searchWaypoints;
    public AIDestructible       targetDestructable;
    /// <summary>
    /// Destructibles the player has entered. Index 0 is the one attacked, and new entries are
    /// inserted at the front so the latest one wins. Created in Start.
    /// </summary>
    public List<AIDestructible> currentAIDestructables;
    /// <summary>
    /// Hiding spots entered while the player was already hidden in another; while any remain,
    /// leaving a hiding spot does not make the player visible.
    /// </summary>
    public List<AIDestructible> ignoredAIDestructables;
    /// <summary>
    /// Seconds of stun left; any value above zero overrides every other state in UpdateAIState.
    /// </summary>
    public  float                  stunTime;
    public  ScumsnoutWeapon        myWeapon;
    public  AITarget               playerAITarget;
    [Header ("Throw Object Variables")]
    public  float                    throwAirTime;
    /// <summary>
    /// Limits checked by CanThrowToLocation against the AI's own position, not the release point.
    /// </summary>
    public  float                    minHorizontalDistance;
    public  float                    maxHorizontalDistance;
    public  float                    maxVerticleDistance;
    public  ScumsnoutWeapon_ThrownObject defaultThrownObject;
    public  Transform                attachPoint;
    /// <summary>
    /// Non-null from the throw coroutine until AnimationEvent_FinishedThrow; DestroyDestructable
    /// starts no new throw while it is set.
    /// </summary>
    private ScumsnoutWeapon_ThrownObject currentThrownObject;
    private Vector3                currentThrowLocation;
    /// <summary>
    /// Earliest Time.time at which DestroyDestructable may start another throw.
    /// </summary>
    private float                  nextThrowTime;
    public bool      testThrow;
    public float     testThrowInterval;
    public Transform testThrowTarget;
    private float    testThrowTimer;
    private Rigidbody playerRigidbody;
    private Transform playerTransform;
    /// <summary>
    /// False while the player is inside a hiding-type destructible; with no destructible targeted,
    /// this makes UpdateAIState choose search.
    /// </summary>
    private bool      playerVisible;
    /// <summary>
    /// Stops Delay from firing Taunt every frame; cleared by AnimationEvent_TauntFinished or
    /// ResetAI.
    /// </summary>
    private bool  delaying;
    /// <summary>
    /// Stops DestroyDestructable from restarting the attack each call; cleared by ResetAI or
    /// AnimationEvent_FinishedThrow.
    /// </summary>
    private bool  destroyingDestructable;

    /// <summary>
    /// Ensures only one delayed behaviour removal is pending at a time.
    /// </summary>
    private bool waitingToRemoveBehavior;

    public  Rigidbody  myRigidbody;

    /// <summary>
    /// A static event keeps calling a handler until it is removed, so OnDisable unsubscribes the
    /// same two handlers.
    /// </summary>
    protected override void OnEnable () {
        base.OnEnable ();
        AIDestructible.playerEnter += AIDestructible_playerEnter;
        AIDestructible.playerExit  += AIDestructible_playerExit;
    }

    protected override void OnDisable () {
        base.OnDisable ();
        AIDestructible.playerEnter -= AIDestructible_playerEnter;
        AIDestructible.playerExit  -= AIDestructible_playerExit;
    }

    /// <summary>
    /// Ignores entries already queued. A hiding-type spot entered while visible hides the player
    /// and becomes the target. One entered while already hidden is only remembered. Any other type
    /// becomes the target at once.
    /// </summary>
    private void AIDestructible_playerEnter (AIDestructible theDestructible) {
        Debug.Log ("Scumsnout_AI_LilygroveTownSquare.AIDestructible_playerEnter(" + theDestructible.name + ")");
        if (currentAIDestructables != null && !currentAIDestructables.Contains (theDestructible)) {
            if (theDestructible.myType == AIDestructible.DestructibleType.PlayerHidden) {
                if (playerVisible) {
                    ResetAI ();
                    // ResetAI runs first because it nulls targetDestructable; in the other order
                    // the new target would be wiped.
                    currentAIDestructables.Insert (0, theDestructible);
                    targetDestructable = theDestructible;
                    playerVisible      = false;
                } else {
                    // Already hidden elsewhere: remember this spot so that leaving the first one
                    // keeps the player hidden.
                    if (ignoredAIDestructables != null && !ignoredAIDestructables.Contains (theDestructible)) {
                        ignoredAIDestructables.Add (theDestructible);
                    }
                }
            } else {
                ResetAI ();
                currentAIDestructables.Insert (0, theDestructible);
                targetDestructable = theDestructible;
            }
        }
    }

    /// <summary>
    /// Leaving a hiding spot may make the player visible again. Leaving any other destructible
    /// drops it from the queue and retargets the next one. Either way, the state is re-decided
    /// immediately.
    /// </summary>
    private void AIDestructible_playerExit (AIDestructible theDestructible) {
        Debug.Log ("Scumsnout_AI_LilygroveTownSquare.AIDestructible_playerExit(" + theDestructible.name + ")");
        if (currentAIDestructables != null && ignoredAIDestructables != null) {
            // if the player is not hidden, remove the object from the queue.
            if (theDestructible.myType == AIDestructible.DestructibleType.PlayerHidden) {
                if (ignoredAIDestructables.Contains (theDestructible)) {
                    ignoredAIDestructables.Remove (theDestructible);
                }
                // Visible again only if no other hiding spot is still occupied and the queue front
                // is not a hiding spot the player is still in. Example: the player enters hiding
                // spots A then B, so B is ignored. Leaving A keeps ignored = [B], so nothing
                // changes. Leaving B empties the list, and the player turns visible once A no
                // longer reports playerPresent.
                if (ignoredAIDestructables.Count                                     == 0 && (currentAIDestructables.Count == 0 || currentAIDestructables[0].myType != AIDestructible.DestructibleType.PlayerHidden ||
                                                                                              !currentAIDestructables[0].playerPresent)) {
                    playerVisible = true;
                    // Drop the hiding spot so it is no longer attacked.
                    if (currentAIDestructables.Count > 0 && currentAIDestructables[0].myType == AIDestructible.DestructibleType.PlayerHidden) {
                        currentAIDestructables.RemoveAt (0);
                    }
                    ResetAI ();
                }
            } else {
                if (currentAIDestructables.Contains (theDestructible)) {
                    currentAIDestructables.Remove (theDestructible);
                    // Empty queue: clear the target so the state falls back to capture or search.
                    if (currentAIDestructables.Count == 0) {
                        ResetAI ();
                    } else {
                        targetDestructable = currentAIDestructables[0];
                    }
                }
            }
            // decide state once things have been processed.
            DecideAIState (true);
        }
    }

    /// <summary>
    /// The lists only exist from here on, which is why the event handlers check for null. Without
    /// an assigned target, the AITarget under the object tagged "Player" is used.
    /// </summary>
    protected override void Start () {
        base.Start ();
        currentAIDestructables = new List<AIDestructible> ();
        ignoredAIDestructables = new List<AIDestructible> ();
        stunTime               = 0;
        playerVisible          = true;

        if (playerAITarget == null) {
            GameObject playerTemp = GameObject.FindGameObjectWithTag ("Player");
            if (playerTemp != null) {
                playerAITarget = playerTemp.GetComponentInChildren (typeof (AITarget)) as AITarget;
            }
        }
    }

    /// <summary>
    /// Priority from low to high: capturePlayer, then search (player hidden), then
    /// destroyDestructable (any target set), then stunned (stunTime &gt; 0).
    /// </summary>
    protected override AIEnum.AIState UpdateAIState () {
        AIEnum.AIState temp = AIEnum.AIState.capturePlayer;
        if (targetDestructable != null) {
            temp = AIEnum.AIState.destroyDestructable;
        } else {
            if (!playerVisible) {
                temp = AIEnum.AIState.search;
            }
        }
        if (stunTime > 0) {
            temp = AIEnum.AIState.stunned;
        }
        if (debug) {
            Debug.Log ("New State: " + temp.ToString (), this);
        }
        return temp;
    }

    /// <summary>
    /// Each case lists steps in execution order; for destroyDestructable that is walk to the spot,
    /// turn and taunt, then attack.
    /// </summary>
    protected override void SetBehaviours () {
        if (debug) {
            Debug.Log ("Scumsnout_AI_LilygroveTownSquare.SetBehaviours(), current state: " + myState.ToString (), this);
        }
        switch (myState) {
            case AIEnum.AIState.search:
                {
                    ChangeSpeed (AIEnum.NavigationSpeed.Slow);
                    myBehaviours.Add (AIEnum.AIBehaviours.lookForTargets);
                    myBehaviours.Add (AIEnum.AIBehaviours.travelToTarget);
                    break;
                }
            case AIEnum.AIState.destroyDestructable:
                {
                    ChangeSpeed (AIEnum.NavigationSpeed.Slow);
                    if (currentAIDestructables.Count > 0) {
                        // The target is the queue front's aiTargetLocation, not the destructible
                        // itself.
                        currentTarget = currentAIDestructables[0].aiTargetLocation;
                    }

                    myBehaviours.Add (AIEnum.AIBehaviours.travelToTarget);
                    myBehaviours.Add (AIEnum.AIBehaviours.delay);
                    myBehaviours.Add (AIEnum.AIBehaviours.detroyDestructable);
                }
                break;
            case AIEnum.AIState.capturePlayer:
                {
                    ChangeSpeed (AIEnum.NavigationSpeed.Slow);
                    if (playerAITarget != null) {
                        currentTarget = playerAITarget;
                    }
                    myBehaviours.Add (AIEnum.AIBehaviours.chasePlayer);
                    myBehaviours.Add (AIEnum.AIBehaviours.capturePlayer);
                    break;
                }
            case AIEnum.AIState.stunned:
                {
                    ChangeSpeed (AIEnum.NavigationSpeed.Stationary);
                    myBehaviours.Add (AIEnum.AIBehaviours.stunned);
                    break;
                }
            default:
                {
                    break;
                }
        }
    }

    /// <summary>
    /// Besides the base reset, clears the destructible target and both animation guards so the next
    /// state starts fresh.
    /// </summary>
    protected override void ResetAI () {
        base.ResetAI ();
        targetDestructable        = null;
        this.delaying             = false;
        this.destroyingDestructable = false;
    }

    protected bool SeenPlayer () {return false;
    }

    /// <summary>
    /// Only myBehaviours[0] runs; later entries wait until the running method calls
    /// RemoveCurrentBehaviour.
    /// </summary>
    protected override void ChooseBehaviour () {
        if (myBehaviours.Count > 0) {
            if (SeenPlayer () && myBehaviours[0] != AIEnum.AIBehaviours.capturePlayer) {
                ResetAI ();
                ForceThink ();
            }
            Act (myBehaviours[0]);
        } else {
            if (SeenPlayer ()) {
                ResetAI ();
                ForceThink ();
            }
        }
    }

    /// <summary>
    /// Behaviours not handled here fall through to the base class.
    /// </summary>
    protected override void Act (AIEnum.AIBehaviours behaviour) {
        switch (behaviour) {
            case AIEnum.AIBehaviours.lookForTargets:
                LookForTargets ();
                break;
            case AIEnum.AIBehaviours.travelToTarget:
                TravelToTarget ();
                break;
            case AIEnum.AIBehaviours.delay:
                Delay ();
                break;
            case AIEnum.AIBehaviours.detroyDestructable:
                DestroyDestructable ();
                break;
            case AIEnum.AIBehaviours.chasePlayer:
                ChasePlayer ();
                break;
            case AIEnum.AIBehaviours.capturePlayer:
                CapturePlayer ();
                break;
            case AIEnum.AIBehaviours.stunned:
                Stunned ();
                break;
          
            default:
                base.Act (behaviour);
                break;
        }
    }

    /// <summary>
    /// Random.Range with ints excludes the upper bound, so with 4 waypoints the index is 0 to 3.
    /// </summary>
    protected override void LookForTargets () {
        if (searchWaypoints != null && searchWaypoints.Count > 0) {
            currentTarget = searchWaypoints[Random.Range (0, searchWaypoints.Count)];
            if (debug) {
                Debug.Log ("New target found: " + currentTarget.name, this);
            }

            RemoveCurrentBehaviour ();
            if (debug) {
                Debug.Log ("Next behavior: " + myBehaviours[0], this);
            }
        } else {
            RemoveCurrentBehaviour ();
        }

    }

    /// <summary>
    /// Stops, turns to face the target destructible, then taunts once; the step ends when the Taunt
    /// animation calls AnimationEvent_TauntFinished. With no target, the AI resets.
    /// </summary>
    protected void Delay () {
        if (targetDestructable != null) {
            // Setting the destination to its own position holds the agent in place while it turns.
            myNavMeshAgent.destination    = this.transform.position;
            Quaternion newRot = Quaternion.LookRotation (targetDestructable.transform.position - transform.position);
            if (Mathf.Abs (Mathf.DeltaAngle (transform.eulerAngles.y, newRot.eulerAngles.y)) > 1) {
                Vector3 temp = transform.eulerAngles;
                // Closes a fraction of the gap each frame; at 60 fps the factor is about 0.033, so
                // a 90-degree gap shrinks by about 3 degrees on the first frame.
                temp.y                    = Mathf.LerpAngle (temp.y, newRot.eulerAngles.y, Time.deltaTime * 2);
                transform.eulerAngles = temp;
                // Snap once within 1 degree, since lerping only approaches the angle.
                if (Mathf.Abs (Mathf.DeltaAngle (transform.eulerAngles.y, newRot.eulerAngles.y)) <= 1) {
                    transform.eulerAngles = newRot.eulerAngles;
                }
            } else {
                if (!delaying) {
                    myAnimator.SetTrigger ("Taunt");
                    delaying = true;
                }
            }

        } else {
            ResetAI ();
        }
    }

    /// <summary>
    /// Starts one attack whose Attack_Kind matches the destructible type. Melee smashes end through
    /// AnimationEvent_ObstacleSmashed. Rock throws retry each call until one starts, because they
    /// never set destroyingDestructable. Unknown types skip the step.
    /// </summary>
    protected void DestroyDestructable () {
        if (targetDestructable != null) {
            if (!destroyingDestructable) {
                switch (targetDestructable.myType) {
                    case (AIDestructible.DestructibleType.PlayerVisible):
                        myAnimator.SetTrigger ("Attack");
                        myAnimator.SetInteger ("Attack_Kind", 1);
                        destroyingDestructable = true;
                        break;
                    case (AIDestructible.DestructibleType.PlayerHidden):
                        myAnimator.SetTrigger ("Attack");
                        myAnimator.SetInteger ("Attack_Kind", 2);
                        destroyingDestructable = true;
                        break;
                    case (AIDestructible.DestructibleType.RockThrow):
                        // Throw only when none is in progress and the cooldown has passed.
                        if (currentThrownObject == null && nextThrowTime < Time.time) {
                            ThrowObject (defaultThrownObject);
                        }
                        break;               
                    default:
                        RemoveCurrentBehaviour ();
                        break;
                }
            }
        } else {
            ResetAI ();
        }
    }

    protected void ChasePlayer () {
        // Moves on to capturePlayer once TravelToTarget(true) returns true.
        if (TravelToTarget (true)) {
            RemoveCurrentBehaviour ();
        }
    }

    /// <summary>
    /// Runs on every call while capturePlayer is first; the behaviour is removed one second after
    /// the first call by the guarded coroutine.
    /// </summary>
    protected void CapturePlayer () {
        myAnimator.SetTrigger ("Attack");
        myAnimator.SetInteger ("Attack_Kind", -1);
        myWeapon.SetWeaponActive (true, 1f);
        StartCoroutine (RemoveBehaviourAfterDelay (1f));
    }
    protected void Stunned () {
        // Counts down by frame time; a 2-second stun at 60 fps ends after about 120 frames.
        stunTime -= Time.deltaTime;
        if (stunTime <= 0) {
            stunTime = 0;
            myAnimator.SetBool ("Stunned", false);

            ResetAI ();
        }
    }

    /// <summary>
    /// A player target cancels all hiding state: ignored spots are cleared and every hiding-type
    /// entry leaves the queue.
    /// </summary>
    public override void ReceiveTarget (AITarget newTarget) {
        if (debug) {
            Debug.Log ("Scumsnout_AI_LilygroveTownSquare.ReceiveTarget(" + newTarget.name + ")", this);
        }
        if (newTarget.myType == AITargetManager.AITargetType.Player) {

            ignoredAIDestructables.Clear ();
            // Iterates backwards so that RemoveAt does not shift entries that are still unchecked.
            for (int i = currentAIDestructables.Count - 1; i >= 0; i--) {
                if (currentAIDestructables[i].myType == AIDestructible.DestructibleType.PlayerHidden) {
                    currentAIDestructables.RemoveAt (i);
                }
            }

            playerAITarget = newTarget;
            ResetAI ();
        }
    }

    /// <summary>
    /// Later calls made while a wait is pending return at once and remove nothing.
    /// </summary>
    IEnumerator RemoveBehaviourAfterDelay (float waitTime) {
        if (!waitingToRemoveBehavior) {
            waitingToRemoveBehavior = true;
            yield return new WaitForSeconds (waitTime);
            waitingToRemoveBehavior = false;
            RemoveCurrentBehaviour ();
        }
    }

    protected override void UpdateAnimator (Vector3 move) {
        // update the animator parameters
        m_Animator.SetFloat ("Forward", m_ForwardAmount, 0.1f, Time.deltaTime);
        m_Animator.SetFloat ("Turn", m_TurnAmount, 0.1f, Time.deltaTime);
        m_Animator.SetBool ("OnGround", true);
    }

    /// <summary>
    /// Called when the weapon reaches the player; resets the AI and reports a death with the mace
    /// cause.
    /// </summary>
    public void PlayerHit () {
        if (debug) {
            Debug.Log ("Scumsnout_AI_LilygroveTownSquare.PlayerHit()", this);
        }

        ResetAI ();
        DeathManager.instance.PlayerDeath (DeathManager.PlayerDeathCause.ScumsnoutMace);
    }

    public void AnimationEvent_TauntFinished () {
        Debug.Log ("Scumsnout_AI_LilygroveTownSquare.AnimationEvent_TauntFinished()");
        // Only removes the step if delay is still first, because a reset may already have replaced
        // the list.
        if (myBehaviours.Count > 0 && myBehaviours[0] == AIEnum.AIBehaviours.delay) {
            RemoveCurrentBehaviour ();
        }
        delaying = false;
    }

    public void AnimationEvent_Stun (float time) {
        GetStunned (time);
    }

    /// <summary>
    /// Melee attack impact: activates the destructible and clears it, and ResetAI then lets the
    /// state be re-decided.
    /// </summary>
    public void AnimationEvent_ObstacleSmashed () {
        if (targetDestructable != null) {
            targetDestructable.Activate ();
            // end the hide behaviour
            targetDestructable = null;
        }

        ResetAI ();
    }

    /// <summary>
    /// ResetAI followed by DecideAIState(true) switches to stunned at once, since stunTime is
    /// already above zero.
    /// </summary>
    public void GetStunned (float time) {
        stunTime = time;
        myAnimator.SetBool ("Stunned", true);
        ResetAI ();
        DecideAIState (true);
    }

    /// <summary>
    /// Aims where the player will be after throwAirTime. Example: with the player at (0,0,0),
    /// moving at (3,0,0), and throwAirTime 2, the target is (6,0,0). The player's rigidbody and
    /// transform are cached on first use.
    /// </summary>
    public void ThrowObject (ScumsnoutWeapon_ThrownObject thrownObject) {
        if (debug) {
            Debug.Log ("Scumsnout_AI_LighthouseChase.ThrowObject(" + thrownObject.name + ")", this);
        }
        if (playerRigidbody == null && PlayerManager.instance.playerMovement != null) {
            playerRigidbody = PlayerManager.instance.playerMovement.myRB;
        }
        if (playerTransform == null && PlayerManager.instance.playerMovement != null) {
            playerTransform = PlayerManager.instance.playerMovement.transform;
        }
        if (playerRigidbody != null && playerTransform != null) {
            Vector3 finalTargetPosition = playerTransform.position + (playerRigidbody.velocity * throwAirTime);
            Debug.Log ("Player position: " + playerTransform.position + "\nPlayer velocity: " + playerRigidbody.velocity + "\nFinal targetposition: " + finalTargetPosition);
            StartCoroutine (ThrowObject (thrownObject, finalTargetPosition));
        } else {
            // No player to aim at: reset so the state is chosen again.
            ResetAI ();
        }
    }

    /// <summary>
    /// Throws at the target's current position with no lead.
    /// </summary>
    public void ThrowObject (ScumsnoutWeapon_ThrownObject thrownObject, Transform throwTarget) {
        if (debug) {
            Debug.Log ("Scumsnout_AI_LighthouseChase.ThrowObject(" + thrownObject.name + ", " + throwTarget.name + ")", this);
        }
        StartCoroutine (ThrowObject (thrownObject, throwTarget.position));
    }

    /// <summary>
    /// Checks range, records the throw, then triggers the Throw animation. The animation events
    /// must then fire in order: attach, release, finished.
    /// </summary>
    private IEnumerator ThrowObject (ScumsnoutWeapon_ThrownObject thrownObject, Vector3 throwLocation) {
        if (debug) {
            Debug.Log ("Scumsnout_AI_LighthouseChase.ThrowObject(" + thrownObject.name + ", " + throwLocation + ")", this);
        }
        if (!CanThrowToLocation (throwLocation)) {
            yield break;
        }
        // If a throw is already in progress, its object and location are kept.
        if (currentThrownObject == null) {
            currentThrownObject   = thrownObject;
            currentThrowLocation = throwLocation;
        }
        // Waits one frame before hiding the weapon and triggering the animation.
        yield return null;
        currentThrownObject.SetWeaponActive (false);
        myAnimator.SetTrigger ("Throw");
    }

    public void AnimationEvent_AttachThrownObject () {
        if (debug) {
            Debug.Log ("Scumsnout_AI_LighthouseChase.AnimationEvent_AttachThrownObject()", this);
        }
        // Parents the object to the hand and shows it for the wind-up.
        if (currentThrownObject != null && attachPoint != null) {
            currentThrownObject.transform.parent = attachPoint;
            currentThrownObject.gameObject.SetActive (true);
        }
    }

    /// <summary>
    /// Detaches the object 5 units above the AI's origin and sets a velocity that lands it on
    /// currentThrowLocation after exactly throwAirTime.
    /// </summary>
    public void AnimationEvent_ReleaseThrownObject () {
        if (debug) {
            Debug.Log ("Scumsnout_AI_LighthouseChase.AnimationEvent_ReleaseThrownObject()", this);
        }  
        if (currentThrownObject != null) {
            currentThrownObject.transform.position = this.transform.position + new Vector3 (0, 5, 0);
            currentThrownObject.transform.rotation = Quaternion.identity;
            currentThrownObject.transform.parent   = null;
            float gravity = -Physics.gravity.y;
            float heightDiff = currentThrownObject.transform.position.y - currentThrowLocation.y;            
            float horzDiff   = Vector2.Distance(new Vector2(currentThrowLocation.x, currentThrowLocation.z), new Vector2(currentThrownObject.transform.position.x, currentThrownObject.transform.position.z));
            // Solves y0 + v*T - g*T²/2 = targetY. Example: T = 2, g = 9.81, release 5 units above
            // the target: v = 9.81 - 2.5 = 7.31.
            float vertVel = (throwAirTime * 0.5f * gravity) - (heightDiff / throwAirTime);
            // Constant horizontal speed: a horizontal gap of 10 with T = 2 gives 5 per second.
            float horzVel = (horzDiff / throwAirTime);
            
            // The 2D (x, z) difference is moved into the x-z plane of a 3D vector before
            // normalising.
            Vector3 horzDir = new Vector2(currentThrowLocation.x, currentThrowLocation.z) - new Vector2(currentThrownObject.transform.position.x, currentThrownObject.transform.position.z);
            horzDir.z = horzDir.y;
            horzDir.y = 0;            
            horzDir.Normalize();
            
            Vector3 finalVel = horzDir * horzVel + Vector3.up * vertVel;
            if (debug) {
                Debug.Log("Final Velocity: " + finalVel + "\nHorizontal Velocity: " + horzVel + "\nVerticle Velocity: " + vertVel + "\nHorizontal Delta: " + horzDiff + "\nVerticle Delta: " + heightDiff);
            }
            currentThrownObject.SetWeaponActive (true);
            currentThrownObject.myRigidBody.velocity = finalVel;

            // No new throw until landing plus 2 seconds; with T = 2 that is 4 seconds after
            // release.
            nextThrowTime = Time.time + throwAirTime + 2;
        }
    }

    /// <summary>
    /// Ends the throw so DestroyDestructable can start another one.
    /// </summary>
    public void AnimationEvent_FinishedThrow () {
        if (debug) {
            Debug.Log ("Scumsnout_AI_LighthouseChase.AnimationEvent_FinishedThrow()", this);
        }
        currentThrownObject   = null;
        currentThrowLocation = Vector3.zero;
        destroyingDestructable = false;
    }

    /// <summary>
    /// Example: with min 5, max 20, and max vertical 3, a target 12 units away and 2 units lower is
    /// allowed, while one 4 units away is refused.
    /// </summary>
    private bool CanThrowToLocation (Vector3 targetLocation) {
        float verticleDistance = Mathf.Abs (this.transform.position.y - targetLocation.y);
        float horizontalDistance = Mathf.Abs (Vector2.Distance (new Vector2 (this.transform.position.x, this.transform.position.z), new Vector2 (targetLocation.x, targetLocation.z)));
        if (debug) {
            Debug.Log ("Can I throw at target?" +
                "\nVerticle Distance: " + verticleDistance + " (Max: " + maxVerticleDistance + ")" +
                "\nHorizontal Distance: " + horizontalDistance + " (Max: " + maxHorizontalDistance + ")"            
                );
        }
        return verticleDistance <= maxVerticleDistance && horizontalDistance >= minHorizontalDistance && horizontalDistance <= maxHorizontalDistance;
    }

    /// <summary>
    /// The constraints are saved before being cleared so that EndTimelineControl can restore them;
    /// the flag makes repeated calls harmless.
    /// </summary>
    public override void BeginTimelineControl() {
        if (!underTimelineControl) {
            if (myRigidbody != null) {
                myRigidbody.useGravity = false;
                myRigidbody.isKinematic = true;
                previousConstraints = myRigidbody.constraints;
                myRigidbody.constraints = RigidbodyConstraints.None;
            }

            underTimelineControl = true;
        }
    }

    /// <summary>
    /// Restores the saved constraints and moves the nav mesh agent to where the timeline left the
    /// body.
    /// </summary>
    public override void EndTimelineControl() {
        if (underTimelineControl) {
            if (myRigidbody != null) {
                myRigidbody.useGravity = false;
                myRigidbody.isKinematic = true;
                myRigidbody.constraints = previousConstraints;
            }
            UpdateNavMeshAgentPositionToCurrent();
            underTimelineControl = false;
        }
    }
}

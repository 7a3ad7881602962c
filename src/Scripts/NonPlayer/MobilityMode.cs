/*
 * Gives the player a dash mode plus context-driven climbing and jumping. Trigger callbacks record
 * the nearby ledge, scramble wall and jump spots on layer 10. Update tracks whether recent speed
 * makes high-velocity moves viable and, on a MobilityAction press while no move runs, tries a
 * scramble, then a jump spot, then an edge jump in that order. Each move runs as a coroutine that
 * turns off gravity and disables player controls through ControlManager, restoring them when it
 * ends; the jumps hand over to HangOnLedge when a ledge is in reach. UseAbility and EndAbility
 * swap the move speed multiplier in and out and raise mobilityModeChanged.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MobilityMode : PlayerAbility {
    
    public PlayerCharacter myPlayerCharacter;
    public PlayerCharacterController myPlayerCharacterController;
    public MobilityAction myMobilityAction;
    public Rigidbody myRigidbody;
    public Animator myAnimator;
    public new CapsuleCollider myCollider;
    public Interact myInteract;

    public float dashSpeedMultiplier;
    /// <summary>
    /// Holds the character's multiplier from before dashing so EndAbility can put it back; it is
    /// captured only when a dash starts from a non-dashing state.
    /// </summary>
    float normalSpeedModifier;
    bool isDashing;
    /// <summary>
    /// Update starts no new move while any of these three flags is set.
    /// </summary>
    public bool isScrambling;
    public bool isJumping;
    public bool isHanging;

    /// <summary>
    /// Forward reach, used both as the length of the wall-check ray and as the span over which
    /// TryEdgeJump places its downward probes.
    /// </summary>
    [Range(0.5f, 10f)]
    public float distanceOfOpportunity;
    public float minimumVelocityTest;

    public float scrambleHeight;
    public float scrambleTime;
    float scrambleHeightRemaining;

    /// <summary>
    /// Local-space heights; only index 0 is read here, as the origin height of the forward wall
    /// ray. Start replaces a null array or one shorter than three.
    /// </summary>
    public float[] testHeights;
    /// <summary>
    /// FreeJump adds this field, not its own parameter, as upward velocity, and jumpSpeed as
    /// forward velocity.
    /// </summary>
    public float jumpPower;
    public float jumpSpeed;
    /// <summary>
    /// Number of downward probes TryEdgeJump spreads over distanceOfOpportunity; Start sets it to 2
    /// when it is below 1.
    /// </summary>
    public int jumpTests;
    public float maxFallingSpeedToJump;

    public float dismountPower;
    public float dismountSpeed;
    public string dismountKeyName;

    public LayerMask wallLayers;
    public Slingshot mySlingshot;

    /// <summary>
    /// highVelocityActionsViable stays true for highVelocityGraceTime seconds after speed last
    /// reached the threshold. The threshold is compared with sqrMagnitude, so it is a squared
    /// speed, e.g. 25 for 5 m/s.
    /// </summary>
    [Header("High Velocity Action Viability Tracking")]
    public bool highVelocityActionsViable;
    public float highVelocityThresholdSquared;
    public float highVelocityGraceTime;
    private float highVelocityTimer;

    /// <summary>
    /// Raised with true when a dash starts and with false when it ends.
    /// </summary>
    public delegate void MobilityModeChanged(bool inMobilityMode);
    public static event MobilityModeChanged mobilityModeChanged;

    /// <summary>
    /// Set and cleared by the trigger handlers; only the most recently entered ledge and wall are
    /// remembered, while jump spots accumulate without duplicates.
    /// </summary>
    protected GrabbableEdge nearbyGrabbableLedge;
    protected ScrambleWall nearbyScrambleWall;
    protected List<JumpSpot> nearbyJumpSpots;

    /// <summary>
    /// Scramble clears this for heights of 1 or more, which holds the character on the wall's line
    /// until AllowHorizontalMovement sets it again.
    /// </summary>
    protected bool allowHorizontalMovement;

    /// <summary>
    /// Fills missing references from the same GameObject and disables the component if the
    /// character, controller, rigidbody or collider is still absent.
    /// </summary>
    protected override void Start() {
        base.Start();
        isDashing = false;
        isScrambling = false;

        if (myPlayerCharacter == null) {
            myPlayerCharacter = GetComponent<PlayerCharacter>();
        }
        if (myPlayerCharacterController == null) {
            myPlayerCharacterController = GetComponent<PlayerCharacterController>();
        }
        if (myRigidbody == null) {
            myRigidbody = GetComponent<Rigidbody>();
        }
        if (myAnimator == null) {
            myAnimator = GetComponent<Animator>();
        }
        if (myCollider == null) {
            myCollider = GetComponent<CapsuleCollider>();
        }

        if (myPlayerCharacter == null || myPlayerCharacterController == null || myRigidbody == null || myCollider == null) {
            enabled = false;
        }

        if (testHeights == null || testHeights.Length < 3) {
            testHeights = new float[] { 0.7f, 1.4f, 3.9f };
        }

        if (jumpTests < 1) {
            jumpTests = 2;
        }

        // The trigger handlers check this list for null, so spots entered before Start runs are
        // not recorded.
        nearbyJumpSpots = new List<JumpSpot>();
    }

    protected override void Update() {
        base.Update();

        // Any frame at or above the threshold re-arms the grace timer; below it the timer counts
        // down only while the flag is still set. For example, with a grace time of 0.5, moves stay
        // viable for half a second after slowing.
        if (myRigidbody.velocity.sqrMagnitude >= highVelocityThresholdSquared) {
            highVelocityActionsViable = true;
            highVelocityTimer = highVelocityGraceTime;
        }
        else if(highVelocityActionsViable) {
            highVelocityTimer -= Time.deltaTime;
            if (highVelocityTimer <= 0f) {
                highVelocityActionsViable = false;
            }
        }

        bool canTryToMobilityJump = true;
        // When MobilityAction reports a valid spot, neither the sneak check nor the move attempts
        // below run.
        if (myMobilityAction != null && myMobilityAction.HaveValidMobilitySpot()) {
            canTryToMobilityJump = false;
        }

        if (canTryToMobilityJump) {
            // Sneaking ends the dash and skips the move attempts for this frame.
            if (myPlayerCharacter != null && myPlayerCharacter.sneaking) {
                if (debug) { Debug.Log("SNEAKING.  CANCEL DASH"); }
                EndAbility();
                return;
            }
            else if (!isScrambling && !isJumping && !isHanging && Singleton<KeybindsManager>.instance.GetButtonDown("MobilityAction")) {
                if (debug) { Debug.Log("Trying to scramble/jump/whatever"); }
                // Priority order: scramble wall, then a facing jump spot, then an open edge ahead.
                // Each Try method returns true as soon as it starts its coroutine.
                if (!TryScramble()) {
                    if (!TryPredeterminedJump()) {
                        TryEdgeJump();
                    }
                }
            }
        }
    }

    private bool TryScramble() {
        if (nearbyScrambleWall != null) {
            StartCoroutine(Scramble(nearbyScrambleWall));
            return true;
        }

        return false;
    }

    /// <summary>
    /// Picks the spot whose yaw is closest to the character's and ignores any that are 90 degrees
    /// or more off. For example, facing 10 with spots at 80 and 200 gives deviances of 70 and 170
    /// (DeltaAngle wraps 190 to -170), so only the first qualifies.
    /// </summary>
    private bool TryPredeterminedJump() {
        if (nearbyJumpSpots != null && nearbyJumpSpots.Count > 0) {
            JumpSpot bestSpot = null;
            float bestDeviance = float.PositiveInfinity;
            float currentDeviance = 0f;

            for (int i = 0; i < nearbyJumpSpots.Count; i++) {
                currentDeviance = Mathf.Abs(Mathf.DeltaAngle(transform.eulerAngles.y, nearbyJumpSpots[i].transform.eulerAngles.y));

                if (debug) { Debug.Log("Linked jump spot had an angle of " + currentDeviance, nearbyJumpSpots[i]); }

                if (currentDeviance < 90f) {
                    if (currentDeviance < bestDeviance) {
                        if (debug) { Debug.Log("Better angle"); }
                        bestSpot = nearbyJumpSpots[i];
                        bestDeviance = currentDeviance;
                    }
                }
            }

            if (bestSpot != null) {
                if (debug) { Debug.Log("Chose linked jump spot", bestSpot); }
                StartCoroutine(Jump(bestSpot));
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Start a jump if the space ahead of us is clear and there is a drop in front of us
    /// while grounded or not falling too fast
    /// </summary>
    /// <returns></returns>
    private bool TryEdgeJump() {
        RaycastHit hit;
        hit = new RaycastHit();
        // The first ray goes forward from testHeights[0] up; a hit means a wall blocks the way,
        // and no jump happens.
        Ray edgeTest = new Ray(transform.TransformPoint(0f, testHeights[0], 0f), transform.TransformDirection(Vector3.forward));
        if (!Physics.Raycast(edgeTest, out hit, distanceOfOpportunity, wallLayers)) {
            // A jump is allowed when grounded or when falling slower than maxFallingSpeedToJump.
            if (myPlayerCharacter.m_IsGrounded || myRigidbody.velocity.y > -maxFallingSpeedToJump) {
                // Probes run from the far end inward. With jumpTests 2 and distance 4, the origins
                // sit 4 and then 2 units ahead at collider height, each cast straight down by
                // edgeCastDistance; the first probe that finds no ground starts the jump.
                float jumpCheckIncrement = 1f / jumpTests;
                for (int i = jumpTests; i > 0; i--) {
                    edgeTest.origin = transform.TransformPoint(0f, myCollider.height, distanceOfOpportunity * (i * jumpCheckIncrement));
                    edgeTest.direction = Vector3.down;
                    if (debug) {
                        Debug.DrawRay(edgeTest.origin, edgeTest.direction * myPlayerCharacter.edgeCastDistance, Color.cyan, 1f);
                    }
                    if (!Physics.Raycast(edgeTest, out hit, myPlayerCharacter.edgeCastDistance, wallLayers)) {
                        if (debug) {
                            Debug.Log("I can jump!");
                        }
                        // Power 4 after recent high speed, otherwise 2.
                        if (highVelocityActionsViable) {
                            StartCoroutine(Jump(4f));
                            return true;
                        }
                        else {
                            StartCoroutine(Jump(2f));
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Free jumping while sitting on the ground
    /// </summary>
    private bool TryFreeJump() {
        // Works only from the ground, uses the same choice of power 4 or 2, and reports success as
        // soon as the coroutine starts.
        if (myPlayerCharacter != null && myPlayerCharacter.m_IsGrounded) {
            if (debug) {
                Debug.Log("I can free jump!");
            }

            if (highVelocityActionsViable) {
                StartCoroutine(FreeJump(4f));
            }
            else {
                StartCoroutine(FreeJump(2f));
            }
            return true;
        }

        return false;
    }

    protected override void UseAbility() {
        // Does nothing while the slingshot is active or when the character refuses the Dashing
        // mode.
        if (mySlingshot == null || mySlingshot.slingshotActive == false) {
            if (myPlayerCharacter != null) {
                if (myPlayerCharacter.ChangeMovementMode(PlayerCharacter.MovementMode.Dashing)) {
                    // This guard keeps repeated calls from overwriting the saved multiplier with
                    // the dash multiplier.
                    if (!isDashing) {
                        normalSpeedModifier = myPlayerCharacter.m_MoveSpeedMultiplier;
                        myPlayerCharacter.m_MoveSpeedMultiplier = dashSpeedMultiplier;
                    }

                    // Ground snapping is switched on only when no jump is running; the jump
                    // coroutines switch it off themselves.
                    if (!isJumping) {
                        myPlayerCharacter.snapToGround = true;
                    }

                    if (myPlayerCharacter.myAnimator != null) {
                        myPlayerCharacter.myAnimator.SetBool("MobilityMode", true);
                    }

                    if (mobilityModeChanged != null) {
                        mobilityModeChanged(true);
                    }

                    isDashing = true;
                }
            }
        }
    }

    protected override void EndAbility() {
        // Only undoes a dash that UseAbility started, so calling it while not dashing, as Update
        // does each sneaking frame, changes nothing.
        if (isDashing) {
            myPlayerCharacter.m_MoveSpeedMultiplier = normalSpeedModifier;
            myPlayerCharacter.ChangeMovementMode(PlayerCharacter.MovementMode.Normal);

            isDashing = false;
            myPlayerCharacter.snapToGround = false;

            if (myPlayerCharacter.myAnimator != null) {
                myPlayerCharacter.myAnimator.SetBool("MobilityMode", false);
            }

            if (mobilityModeChanged != null) {
                mobilityModeChanged(false);
            }
        }
    }

    protected virtual IEnumerator Scramble(ScrambleWall wall) {
        float scrambleHeight = wall.GetHeight();
        // A four-meter wall is climbed as a 3 m climb unless high-velocity moves are viable.
        if(wall.myHeight == ScrambleWall.ScrambleWallHeight.FourMeters && !highVelocityActionsViable) {
            scrambleHeight = 3f;
        }

        wall.ActivateActivatables();

        if (myPlayerCharacter != null) {
            myPlayerCharacter.m_AnimateVertically = true;
            myPlayerCharacter.snapToGround = false;
        }
        if (myAnimator != null) {
            myAnimator.SetBool("OnGround", false);
            myAnimator.SetFloat("ClimbHeight", scrambleHeight);
            myAnimator.SetTrigger("ClimbUp");
        }

        // With a trigger collider and no gravity, the rigidbody neither collides nor falls while
        // the coroutine moves the transform.
        myCollider.isTrigger = true;
        isScrambling = true;
        isJumping = false;
        myRigidbody.useGravity = false;

        // Controls stay disabled until ScrambleComplete re-enables the same control types for this
        // owner.
        Singleton<ControlManager>.instance.DisablePlayerControls(this, ControlManager.ControlType.Movement, ControlManager.ControlType.Interaction, ControlManager.ControlType.Mobility);

        // Briefly faces the wall to express the wall's position in wall-aligned local space,
        // zeroes the sideways x offset, then converts back. The target keeps the character's
        // lateral position and moves it only along the wall's forward and up axes; the rotation is
        // then restored.
        Quaternion startRotation = transform.rotation;
        transform.rotation = wall.transform.rotation;
        Vector3 startPosition = transform.position;
        Vector3 targetPosition = transform.InverseTransformPoint(wall.transform.position);
        targetPosition.x = 0f;
        targetPosition = transform.TransformPoint(targetPosition);
        transform.rotation = startRotation;
        Vector3 translationVector = targetPosition - startPosition;
        Quaternion targetRotation = wall.transform.rotation;

        // Over 0.25 s, x and z are lerped against total progress while y is advanced by each
        // step's share of the height change, so y accumulates from wherever the transform is. With
        // fixedDeltaTime 0.02, each step adds 0.08 of translationVector.y.
        float duration = 0.25f;
        float remainingDuration = duration;
        float frameLerpTime = 0f;
        float overallLerpTime = 0f;

        Vector3 tempPos = transform.position;
        // Walls under 1 m skip the hold loop below.
        allowHorizontalMovement = scrambleHeight < 1f;

        while (remainingDuration > 0f) {
            yield return new WaitForFixedUpdate();

            if (Time.deltaTime < remainingDuration) {
                frameLerpTime = Time.fixedDeltaTime / duration;
                remainingDuration -= Time.fixedDeltaTime;
            }
            else {
                // The last step uses whatever time is left, so the per-step fractions sum to 1.
                frameLerpTime = remainingDuration / duration;
                remainingDuration = 0f;
            }

            overallLerpTime = (duration - remainingDuration) / duration;
            tempPos.x = Mathf.Lerp(startPosition.x, targetPosition.x, overallLerpTime);
            tempPos.y = transform.position.y + (translationVector.y * frameLerpTime);
            tempPos.z = Mathf.Lerp(startPosition.z, targetPosition.z, overallLerpTime);
            transform.position = tempPos;

            transform.rotation = Quaternion.Lerp(startRotation, targetRotation, 1f - (remainingDuration / duration));
        }

        // Keeps x and z on the target while y is left free, until AllowHorizontalMovement is
        // called; for walls of 1 m or more, the coroutine ends only then.
        while (!allowHorizontalMovement) {
            yield return new WaitForFixedUpdate();
            remainingDuration -= Time.fixedDeltaTime;
            tempPos = targetPosition;
            tempPos.y = transform.position.y;
            transform.position = tempPos;
        }
    }

    void AllowHorizontalMovement() {
        allowHorizontalMovement = true;
    }

    /// <summary>
    /// Reverses the state Scramble set up and re-enables the control types it disabled.
    /// </summary>
    private void ScrambleComplete() {
        if (myPlayerCharacter != null) {
            myPlayerCharacter.m_AnimateVertically = false;
            myPlayerCharacter.snapToGround = isDashing && !isScrambling && !isJumping;
        }
        if (myAnimator != null) {
            myAnimator.SetBool("OnGround", true);
        }

        myCollider.isTrigger = false;
        isScrambling = false;
        isJumping = false;
        myRigidbody.useGravity = true;

        Singleton<ControlManager>.instance.EnablePlayerControls(this, ControlManager.ControlType.Movement, ControlManager.ControlType.Interaction, ControlManager.ControlType.Mobility);
    }

    protected virtual IEnumerator Jump(float jumpPower) {
        Debug.Log("Jump with power: " + jumpPower);

        if (myPlayerCharacter != null) {
            myPlayerCharacter.m_AnimateVertically = true;
            myPlayerCharacter.snapToGround = false;
        }
        if (myAnimator != null) {
            myAnimator.SetBool("OnGround", false);
            myAnimator.SetTrigger("Jump");
            myAnimator.SetFloat("Jump Power", jumpPower);
        }

        isScrambling = false;
        isJumping = true;
        myRigidbody.useGravity = false;

        Singleton<ControlManager>.instance.DisablePlayerControls(this, ControlManager.ControlType.Movement, ControlManager.ControlType.Interaction, ControlManager.ControlType.Mobility);

        // The jump ends on a ledge grab, after 10 s, when AnimationEvent_EndJump clears isJumping,
        // or on landing after first leaving the ground. clearedGround keeps the grounded check
        // from ending the jump at takeoff.
        bool clearedGround = false;
        float remainingJumpTime = 10f;

        while (isJumping) {
            yield return new WaitForFixedUpdate();

            if (nearbyGrabbableLedge != null) {
                if (debug) { Debug.Log("GRABBING LEDGE"); }
                // HangOnLedge clears isJumping itself, and this waits until the player lets go.
                yield return StartCoroutine(HangOnLedge(nearbyGrabbableLedge));
                break;
            }

            remainingJumpTime -= Time.deltaTime;
            if (remainingJumpTime <= 0f) {
                isJumping = false;
                break;
            }
            else if(clearedGround) {
                if (myPlayerCharacter.m_IsGrounded) {
                    isJumping = false;
                    break;
                }
            }
            else if (!myPlayerCharacter.m_IsGrounded) {
                clearedGround = true;
            }
        }

        if (myPlayerCharacter != null) {
            myPlayerCharacter.m_AnimateVertically = false;
            // Snapping resumes only if the dash is still on.
            myPlayerCharacter.snapToGround = isDashing && !isScrambling;
        }
        if (myAnimator != null) {
            myAnimator.SetBool("OnGround", true);
        }

        myRigidbody.useGravity = true;

        Singleton<ControlManager>.instance.EnablePlayerControls(this, ControlManager.ControlType.Movement, ControlManager.ControlType.Interaction, ControlManager.ControlType.Mobility);
    }

    protected virtual IEnumerator Jump(JumpSpot js) {
        if (debug) { Debug.Log("Jump with spot: " + js.name, js); }

        // Without an Animator the coroutine changes nothing at all.
        if (myAnimator != null) {
            if (myPlayerCharacter != null) {
                myPlayerCharacter.m_AnimateVertically = true;
                myPlayerCharacter.snapToGround = false;
            }

            isScrambling = false;
            isJumping = true;
            myRigidbody.useGravity = false;

            Singleton<ControlManager>.instance.DisablePlayerControls(this, ControlManager.ControlType.Movement, ControlManager.ControlType.Interaction, ControlManager.ControlType.Mobility);

            myAnimator.SetBool("OnGround", false);
            myAnimator.SetFloat("Jump Power", js.jumpPower);
            myAnimator.SetTrigger("PredeterminedJump");
            // The heading is flattened onto the ground plane, so the match rotation only yaws.
            Vector3 jumpDirection = js.endPoint.position - transform.position;
            jumpDirection.y = 0f;
            Quaternion jumpRotation = Quaternion.LookRotation(jumpDirection.normalized, Vector3.up);
            // Powers under 3 play the short jump and others the long one. The loop waits until the
            // animator is in that state, then MatchTarget moves the root to the end point,
            // matching from the current normalized time (capped at 0.12) to 0.5, or to 0.42 for
            // the long jump.
            if (js.jumpPower < 3f) {
                while (!myAnimator.GetCurrentAnimatorStateInfo(0).IsName("Short Jump")) {
                    yield return new WaitForFixedUpdate();
                }
                myAnimator.MatchTarget(js.endPoint.position, jumpRotation, AvatarTarget.Root, new MatchTargetWeightMask(Vector3.one, 1f), Mathf.Min(0.12f, myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime), 0.5f);
            }
            else {
                while (!myAnimator.GetCurrentAnimatorStateInfo(0).IsName("Long Jump")) {
                    yield return new WaitForFixedUpdate();
                }
                myAnimator.MatchTarget(js.endPoint.position, jumpRotation, AvatarTarget.Root, new MatchTargetWeightMask(Vector3.one, 1f), Mathf.Min(0.12f, myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime), 0.42f);
            }
            // There is no landing check here; only a ledge grab, AnimationEvent_EndJump or the 5 s
            // limit ends this jump.
            float remainingJumpTime = 5f;

            while (isJumping) {
                yield return new WaitForFixedUpdate();

                if (nearbyGrabbableLedge != null) {
                    if (debug) { Debug.Log("GRABBING LEDGE"); }
                    yield return StartCoroutine(HangOnLedge(nearbyGrabbableLedge));
                    break;
                }

                remainingJumpTime -= Time.deltaTime;
                if (remainingJumpTime <= 0f) {
                    isJumping = false;
                    break;
                }
            }

            myAnimator.SetBool("OnGround", true);

            if (myPlayerCharacter != null) {
                myPlayerCharacter.m_AnimateVertically = false;
                myPlayerCharacter.snapToGround = isDashing && !isScrambling;
            }

            myRigidbody.useGravity = true;

            Singleton<ControlManager>.instance.EnablePlayerControls(this, ControlManager.ControlType.Movement, ControlManager.ControlType.Interaction, ControlManager.ControlType.Mobility);
        }
    }

    protected virtual IEnumerator FreeJump(float jumpPower) {
        Debug.Log("Free jump with power: " + jumpPower);

        if (myPlayerCharacter != null) {
            myPlayerCharacter.m_AnimateVertically = true;
            myPlayerCharacter.snapToGround = false;
            // Root motion is turned off so the velocity added below moves the character.
            myPlayerCharacter.m_ControlledJumping = true;
            myPlayerCharacter.m_ApplyAnimatorRootMotion = false;
        }
        if (myAnimator != null) {
            myAnimator.SetBool("OnGround", false);
            myAnimator.SetTrigger("Jump");
            myAnimator.SetFloat("Jump Power", jumpPower);
        }

        isScrambling = false;
        isJumping = true;
        // Uses the jumpPower field; the parameter only sets the animator's Jump Power.
        myRigidbody.velocity += (Vector3.up * this.jumpPower) + (transform.forward * jumpSpeed);

        // Unlike the other moves, movement control is not disabled here; only interaction and
        // mobility are blocked.
        Singleton<ControlManager>.instance.DisablePlayerControls(this, ControlManager.ControlType.Interaction, ControlManager.ControlType.Mobility);

        // Landing can end the jump only after 0.5 s, so being grounded at takeoff does not count
        // as a landing; 10 s is the hard limit.
        float groundedEndJumpTime = Time.time + 0.5f;
        float forceEndJumpTime = Time.time + 10f;

        while (isJumping) {
            yield return new WaitForFixedUpdate();

            if (nearbyGrabbableLedge != null) {
                if (debug) { Debug.Log("GRABBING LEDGE"); }
                yield return StartCoroutine(HangOnLedge(nearbyGrabbableLedge));
                break;
            }
            else if (Time.time >= forceEndJumpTime) {
                isJumping = false;
                break;
            }
            else if (Time.time >= groundedEndJumpTime && myPlayerCharacter.m_IsGrounded) {
                isJumping = false;
                break;
            }
        }

        if (myPlayerCharacter != null) {
            myPlayerCharacter.m_AnimateVertically = false;
            myPlayerCharacter.snapToGround = isDashing && !isScrambling;
            myPlayerCharacter.m_ControlledJumping = false;
            myPlayerCharacter.m_ApplyAnimatorRootMotion = true;
            
        }
        if (myAnimator != null) {
            myAnimator.SetBool("OnGround", true);
        }

        Singleton<ControlManager>.instance.EnablePlayerControls(this, ControlManager.ControlType.Interaction, ControlManager.ControlType.Mobility);
    }

    /// <summary>
    /// Clears isJumping, which ends whichever jump loop is running at its next check.
    /// </summary>
    public void AnimationEvent_EndJump() {
        if (debug) {
            Debug.Log("AnimationEvent_EndJump");
        }

        isJumping = false;
    }

    private IEnumerator HangOnLedge(GrabbableEdge edge) {
        isHanging = true;
        myAnimator.SetBool("OnLedge", true);
        myCollider.isTrigger = true;
        myRigidbody.useGravity = false;
        isJumping = false;
        bool looping = true;

        // Uses the same face-the-target trick as Scramble, turning only the yaw, so the hang point
        // keeps the character's lateral position relative to the edge.
        Quaternion startRotation = transform.rotation;
        transform.eulerAngles = new Vector3(transform.eulerAngles.x, edge.transform.eulerAngles.y, transform.eulerAngles.z);
        Vector3 targetPosition = transform.InverseTransformPoint(edge.transform.position);
        targetPosition.x = 0f;
        targetPosition = transform.TransformPoint(targetPosition);
        transform.rotation = startRotation;

        float targetYRotation = edge.transform.eulerAngles.y;
        Vector3 startPosition = transform.position;
        float startYRotation = transform.eulerAngles.y;
        float timer = 0f;
        float lerp = 0f;
        float lerpTime = 0.25f;

        // Moves and turns toward the hang pose for up to 0.25 s, stopping early once the position
        // is within 0.1 and the yaw within 0.1 degrees; each part snaps to its target once close
        // enough.
        while (looping && timer < lerpTime) {
            timer = Mathf.Min(timer + Time.deltaTime, lerpTime);
            looping = false;
            lerp = timer / lerpTime;

            if (Vector3.Distance(transform.position, targetPosition) > 0.1f) {
                looping = true;
                transform.position = Vector3.Lerp(startPosition, targetPosition, lerp);
            }
            else {
                transform.position = targetPosition;
            }

            if (Mathf.Abs(transform.eulerAngles.y - targetYRotation) > 0.1f) {
                looping = true;
                transform.eulerAngles = new Vector3(transform.eulerAngles.x, Mathf.LerpAngle(startYRotation, targetYRotation, lerp), transform.eulerAngles.z);
            }
            else {
                transform.eulerAngles = new Vector3(transform.eulerAngles.x, edge.transform.eulerAngles.y, transform.eulerAngles.z);
            }

            yield return null;
        }

        looping = true;

        // Hangs until the next MobilityAction press, waiting one frame before each check.
        while (looping) {
            yield return null;

            // Let go on press.
            if (Singleton<KeybindsManager>.instance.GetButtonDown("MobilityAction")) {
                looping = false;
            }
        }

        // Collider and gravity return 0.25 s after the animator leaves the ledge state.
        myAnimator.SetBool("OnLedge", false);
        yield return new WaitForSeconds(0.25f);
        myCollider.isTrigger = false;
        myRigidbody.useGravity = true;
        isHanging = false;
    }

    /// <summary>
    /// Converts worldDir to local space and reverses it, so the angle measured is between the
    /// opposite of worldDir and forward. For example, a normal pointing straight back at the
    /// character gives 0 degrees.
    /// </summary>
    public bool IsWorldDirectionLessThanDeviance(Vector3 worldDir, float maxDeviance) {
        worldDir = transform.InverseTransformDirection(worldDir) * -1f;
        return Vector3.Angle(worldDir, Vector3.forward) <= maxDeviance;
    }

    /// <summary>
    /// Clears isJumping and, outside a scramble, levels the rotation so only yaw remains.
    /// </summary>
    public void OnCollissionEnter(Collider c) {
        isJumping = false;
        if (!isScrambling) {
            transform.rotation = Quaternion.Euler(0f, transform.rotation.eulerAngles.y, 0f);
        }
    }

    /// <summary>
    /// Only colliders on layer 10 count; one collider may carry several of the three components,
    /// and each is recorded.
    /// </summary>
    public void OnTriggerEnter(Collider other) {
        if (other.gameObject.layer == 10) {
            GrabbableEdge edge = other.GetComponent(typeof(GrabbableEdge)) as GrabbableEdge;
            if (edge != null) {
                nearbyGrabbableLedge = edge;
            }

            ScrambleWall wall = other.GetComponent(typeof(ScrambleWall)) as ScrambleWall;
            if (wall != null) {
                nearbyScrambleWall = wall;
            }

            JumpSpot js = other.GetComponent(typeof(JumpSpot)) as JumpSpot;
            if(js != null && nearbyJumpSpots != null && !nearbyJumpSpots.Contains(js)) {
                nearbyJumpSpots.Add(js);
            }
        }
    }

    /// <summary>
    /// Ledge and wall are cleared only when the collider being left is the one remembered, so
    /// leaving an older trigger keeps a newer one.
    /// </summary>
    public void OnTriggerExit(Collider other) {
        if (other.gameObject.layer == 10) {
            GrabbableEdge edge = other.GetComponent(typeof(GrabbableEdge)) as GrabbableEdge;
            if (edge != null && edge == nearbyGrabbableLedge) {
                nearbyGrabbableLedge = null;
            }

            ScrambleWall wall = other.GetComponent(typeof(ScrambleWall)) as ScrambleWall;
            if (wall != null && wall == nearbyScrambleWall) {
                nearbyScrambleWall = null;
            }

            JumpSpot js = other.GetComponent(typeof(JumpSpot)) as JumpSpot;
            if (js != null && nearbyJumpSpots != null && nearbyJumpSpots.Contains(js)) {
                nearbyJumpSpots.Remove(js);
            }
        }
    }

}

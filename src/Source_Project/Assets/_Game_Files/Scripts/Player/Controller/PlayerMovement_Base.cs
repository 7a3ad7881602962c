/*
 * Drives a playable character's movement on a rigidbody. Update reads input into raw fields and
 * turns the move input into a world direction relative to the viewing camera. FixedUpdate then
 * checks the ground, tracks air time, picks and announces the movement mode, and either updates an
 * in-use hiding spot or moves the body, clearing the one-shot button flags last. The spots
 * themselves call AddMobilitySpot and RemoveMobilitySpot, and the closest usable spot is picked
 * every frame for its icon. Using a spot turns off most player controls, gravity and solid
 * collisions until MobilityActionComplete, or a ladder call, restores them; ladders, sidle areas,
 * control paths and alignment coroutines hold or move the body while they last.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Animations;
using Cinemachine;

// The playable characters' movement controller: camera-relative rigidbody movement, sneaking, jumping and falling, mobility spots, ladders, sidle and balance areas, control paths and parent constraints.
public class PlayerMovement_Base : PlayerMovement
{
    [Header("Character")]
    public PlayerManager.Character myCharacter;
    /// <summary>
    /// When set, the controller logs balance triggers, jumps, sidle entries and each mobility step
    /// to the console.
    /// </summary>
    public bool logDebug;

    [Header("References")]
    public new PlayerAnimation_Base myPlayerAnimation;
    public PlayerBaseAudio myAudio;
    /// <summary>
    /// Swapped against myCol by SetColliderEnabledState; SetColliderTriggerState sets both to the
    /// same trigger state.
    /// </summary>
    public Collider mySmallCollider;
    public ParentConstraint myParentConstraint;
    public ScentObject myScentObject;
    /// <summary>
    /// Its collider is turned off while the player hides in a hiding spot and back on when the
    /// player leaves.
    /// </summary>
    public Transform myHeadPoint;

    [Header("Costume")]
    public Renderer myCoatObject;
    public Renderer mySatchelObject;
    public GameObject mySilverHat;
    public GameObject myGoldHat;

    [Header("Ground Check")]
    public LayerMask groundCheckMask = ~0;
    /// <summary>
    /// The ground ray starts groundCheckHeight above the pivot and ends groundCheckDistance below
    /// it: with 0.1 and 0.15 it is cast 0.25 long.
    /// </summary>
    public float groundCheckHeight = 0.1f;
    public float groundCheckDistance = 0.15f;

    [Header("Sound")]
    public float normalVolume = 1f;
    public float sneakSoundMultiplier = 0.25f;
    /// <summary>
    /// Distance walked on the ground between footstep sounds; each sound's volume is normalVolume
    /// times the mode's modifier, so sneaking with 0.25 and volume 1 gives 0.25.
    /// </summary>
    public float distanceBetweenSounds = 1f;

    /// <summary>
    /// This mode field hides the base's: it uses PlayerMovement_Enum's modes, and
    /// MovementModeChanged copies a matching value into the base's MovementMode.
    /// </summary>
    [Header("Movement Mode")]
    public new PlayerMovement_Enum.MovementMode currentMovementMode = PlayerMovement_Enum.MovementMode.Walking;

    [Header("Mobility")]
    public bool mobilityActionEnabled = true;
    /// <summary>
    /// Spots whose ranges the player is in; destroyed entries are dropped each time the closest
    /// spot is searched.
    /// </summary>
    public List<MobilitySpot> nearbyMobilitySpots = new List<MobilitySpot>();

    [Header("Ladders")]
    public Ladder currentLadder;
    /// <summary>
    /// Index of the current rung, from 0 at the bottom up to two below the rung count; MountLadder,
    /// UpRung and DownRung keep it in that range.
    /// </summary>
    public int currentLadderRungIndex;

    /// <summary>
    /// Reads and writes the base's makeHidden flag.
    /// </summary>
    public bool hidden
    {
        get { return makeHidden; }
        set { makeHidden = value; }
    }

    public Vector2 publicRawMoveInput
    {
        get { return rawMoveInput; }
    }

    /// <summary>
    /// True only in walking, sneaking or scurrying mode while neither on a ladder nor using a
    /// mobility spot; sidling and balancing do not count.
    /// </summary>
    public bool inBaseMovementMode
    {
        get
        {
            return (currentMovementMode == PlayerMovement_Enum.MovementMode.Walking
                || currentMovementMode == PlayerMovement_Enum.MovementMode.Sneaking
                || currentMovementMode == PlayerMovement_Enum.MovementMode.Scurrying)
                && !onLadder && inUseMobilitySpot == null;
        }
    }

    /// <summary>
    /// Ladders and mobility spots hold the body off the ground without counting as a fall, so
    /// HandleFallTime resets timeInAir while either holds.
    /// </summary>
    public virtual bool isAirborne
    {
        get
        {
            return !isGrounded && !onLadder && inUseMobilitySpot == null;
        }
    }

    /// <summary>
    /// Shorthand for the rigidbody's velocity; the callers check myRB first where it may be
    /// missing.
    /// </summary>
    protected Vector3 velocity
    {
        get { return myRB.velocity; }
        set { myRB.velocity = value; }
    }

    /// <summary>
    /// True while any of the three alignment coroutines runs; each coroutine nulls its own handle
    /// when done, and the Stop methods null it when cut short.
    /// </summary>
    protected bool aligning
    {
        get { return matchXZPositionCoroutine != null || matchYPositionCoroutine != null || matchYRotationCoroutine != null; }
    }

    // Input, read every frame and used by the next physics step.
    protected Vector2 rawMoveInput;
    /// <summary>
    /// The input as an X/Z vector before the camera is applied; used as the world direction only
    /// when no camera is found.
    /// </summary>
    protected Vector3 move;
    protected Vector3 worldspaceMove;
    protected bool isControlStick;
    protected bool rawSneakInput;
    protected bool rawJumpInputHeld;
    /// <summary>
    /// The Down flags latch in Update and are cleared only at the end of FixedUpdate, so a press
    /// made between two physics steps still reaches the next one.
    /// </summary>
    protected bool rawJumpInputDownSinceLastFixedUpdate;
    protected bool rawMobilityActionInputDownSinceLastFixedUpdate;

    protected MobilitySpot inUseMobilitySpot;
    protected MobilitySpotStageInfo currentStageInfo;
    protected MobilitySpot closestMobilitySpot;
    protected bool engagingParentConstraint;
    protected Vector3 pathPosition;
    protected SidleArea currentSidleArea;
    protected CinemachinePathBase sidlePath;

    /// <summary>
    /// Starts as None so the first FixedUpdate always announces the mode.
    /// </summary>
    private PlayerMovement_Enum.MovementMode announcedMovementMode = PlayerMovement_Enum.MovementMode.None;
    private Smell mySmell;
    /// <summary>
    /// Holding jump adds force only within timeToMaxJump of this time.
    /// </summary>
    private float jumpStartTime;
    /// <summary>
    /// Until this time PerformMovement does not steer and leaves velocity to the physics engine.
    /// </summary>
    private float rigidbodyControlEndTime;
    /// <summary>
    /// Counts down with distance walked; a footstep sound plays when it reaches zero.
    /// </summary>
    private float distanceToNextSound;
    /// <summary>
    /// Handles kept so a new use, a completion or StopAndNullCoroutines can stop or forget them.
    /// </summary>
    private Coroutine mobilityCoroutine;
    private Coroutine enablePhysicsCoroutine;
    private Coroutine matchXZPositionCoroutine;
    private Coroutine matchYPositionCoroutine;
    private Coroutine matchYRotationCoroutine;

    #region Life Cycle

    protected override void Start()
    {
        // References not set in the inspector are taken from this object, the scent object from
        // its children, before the base Start runs.
        if (myRB == null) myRB = GetComponent<Rigidbody>();
        if (myCol == null) myCol = GetComponent<Collider>();
        if (myPlayerAnimation == null) myPlayerAnimation = GetComponent<PlayerAnimation_Base>();
        if (myAudio == null) myAudio = GetComponent<PlayerBaseAudio>();
        if (myParentConstraint == null) myParentConstraint = GetComponent<ParentConstraint>();
        if (myScentObject == null) myScentObject = GetComponentInChildren<ScentObject>();
        mySmell = GetComponent<Smell>();
        // Starts a full interval, so the first footstep comes after distanceBetweenSounds of
        // walking.
        distanceToNextSound = distanceBetweenSounds;

        base.Start();

        // Registers only when a PlayerManager exists at Start.
        if (Singleton<PlayerManager>.instance != null)
        {
            Singleton<PlayerManager>.instance.RegisterPlayableCharacter(this);
        }
    }

    protected virtual void OnEnable()
    {
        // Clearing on both enable and disable keeps a held direction or a latched press from
        // acting after the controller comes back.
        ClearRawInput();
    }

    protected virtual void OnDisable()
    {
        ClearRawInput();
        // Zeroing the reported speed and turn leaves no motion showing while disabled.
        forwardSpeed = 0f;
        turnAngle = 0f;
    }

    void Update()
    {
        // Input is read per rendered frame and used per physics step; the latched flags bridge the
        // two.
        GetRawInput();
        UpdateClosestMobilitySpot();
    }

    protected virtual void FixedUpdate()
    {
        // Grounding is checked first because the fall timer, jump handling and mobility checks
        // later in this step read isGrounded.
        CheckIfGrounded();
        if (myPlayerAnimation != null)
        {
            myPlayerAnimation.IsGrounded = isGrounded;
        }

        HandleFallTime();

        UpdateMovementMode();
        if (currentMovementMode != announcedMovementMode)
        {
            MovementModeChanged();
        }

        // While a hiding spot holds the player TryMobilitySpotUpdate returns true and normal
        // movement is skipped for the step.
        if (!TryMobilitySpotUpdate())
        {
            PerformMovement();
        }

        // Cleared after every reader in this step, so a press is seen by at most one physics step.
        rawJumpInputDownSinceLastFixedUpdate = false;
        rawMobilityActionInputDownSinceLastFixedUpdate = false;
    }

    protected virtual void OnTriggerEnter(Collider other)
    {
        // Colliders tagged Log or Balance are kept once each in currentBalanceTriggers and removed
        // on exit.
        if ((other.CompareTag("Log") || other.CompareTag("Balance")) && !currentBalanceTriggers.Contains(other))
        {
            if (logDebug) Debug.Log("Entering balance trigger: " + other.name, other.gameObject);
            currentBalanceTriggers.Add(other);
        }

        SidleArea sidleArea = other.GetComponent<SidleArea>();
        // Entering the current sidle area again is ignored; entering another one replaces it,
        // since EnterSidleArea exits the old one first.
        if (sidleArea != null && sidleArea != currentSidleArea)
        {
            EnterSidleArea(sidleArea);
        }
    }

    protected virtual void OnTriggerExit(Collider other)
    {
        // Remove returns false for colliders not in the list, so only balance triggers are logged.
        if (currentBalanceTriggers.Remove(other) && logDebug)
        {
            Debug.Log("Exiting balance trigger: " + other.name, other.gameObject);
        }

        // Only leaving the current sidle area's trigger ends sidling; leaving an older one does
        // nothing.
        if (currentSidleArea != null && other.GetComponent<SidleArea>() == currentSidleArea)
        {
            ExitSidleArea();
        }
    }

    public override void StopAndNullCoroutines()
    {
        base.StopAndNullCoroutines();

        // Nulling the handles after the base call makes aligning read false and lets the next use
        // start fresh; clearing engagingParentConstraint ends a running blend loop at its next
        // step.
        mobilityCoroutine = null;
        enablePhysicsCoroutine = null;
        matchXZPositionCoroutine = null;
        matchYPositionCoroutine = null;
        matchYRotationCoroutine = null;
        engagingParentConstraint = false;
    }

    #endregion

    #region Input

    protected virtual void GetRawInput()
    {
        // Refreshed every frame from the keybinds manager.
        isControlStick = Singleton<KeybindsManager>.instance.isController;

        // KeybindsManager and ControlManager instances must exist; they are read here without a
        // null check.
        if (Singleton<ControlManager>.instance.IsPlayerControlEnabled(ControlManager.ControlType.Movement))
        {
            float v = Singleton<KeybindsManager>.instance.GetAxisValue("MoveVertical");
            float h = Singleton<KeybindsManager>.instance.GetAxisValue("MoveHorizontal");

            // preventForward caps vertical input at 0 and preventBack raises it to at least 0, so
            // v = 0.8 with preventForward becomes 0 while v = -0.5 passes.
            if (preventForward) v = Mathf.Min(v, 0f);
            if (preventBack) v = Mathf.Max(v, 0f);

            rawMoveInput = new Vector2(h, v);

            if (Singleton<KeybindsManager>.instance.GetButtonDown("Jump"))
            {
                rawJumpInputDownSinceLastFixedUpdate = true;
            }
            rawJumpInputHeld = Singleton<KeybindsManager>.instance.GetButton("Jump");

            // StealthToggle flips a latched sneak, while Stealth sneaks only while held; either
            // one, or forceSneak, selects sneaking.
            if (Singleton<KeybindsManager>.instance.GetButtonDown("StealthToggle"))
            {
                toggleSneak = !toggleSneak;
            }
            if (Singleton<KeybindsManager>.instance.GetButtonDown("Stealth"))
            {
                rawSneakInput = true;
            }
            else if (Singleton<KeybindsManager>.instance.GetButtonUp("Stealth"))
            {
                rawSneakInput = false;
            }
        }
        else
        {
            // With movement disabled the input is zeroed, but a Stealth release still clears the
            // held sneak so it does not stay on when control returns; toggleSneak keeps its value.
            rawMoveInput = Vector2.zero;
            rawJumpInputHeld = false;
            rawJumpInputDownSinceLastFixedUpdate = false;
            if (Singleton<KeybindsManager>.instance.GetButtonUp("Stealth"))
            {
                rawSneakInput = false;
            }
        }

        // The mobility press has its own control type, so it still registers while movement is
        // disabled, as it is inside a hiding spot.
        if (Singleton<ControlManager>.instance.IsPlayerControlEnabled(ControlManager.ControlType.Mobility))
        {
            if (Singleton<KeybindsManager>.instance.GetButtonDown("MobilityAction"))
            {
                rawMobilityActionInputDownSinceLastFixedUpdate = true;
            }
        }
        else
        {
            rawMobilityActionInputDownSinceLastFixedUpdate = false;
        }

        move = new Vector3(rawMoveInput.x, 0f, rawMoveInput.y);

        // Camera-relative: forward is the viewing camera's forward flattened onto the ground.
        Camera viewCamera = specialCamera != null ? specialCamera : Camera.main;
        if (viewCamera != null)
        {
            // Scaling by (1,0,1) drops the camera's pitch and normalizing restores unit length, so
            // a camera looking down still gives full speed; a camera looking straight down
            // flattens to zero.
            Vector3 cameraForward = Vector3.Scale(viewCamera.transform.forward, new Vector3(1f, 0f, 1f)).normalized;
            Vector3 cameraRight = Vector3.Scale(viewCamera.transform.right, new Vector3(1f, 0f, 1f)).normalized;
            worldspaceMove = rawMoveInput.y * cameraForward + rawMoveInput.x * cameraRight;
        }
        else
        {
            // Without any camera the stick maps straight to world X and Z.
            worldspaceMove = move;
        }

        // Only vectors longer than 1 are shortened: full diagonal input (1,1) has length about
        // 1.41 and becomes 1, while a half-pushed stick keeps its 0.5 for slower movement.
        if (worldspaceMove.sqrMagnitude > 1f)
        {
            worldspaceMove = worldspaceMove.normalized;
        }
    }

    private void ClearRawInput()
    {
        // The sneak state is left alone; only move, jump and mobility input are cleared.
        rawMoveInput = Vector2.zero;
        move = Vector3.zero;
        worldspaceMove = Vector3.zero;
        rawJumpInputHeld = false;
        rawJumpInputDownSinceLastFixedUpdate = false;
        rawMobilityActionInputDownSinceLastFixedUpdate = false;
    }

    #endregion

    #region Grounding and Falling

    protected virtual bool CheckIfGrounded()
    {
        bool wasGrounded = isGrounded;

        // While a jump is still rising the ray is skipped and the body counts as airborne, so the
        // ground under the feet at takeoff cannot end the jump at once.
        if (isJumping && myRB != null && velocity.y > 0f)
        {
            isGrounded = false;
        }
        else
        {
            RaycastHit groundHit;
            // Starting above the pivot lets ground slightly above the feet still be hit; triggers
            // are ignored.
            Ray groundRay = new Ray(transform.position + Vector3.up * groundCheckHeight, Vector3.down);
            isGrounded = Physics.Raycast(groundRay, out groundHit, groundCheckHeight + groundCheckDistance, groundCheckMask, QueryTriggerInteraction.Ignore);
        }

        // Landing ends the jump; leaving the ground, by jumping or walking off, sets leftGround.
        if (isGrounded && !wasGrounded)
        {
            isJumping = false;
            leftGround = false;
        }
        else if (!isGrounded && wasGrounded)
        {
            leftGround = true;
        }

        return isGrounded;
    }

    protected virtual void HandleFallTime()
    {
        if (isAirborne)
        {
            // In FixedUpdate Time.deltaTime is the fixed step, so this sums the physics steps
            // spent airborne.
            timeInAir += Time.deltaTime;
        }
        else
        {
            timeInAir = 0f;
        }
    }

    #endregion

    #region Movement Modes

    protected virtual void UpdateMovementMode()
    {
        // Priority order: sidling, then balancing, then sneaking, else walking; scurrying is never
        // chosen here.
        if (inSidleArea)
        {
            currentMovementMode = PlayerMovement_Enum.MovementMode.Sidling;
        }
        else if (inBalanceArea)
        {
            currentMovementMode = PlayerMovement_Enum.MovementMode.Balancing;
        }
        else if (toggleSneak || forceSneak || rawSneakInput)
        {
            currentMovementMode = PlayerMovement_Enum.MovementMode.Sneaking;
        }
        else
        {
            currentMovementMode = PlayerMovement_Enum.MovementMode.Walking;
        }
    }

    // Tells the root's mode, the animation and the smell ability about a new movement mode.
    private void MovementModeChanged()
    {
        // Recorded first so FixedUpdate calls this only once per change.
        announcedMovementMode = currentMovementMode;

        // Walking and any other unmapped mode become Normal.
        switch (currentMovementMode)
        {
            case PlayerMovement_Enum.MovementMode.Sneaking:
                base.currentMovementMode = MovementMode.Sneak;
                break;
            case PlayerMovement_Enum.MovementMode.Scurrying:
                base.currentMovementMode = MovementMode.Scurry;
                break;
            case PlayerMovement_Enum.MovementMode.Balancing:
                base.currentMovementMode = MovementMode.Balance;
                break;
            case PlayerMovement_Enum.MovementMode.Sidling:
                base.currentMovementMode = MovementMode.Sidle;
                break;
            default:
                base.currentMovementMode = MovementMode.Normal;
                break;
        }

        if (myPlayerAnimation != null)
        {
            myPlayerAnimation.UpdateMovementMode(currentMovementMode);
        }

        if (mySmell != null)
        {
            mySmell.UpdateMobilityMode(base.currentMovementMode);
        }
    }

    protected virtual float GetMovementModeSpeedMultiplier()
    {
        // Sidling moves at sneak speed; walking and every other mode use walkSpeed.
        switch (currentMovementMode)
        {
            case PlayerMovement_Enum.MovementMode.Sneaking:
            case PlayerMovement_Enum.MovementMode.Sidling:
                return sneakSpeed;
            case PlayerMovement_Enum.MovementMode.Balancing:
                return balanceSpeed;
            default:
                return walkSpeed;
        }
    }

    protected virtual float GetSoundMovementModifier()
    {
        // Only sneaking quiets footsteps; sidling and balancing sound at full volume.
        if (currentMovementMode == PlayerMovement_Enum.MovementMode.Sneaking)
        {
            return sneakSoundMultiplier;
        }

        return 1f;
    }

    #endregion

    #region Movement

    protected virtual void PerformMovement()
    {
        if (myRB == null)
        {
            return;
        }

        // On a ladder, in a mobility spot or while aligning, the reported speeds are zeroed and
        // the rigidbody is not steered.
        if (onLadder || inUseMobilitySpot != null || aligning)
        {
            forwardSpeed = 0f;
            turnAngle = 0f;
            return;
        }

        // A successful mobility use takes over this step before any jump is read.
        if (rawMobilityActionInputDownSinceLastFixedUpdate && TryUseMobilitySpot())
        {
            return;
        }

        // While the rigidbody has control, forwardSpeed reports its horizontal speed, e.g.
        // velocity (3, -2, 4) gives 5, and no input is applied.
        if (Time.time < rigidbodyControlEndTime)
        {
            forwardSpeed = new Vector3(velocity.x, 0f, velocity.z).magnitude;
            turnAngle = 0f;
            return;
        }

        // Jumps are handled before steering; the velocity writes below keep y, so a new jump's
        // upward speed survives.
        HandleJumpInput();

        Vector3 direction = worldspaceMove;

        // Sidle areas and control paths hold the player on their path and move along it.
        CinemachinePathBase path = sidlePath != null ? sidlePath : currentControlPath;
        if (path != null)
        {
            float pathUnits = path.FindClosestPoint(transform.position, 0, -1, path.m_Resolution);
            pathPosition = path.EvaluatePosition(pathUnits);
            Vector3 tangent = path.EvaluateTangentAtUnit(pathUnits, CinemachinePathBase.PositionUnits.PathUnits);
            tangent.y = 0f;
            tangent = tangent.normalized;
            // Only the input along the path's flattened tangent is kept: input at 60 degrees to
            // the tangent keeps half its length, input across the path keeps none.
            direction = tangent * Vector3.Dot(direction, tangent);
            // The body is snapped onto the path's X and Z each step, keeping its height.
            myRB.position = new Vector3(pathPosition.x, transform.position.y, pathPosition.z);
        }

        turnAngle = 0f;
        // In a sidle area the body does not turn; elsewhere it turns toward the input by at most
        // turnSpeed times the step in degrees, and turnAngle records the signed angle turned this
        // step.
        if (direction.sqrMagnitude > 0.0001f && !inSidleArea)
        {
            Quaternion targetRotation = Quaternion.LookRotation(new Vector3(direction.x, 0f, direction.z));
            Quaternion nextRotation = Quaternion.RotateTowards(transform.rotation, targetRotation, turnSpeed * Time.deltaTime);
            turnAngle = Vector3.SignedAngle(transform.forward, nextRotation * Vector3.forward, Vector3.up);
            transform.rotation = nextRotation;
        }

        if (isGrounded)
        {
            // Example: half stick (0.5), walkSpeed 4 and terrain modifier 1 give 2; forwardSpeed
            // then moves toward 2 by acceleration times the step each physics step.
            float targetSpeed = direction.magnitude * GetMovementModeSpeedMultiplier() * m_TerrainSpeedModifier;
            forwardSpeed = Mathf.MoveTowards(forwardSpeed, targetSpeed, acceleration * Time.deltaTime);

            // The body moves along its facing, which lags the input while turning; in a sidle area
            // it moves along the input instead, since it does not turn there.
            Vector3 heading = inSidleArea && direction.sqrMagnitude > 0.0001f ? direction.normalized : transform.forward;
            // Only horizontal velocity is set here; vertical velocity stays with gravity and
            // jumps.
            velocity = heading * forwardSpeed + Vector3.up * velocity.y;

            // Example: with 1 between sounds, 0.05 left and 0.1 walked, the counter reaches -0.05;
            // the sound is given 1.05, the distance covered since the last one, and the counter
            // resets to 1.
            distanceToNextSound -= forwardSpeed * Time.deltaTime;
            if (distanceToNextSound <= 0f)
            {
                MakePlayerSound(normalVolume * GetSoundMovementModifier(), distanceBetweenSounds - distanceToNextSound);
                distanceToNextSound = distanceBetweenSounds;
            }
        }
        else
        {
            // In the air, input pushes horizontal velocity by horizontalAirControlForce per
            // second; without input it is braked toward zero by airBrakeStrength per second,
            // stopping at zero rather than reversing.
            Vector3 horizontal = new Vector3(velocity.x, 0f, velocity.z);
            if (direction.sqrMagnitude > 0.0001f)
            {
                horizontal += direction * horizontalAirControlForce * Time.deltaTime;
            }
            else
            {
                float brake = airBrakeStrength * Time.deltaTime;
                horizontal = horizontal.magnitude > brake ? horizontal - horizontal.normalized * brake : Vector3.zero;
            }

            // The caps are stored squared; a jump uses the jump cap, a fall or walk-off the air
            // cap, and the velocity is scaled down to the square root.
            float maxSquared = isJumping ? maxJumpVelocitySquared : maxAirVelocitySquared;
            if (horizontal.sqrMagnitude > maxSquared)
            {
                horizontal = horizontal.normalized * Mathf.Sqrt(maxSquared);
            }

            velocity = horizontal + Vector3.up * velocity.y;
            // In the air forwardSpeed reports horizontal speed, not speed along the facing.
            forwardSpeed = horizontal.magnitude;
        }
    }

    protected virtual void HandleJumpInput()
    {
        // A press starts a jump only on the ground and when not already jumping; holding jump then
        // adds force: min 4, max 6 and timeToMaxJump 0.2 add 10 per second, about 2 in all over
        // the full 0.2 seconds, so releasing early keeps the jump lower.
        if (rawJumpInputDownSinceLastFixedUpdate && isGrounded && !isJumping)
        {
            StartJump(minJumpForce);
        }
        else if (isJumping && rawJumpInputHeld && timeToMaxJump > 0f && Time.time - jumpStartTime < timeToMaxJump)
        {
            // Holding jump raises the jump from its minimum to its maximum force.
            velocity += Vector3.up * ((maxJumpForce - minJumpForce) / timeToMaxJump * Time.deltaTime);
        }

        // Cleared here too so a press reaches one jump check only.
        rawJumpInputDownSinceLastFixedUpdate = false;
    }

    /// <summary>
    /// For callers that launch the player with their own force.
    /// </summary>
    public void PublicStartJump(float jumpForce)
    {
        StartJump(jumpForce);
    }

    private void StartJump(float jumpForce)
    {
        if (logDebug) Debug.Log("PlayerMovement_Base.StartJump(" + jumpForce + ")", this);

        // Sets, not adds, the upward speed and keeps horizontal speed; isGrounded is forced false
        // so this step's movement uses air control.
        velocity = new Vector3(velocity.x, jumpForce, velocity.z);
        isJumping = true;
        isGrounded = false;
        leftGround = true;
        jumpStartTime = Time.time;
    }

    public void LetRigidbodyControlMovementForTime(float time)
    {
        // Example: 0.5 gives the rigidbody half a second in which PerformMovement does not steer
        // it.
        rigidbodyControlEndTime = Time.time + time;
    }

    /// <summary>
    /// Zeroes linear and angular velocity, the input and the reported speeds; the sneak state
    /// stays.
    /// </summary>
    public void StopMovement()
    {
        if (myRB != null)
        {
            velocity = Vector3.zero;
            myRB.angularVelocity = Vector3.zero;
        }

        ClearRawInput();
        forwardSpeed = 0f;
        turnAngle = 0f;
    }

    #endregion

    #region Control Paths, Sidle and Balance Areas

    public void UnsetControlPath(CinemachinePath controlPath)
    {
        // Does nothing when another path is current, so leaving an old path cannot unset a newer
        // one.
        if (currentControlPath == controlPath)
        {
            ForceUnsetControlPath();
        }
    }

    protected void EnterSidleArea(SidleArea sidleArea)
    {
        if (logDebug) Debug.Log("PlayerMovement_Base.EnterSidleArea(" + sidleArea.name + ")", sidleArea);

        // Exiting first turns off the previous area's camera before the new area is taken.
        ExitSidleArea();
        currentSidleArea = sidleArea;
        // The new area supplies the path that PerformMovement then holds the player on.
        sidlePath = sidleArea.PlayerStartSidle(transform.position);
        inSidleArea = true;
    }

    public void ExitSidleArea()
    {
        if (currentSidleArea != null)
        {
            // With no current area only the fields are cleared.
            currentSidleArea.DisableCamera();
        }

        currentSidleArea = null;
        sidlePath = null;
        inSidleArea = false;
    }

    #endregion

    #region Colliders and Parent Constraint

    // true enables the big collider, false enables the small collider
    public void SetColliderEnabledState(bool state)
    {
        if (myCol != null) myCol.enabled = state;
        if (mySmallCollider != null) mySmallCollider.enabled = !state;
    }

    public void SetColliderTriggerState(bool state)
    {
        // Both colliders get the same trigger state; mobility spots make them triggers, and
        // EnablePhysics and DismountLadder make them solid again.
        if (myCol != null) myCol.isTrigger = state;
        if (mySmallCollider != null) mySmallCollider.isTrigger = state;
    }

    // Blends the parent constraint's weight up to full over the duration; when disengageWhenDone it then lets go, leaving the player aligned.
    protected IEnumerator EngageParentConstraint(float duration, bool disengageWhenDone)
    {
        // The flag lets DisengageParentConstraint or StopAndNullCoroutines end the blend early;
        // the loop then exits without setting the weight to 1.
        engagingParentConstraint = true;
        myParentConstraint.constraintActive = true;

        float startWeight = myParentConstraint.weight;
        float timer = 0f;
        while (engagingParentConstraint && timer < duration)
        {
            timer += Time.deltaTime;
            // Weight rises linearly from its start value, one step per physics step: from 0 over
            // 0.5 seconds it is about 0.5 after a quarter second.
            myParentConstraint.weight = Mathf.Lerp(startWeight, 1f, timer / duration);
            yield return new WaitForFixedUpdate();
        }

        if (engagingParentConstraint)
        {
            myParentConstraint.weight = 1f;
            engagingParentConstraint = false;

            if (disengageWhenDone)
            {
                // Removes source 0; if that leaves no sources the constraint is switched off.
                DisengageParentConstraint(0);
            }
        }
    }

    protected void DisengageParentConstraint(int sourceIndex)
    {
        engagingParentConstraint = false;

        if (myParentConstraint == null)
        {
            return;
        }

        // An out-of-range index removes nothing, but the constraint still turns off when it has no
        // sources.
        if (sourceIndex >= 0 && sourceIndex < myParentConstraint.sourceCount)
        {
            myParentConstraint.RemoveSource(sourceIndex);
        }

        if (myParentConstraint.sourceCount == 0)
        {
            myParentConstraint.constraintActive = false;
            myParentConstraint.weight = 0f;
        }
    }

    #endregion

    #region Alignment

    protected void StartMatchXZPosition(Vector3 target, float time)
    {
        // Stopping first keeps at most one coroutine per axis; a zero or negative time snaps at
        // once and starts none.
        StopMatchXZPosition();
        if (time > 0f)
        {
            matchXZPositionCoroutine = StartCoroutine(MatchXZPosition(target, time));
        }
        else
        {
            transform.position = new Vector3(target.x, transform.position.y, target.z);
        }
    }

    protected void StartMatchYPosition(float targetY, float time)
    {
        StopMatchYPosition();
        if (time > 0f)
        {
            matchYPositionCoroutine = StartCoroutine(MatchYPosition(targetY, time));
        }
        else
        {
            transform.position = new Vector3(transform.position.x, targetY, transform.position.z);
        }
    }

    protected void StartMatchYRotation(float targetY, float time)
    {
        StopMatchYRotation();
        if (time > 0f)
        {
            matchYRotationCoroutine = StartCoroutine(MatchYRotation(targetY, time));
        }
        else
        {
            transform.eulerAngles = new Vector3(transform.eulerAngles.x, targetY, transform.eulerAngles.z);
        }
    }

    protected void StopMatchXZPosition()
    {
        if (matchXZPositionCoroutine != null)
        {
            StopCoroutine(matchXZPositionCoroutine);
            matchXZPositionCoroutine = null;
        }
    }

    protected void StopMatchYPosition()
    {
        if (matchYPositionCoroutine != null)
        {
            StopCoroutine(matchYPositionCoroutine);
            matchYPositionCoroutine = null;
        }
    }

    protected void StopMatchYRotation()
    {
        if (matchYRotationCoroutine != null)
        {
            StopCoroutine(matchYRotationCoroutine);
            matchYRotationCoroutine = null;
        }
    }

    private IEnumerator MatchXZPosition(Vector3 target, float time)
    {
        Vector3 start = transform.position;
        float timer = 0f;
        while (timer < time)
        {
            timer += Time.deltaTime;
            // Clamp01 makes the last step land exactly on the target even when the timer
            // overshoots.
            float amount = Mathf.Clamp01(timer / time);
            // Only X and Z are written and Y is read back each step, so a Y match can run at the
            // same time.
            transform.position = new Vector3(Mathf.Lerp(start.x, target.x, amount), transform.position.y, Mathf.Lerp(start.z, target.z, amount));
            yield return new WaitForFixedUpdate();
        }
        matchXZPositionCoroutine = null;
    }

    private IEnumerator MatchYPosition(float targetY, float time)
    {
        float startY = transform.position.y;
        float timer = 0f;
        while (timer < time)
        {
            timer += Time.deltaTime;
            transform.position = new Vector3(transform.position.x, Mathf.Lerp(startY, targetY, Mathf.Clamp01(timer / time)), transform.position.z);
            yield return new WaitForFixedUpdate();
        }
        matchYPositionCoroutine = null;
    }

    private IEnumerator MatchYRotation(float targetY, float time)
    {
        float startY = transform.eulerAngles.y;
        float timer = 0f;
        while (timer < time)
        {
            timer += Time.deltaTime;
            // LerpAngle takes the shorter way round: from 350 to 10 degrees it turns 20 degrees,
            // not 340.
            transform.eulerAngles = new Vector3(transform.eulerAngles.x, Mathf.LerpAngle(startY, targetY, Mathf.Clamp01(timer / time)), transform.eulerAngles.z);
            yield return new WaitForFixedUpdate();
        }
        matchYRotationCoroutine = null;
    }

    private void AlignToStage(MobilitySpotStageInfo stageInfo)
    {
        // A stage without a reference transform aligns nothing.
        Transform reference = stageInfo.referenceTransform;
        if (reference == null)
        {
            return;
        }

        // requiresPosition moves to the reference in all three axes; requiresDistance keeps the
        // player's current side and sets the horizontal distance only.
        if (stageInfo.requiresPosition)
        {
            StartMatchXZPosition(reference.position, stageInfo.lerpTime);
            StartMatchYPosition(reference.position.y, stageInfo.lerpTime);
        }
        else if (stageInfo.requiresDistance)
        {
            Vector3 offset = transform.position - reference.position;
            offset.y = 0f;
            // Example: 3 units east of the reference with requiredDistance 1 gives a target 1 unit
            // east; standing exactly on it gives a zero offset, so the target is the reference
            // itself.
            StartMatchXZPosition(reference.position + offset.normalized * stageInfo.requiredDistance, stageInfo.lerpTime);
        }

        // requiresYRotation copies the reference's yaw; requiresFacingTransform turns to face it,
        // skipped within 0.01 horizontally, where there is no direction.
        if (stageInfo.requiresYRotation)
        {
            StartMatchYRotation(reference.eulerAngles.y, stageInfo.lerpTime);
        }
        else if (stageInfo.requiresFacingTransform)
        {
            Vector3 toReference = reference.position - transform.position;
            toReference.y = 0f;
            if (toReference.sqrMagnitude > 0.0001f)
            {
                StartMatchYRotation(Quaternion.LookRotation(toReference).eulerAngles.y, stageInfo.lerpTime);
            }
        }
    }

    #endregion

    #region Mobility Spots

    public void AddMobilitySpot(MobilitySpot mobilitySpot)
    {
        // Duplicates are ignored; a spot marked useOnTrigger is used at once, skipping the
        // readiness checks.
        if (mobilitySpot != null && !nearbyMobilitySpots.Contains(mobilitySpot))
        {
            if (logDebug) Debug.Log("PlayerMovement_Base.AddMobilitySpot(" + mobilitySpot.name + ")", this);

            nearbyMobilitySpots.Add(mobilitySpot);

            if (mobilitySpot.useOnTrigger)
            {
                TryUseMobilitySpot(mobilitySpot, true);
            }
        }
    }

    public void RemoveMobilitySpot(MobilitySpot mobilitySpot)
    {
        if (mobilitySpot != null && nearbyMobilitySpots.Remove(mobilitySpot))
        {
            if (logDebug) Debug.Log("PlayerMovement_Base.RemoveMobilitySpot(" + mobilitySpot.name + ")", this);

            // Only the screen-space icon mode is told here.
            if (Singleton<WorldspaceIconManager>.instance != null && !Singleton<WorldspaceIconManager>.instance.useWorldSpaceMobilityIcons)
            {
                Singleton<WorldspaceIconManager>.instance.LeaveMobilityActionRange(mobilitySpot);
            }

            // Forgetting it here keeps the next UpdateClosestMobilitySpot from treating it as the
            // previous spot.
            if (closestMobilitySpot == mobilitySpot)
            {
                closestMobilitySpot = null;
            }
        }
    }

    public void ExternalMobilitySpotActivate(MobilitySpot mobilitySpot)
    {
        TryUseMobilitySpot(mobilitySpot, true);
    }

    // Can this controller use the spot's current stage in any movement mode?
    public bool UsableMobilitySpot(MobilitySpot mobilitySpot)
    {
        if (mobilitySpot == null)
        {
            return false;
        }

        // A spot counts as usable if its current stage in any of the three stage lists has a
        // usable type, whatever the current movement mode.
        return UsableStage(mobilitySpot.stageInfo_Normal, mobilitySpot.currentStage)
            || UsableStage(mobilitySpot.stageInfo_Sneaking, mobilitySpot.currentStage)
            || UsableStage(mobilitySpot.stageInfo_Dashing, mobilitySpot.currentStage);
    }

    private bool UsableStage(List<MobilitySpotStageInfo> stages, int stage)
    {
        // Out-of-range stages and null entries count as unusable.
        return stages != null && stage >= 0 && stage < stages.Count && stages[stage] != null && UsableStageType(stages[stage].myType);
    }

    protected virtual bool UsableStageType(MobilitySpotStageInfo.MobilitySpotStageType type)
    {
        // This controller refuses squeeze tunnels, ziplines and squeeze-throughs; subclasses may
        // override it.
        switch (type)
        {
            case MobilitySpotStageInfo.MobilitySpotStageType.SqueezeTunnel:
            case MobilitySpotStageInfo.MobilitySpotStageType.Zipline:
            case MobilitySpotStageInfo.MobilitySpotStageType.Squeeze_Through:
                return false;
            default:
                return true;
        }
    }

    private MobilitySpot GetClosestMobilitySpot()
    {
        MobilitySpot closest = null;
        float shortestDistance = Mathf.Infinity;

        // Destroyed spots compare equal to null in Unity and are pruned before the search.
        nearbyMobilitySpots.RemoveAll(spot => spot == null);
        foreach (MobilitySpot spot in nearbyMobilitySpots)
        {
            if (spot.readyForUse && UsableMobilitySpot(spot))
            {
                // Squared distances order the spots the same way as distances, without a square
                // root.
                float distance = (spot.transform.position - transform.position).sqrMagnitude;
                if (distance < shortestDistance)
                {
                    shortestDistance = distance;
                    closest = spot;
                }
            }
        }

        return closest;
    }

    // Keeps the mobility icon on the closest usable spot.
    private void UpdateClosestMobilitySpot()
    {
        // With mobility control off, the closest spot and its icon are left as they were.
        if (!Singleton<ControlManager>.instance.IsPlayerControlEnabled(ControlManager.ControlType.Mobility))
        {
            return;
        }

        MobilitySpot previous = closestMobilitySpot;
        closestMobilitySpot = GetClosestMobilitySpot();

        // Icons change only when the closest spot changes: world-space mode moves the focus,
        // screen-space mode leaves the old spot's range and enters the new one unless its icon is
        // disabled.
        if (previous != closestMobilitySpot && Singleton<WorldspaceIconManager>.instance != null)
        {
            if (Singleton<WorldspaceIconManager>.instance.useWorldSpaceMobilityIcons)
            {
                Singleton<WorldspaceIconManager>.instance.SwitchFocusedMobilitySpot(closestMobilitySpot, previous);
            }
            else
            {
                if (previous != null)
                {
                    Singleton<WorldspaceIconManager>.instance.LeaveMobilityActionRange(previous);
                }
                if (closestMobilitySpot != null && !closestMobilitySpot.disableIcon)
                {
                    Singleton<WorldspaceIconManager>.instance.EnterMobilityActionRange(closestMobilitySpot);
                }
            }
        }
    }

    protected bool TryUseMobilitySpot()
    {
        // A spot in use takes precedence over the closest one.
        return TryUseMobilitySpot(inUseMobilitySpot != null ? inUseMobilitySpot : closestMobilitySpot, false);
    }

    // Starts using the spot's current stage for the current movement mode; force skips the readiness checks.
    protected bool TryUseMobilitySpot(MobilitySpot mobilitySpot, bool force)
    {
        if (mobilitySpot == null)
        {
            return false;
        }

        // Unforced uses need the action enabled, the spot ready, and the player grounded, on a
        // ladder or already in a spot.
        if (!force && (!mobilityActionEnabled || !mobilitySpot.readyForUse || !(isGrounded || onLadder || usingMobilitySpot)))
        {
            return false;
        }

        // The stage is picked for the current movement mode, so a spot may have a stage for
        // sneaking but not for walking.
        if (!mobilitySpot.HaveStageInfo(currentMovementMode))
        {
            return false;
        }

        MobilitySpotStageInfo stageInfo = mobilitySpot.GetStageInfo(currentMovementMode);
        if (!UsableStageType(stageInfo.myType))
        {
            return false;
        }

        if (logDebug) Debug.Log("PlayerMovement_Base.TryUseMobilitySpot(" + mobilitySpot.name + ") stage " + stageInfo.myType, this);

        // Any earlier use and alignment are stopped before the new stage takes over.
        if (mobilityCoroutine != null)
        {
            StopCoroutine(mobilityCoroutine);
        }
        StopMatchXZPosition();
        StopMatchYPosition();
        StopMatchYRotation();

        inUseMobilitySpot = mobilitySpot;
        currentStageInfo = stageInfo;
        usingMobilitySpot = stageInfo.usingMobilitySpot;

        // Mobility and camera control stay on, so the action button still works, while the others
        // stay off until MobilityActionComplete or a ladder call enables them.
        Singleton<ControlManager>.instance.DisablePlayerControls(this, ControlManager.ControlType.Movement, ControlManager.ControlType.Interaction, ControlManager.ControlType.Tools, ControlManager.ControlType.Lantern, ControlManager.ControlType.ActiveSense);

        if (myRB != null)
        {
            // Gravity off, velocity zeroed and colliders made triggers so alignment and animation
            // can move the body through geometry.
            myRB.useGravity = false;
            velocity = Vector3.zero;
        }
        SetColliderTriggerState(true);
        forwardSpeed = 0f;

        // Non-animation stages move through lerp points in code; the others align and then play an
        // animation with root motion.
        if (stageInfo.useNonAnimationMobility)
        {
            mobilityCoroutine = StartCoroutine(NonAnimationMobility(stageInfo));
        }
        else
        {
            mobilityCoroutine = StartCoroutine(AnimationMobility(stageInfo));
        }

        return true;
    }

    private IEnumerator AnimationMobility(MobilitySpotStageInfo stageInfo)
    {
        // alignBeforeAnimating decides whether the spot activates and root motion starts before
        // alignment or after it finishes.
        if (!stageInfo.alignBeforeAnimating)
        {
            StartAnimating();
        }

        AlignToStage(stageInfo);
        while (aligning)
        {
            yield return new WaitForFixedUpdate();
        }

        if (stageInfo.alignBeforeAnimating)
        {
            StartAnimating();
        }

        // Unlike NonAnimationMobility this does not complete the action.
        mobilityCoroutine = null;
    }

    private IEnumerator NonAnimationMobility(MobilitySpotStageInfo stageInfo)
    {
        if (stageInfo.lerpPoints != null)
        {
            // Points are visited in order, each reached in position and yaw over lerpTime before
            // the next starts.
            foreach (Transform lerpPoint in stageInfo.lerpPoints)
            {
                StartMatchXZPosition(lerpPoint.position, stageInfo.lerpTime);
                StartMatchYPosition(lerpPoint.position.y, stageInfo.lerpTime);
                StartMatchYRotation(lerpPoint.eulerAngles.y, stageInfo.lerpTime);
                while (aligning)
                {
                    yield return new WaitForFixedUpdate();
                }
            }
        }

        if (inUseMobilitySpot != null)
        {
            inUseMobilitySpot.Activate();
        }
        // A non-animation stage completes as soon as the last point is reached.
        UseMobilitySpot();

        // Nulled first so the ClearCurrentMobilitySpot inside MobilityActionComplete finds no
        // coroutine to stop.
        mobilityCoroutine = null;
        MobilityActionComplete();
    }

    private void StartAnimating()
    {
        if (inUseMobilitySpot != null)
        {
            inUseMobilitySpot.Activate();
        }

        UseMobilitySpot();

        if (myPlayerAnimation != null)
        {
            // Root motion lets the animation move the body; MobilityActionComplete turns it off.
            myPlayerAnimation.applyRootMotion = true;
        }
    }

    protected virtual void UseMobilitySpot()
    {
        if (logDebug) Debug.Log("PlayerMovement_Base.UseMobilitySpot()", this);

        // Copies the stage's usingMobilitySpot flag, which unforced uses accept in place of being
        // grounded.
        if (currentStageInfo != null)
        {
            usingMobilitySpot = currentStageInfo.usingMobilitySpot;
        }
    }

    // The stage types every player can use: hiding spots toggle in and out, the rest play the stage's animation, whose end calls MobilityActionComplete.
    protected virtual void GenericMobilityAction()
    {
        if (currentStageInfo == null)
        {
            return;
        }

        // Hiding spots toggle in and out instead of playing a one-shot trigger.
        if (currentStageInfo.myType == MobilitySpotStageInfo.MobilitySpotStageType.HidingSpot)
        {
            HidingSpotAction();
        }
        else if (myPlayerAnimation != null && !string.IsNullOrEmpty(currentStageInfo.animationValue))
        {
            myPlayerAnimation.SetTrigger(currentStageInfo.animationValue);
        }
        else if (!onLadder)
        {
            // Without an animation the action completes at once; on a ladder nothing completes
            // here.
            MobilityActionComplete();
        }
    }

    protected virtual bool TryMobilitySpotUpdate()
    {
        // While a hiding spot stage is current the hiding update runs every step.
        if (inUseMobilitySpot != null && currentStageInfo != null && currentStageInfo.myType == MobilitySpotStageInfo.MobilitySpotStageType.HidingSpot)
        {
            HidingSpotUpdate();
            return true;
        }

        // A spot that holds the player between its stages (inside a squeeze tunnel) goes on to its next stage on the mobility action.
        if (inUseMobilitySpot != null && inUseMobilitySpot.currentStage > 0 && !aligning && rawMobilityActionInputDownSinceLastFixedUpdate)
        {
            TryUseMobilitySpot(inUseMobilitySpot, true);
        }

        return false;
    }

    private void HidingSpotAction()
    {
        MobilitySpot_HidingSpot hidingSpot = inUseMobilitySpot as MobilitySpot_HidingSpot;
        // Stage 0 means the player is outside, so this use enters; stage 1 means inside, so it
        // leaves.
        bool entering = inUseMobilitySpot.currentStage == 0;

        if (myPlayerAnimation != null && !string.IsNullOrEmpty(currentStageInfo.animationValue))
        {
            myPlayerAnimation.SetBool(currentStageInfo.animationValue, entering);
            myPlayerAnimation.applyRootMotion = true;
        }

        if (hidingSpot != null && hidingSpot.hidingCamera != null)
        {
            hidingSpot.hidingCamera.gameObject.SetActive(entering);
        }

        // The head point must carry a collider; it is off while hidden.
        if (myHeadPoint != null) myHeadPoint.GetComponent<Collider>().enabled = !entering;

        if (entering)
        {
            // While hidden the player gives off no scent.
            if (myScentObject != null)
            {
                myScentObject.OverrideScentType(ScentManager.ScentObjectType.None);
            }

            inUseMobilitySpot.currentStage = 1;
            // Enabling only Mobility lets the action button bring the player out while movement
            // stays off.
            Singleton<ControlManager>.instance.EnablePlayerControls(this, ControlManager.ControlType.Mobility);
        }
        else
        {
            if (myScentObject != null)
            {
                // Leaving can give the player the spot's replacement scent for its freshness and
                // duration; otherwise the player's own scent resumes.
                if (hidingSpot != null && hidingSpot.replaceScent)
                {
                    myScentObject.OverrideScentType(hidingSpot.scentReplaceType, hidingSpot.scentReplaceFreshness, hidingSpot.duration);
                }
                else
                {
                    myScentObject.ResumeMyScent();
                }
            }

            inUseMobilitySpot.currentStage = 0;
            MobilityActionComplete();
        }
    }

    private void HidingSpotUpdate()
    {
        if (!aligning && inUseMobilitySpot.currentStage == 1)
        {
            // Eases 10% of the remaining gap each physics step: 1 unit away becomes 0.9 after one
            // step and about 0.35 after ten.
            transform.position = Vector3.Lerp(transform.position, inUseMobilitySpot.transform.position, 0.1f);
            if (myRB != null) velocity = Vector3.zero;

            // A mobility press while inside forces a new use of the spot at its current stage.
            if (rawMobilityActionInputDownSinceLastFixedUpdate)
            {
                TryUseMobilitySpot(inUseMobilitySpot, true);
            }
        }
    }

    public void MobilityActionComplete()
    {
        if (logDebug) Debug.Log("PlayerMovement_Base.MobilityActionComplete()", this);

        // Gives back every control this controller disabled.
        Singleton<ControlManager>.instance.EnableAllPlayerControls(this);

        // Read before ClearCurrentMobilitySpot nulls the spot; physics returns after the spot's
        // exit animation time.
        float physicsDelay = inUseMobilitySpot != null ? inUseMobilitySpot.exitAnimationTime : 0f;
        ClearCurrentMobilitySpot();

        if (enablePhysicsCoroutine != null)
        {
            StopCoroutine(enablePhysicsCoroutine);
        }
        // Restarting the coroutine means only the latest completion's delay counts.
        enablePhysicsCoroutine = StartCoroutine(EnablePhysics(physicsDelay));

        if (myPlayerAnimation != null)
        {
            myPlayerAnimation.applyRootMotion = false;
            myPlayerAnimation.ResetKinematicState();
            myPlayerAnimation.ignoreBuiltinRootMotion = false;
        }
    }

    private IEnumerator EnablePhysics(float delay)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }

        SetColliderTriggerState(false);
        if (myRB != null)
        {
            myRB.useGravity = true;
            // Rotation is frozen so the body stays upright.
            myRB.constraints = RigidbodyConstraints.FreezeRotation;
        }

        enablePhysicsCoroutine = null;
    }

    public void ClearCurrentMobilitySpot()
    {
        // Stops the use and any alignment but restores neither gravity, colliders nor controls;
        // MobilityActionComplete and the ladder calls do that.
        if (mobilityCoroutine != null)
        {
            StopCoroutine(mobilityCoroutine);
            mobilityCoroutine = null;
        }
        StopMatchXZPosition();
        StopMatchYPosition();
        StopMatchYRotation();

        inUseMobilitySpot = null;
        currentStageInfo = null;
        usingMobilitySpot = false;
    }

    #endregion

    #region Ladders

    public void MountLadder(Ladder ladder, bool bottomOfLadder)
    {
        if (logDebug) Debug.Log("PlayerMovement_Base.MountLadder(" + ladder.name + ", bottom: " + bottomOfLadder + ")", this);

        currentLadder = ladder;
        // Mounting at the bottom starts at rung 0, at the top at two below the rung count and
        // never below 0: with 6 rungs, index 4.
        currentLadderRungIndex = bottomOfLadder ? 0 : Mathf.Max(0, ladder.rungs.Count - 2);
        onLadder = true;
        forwardSpeed = 0f;

        if (myRB != null)
        {
            velocity = Vector3.zero;
            // Gravity stays off until DismountLadder.
            myRB.useGravity = false;
        }

        if (ladder.myLadderCam != null)
        {
            ladder.myLadderCam.gameObject.SetActive(true);
        }

        if (myPlayerAnimation != null)
        {
            // The animation is told whether the mount is from the top.
            myPlayerAnimation.MountLadder(!bottomOfLadder);
        }
    }

    // The mount animation has the player on the rungs: the climb spot is done and the move input now climbs.
    public void MountLadderAnimationComplete()
    {
        // Ends the climb spot's use and gives controls back; gravity stays off and onLadder stays
        // set.
        ClearCurrentMobilitySpot();
        Singleton<ControlManager>.instance.EnableAllPlayerControls(this);
    }

    public void DismountLadder()
    {
        if (currentLadder != null && currentLadder.myLadderCam != null)
        {
            currentLadder.myLadderCam.gameObject.SetActive(false);
        }

        onLadder = false;
        currentLadder = null;
        currentLadderRungIndex = 0;

        if (myRB != null)
        {
            // Clears isKinematic too, then restores gravity, solid colliders and every control.
            myRB.isKinematic = false;
            myRB.useGravity = true;
        }
        SetColliderTriggerState(false);
        Singleton<ControlManager>.instance.EnableAllPlayerControls(this);
    }

    public bool UpRung()
    {
        // The top index is two below the rung count, matching MountLadder's top start; returns
        // false at either end without moving.
        if (currentLadder != null && currentLadderRungIndex < currentLadder.rungs.Count - 2)
        {
            currentLadderRungIndex++;
            return true;
        }

        return false;
    }

    public bool DownRung()
    {
        if (currentLadder != null && currentLadderRungIndex > 0)
        {
            currentLadderRungIndex--;
            return true;
        }

        return false;
    }

    public Transform GetRungTransformByIndex(int index)
    {
        // Accepts any real rung index, including the top rung above the climb range; returns null
        // otherwise or with no ladder.
        if (currentLadder != null && index >= 0 && index < currentLadder.rungs.Count)
        {
            return currentLadder.rungs[index];
        }

        return null;
    }

    public Transform GetCurrentRungTransform()
    {
        return GetRungTransformByIndex(currentLadderRungIndex);
    }

    public Transform GetLadderTopDismountPointTransform()
    {
        return currentLadder != null ? currentLadder.topDismountPoint : null;
    }

    public Transform GetLadderBottomDismountPointTransform()
    {
        return currentLadder != null ? currentLadder.bottomDismountPoint : null;
    }

    #endregion
}

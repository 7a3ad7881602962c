/*
 * Adds scurrying, wall scrambling, dodge rolling, ledge hanging and climbing, ziplines, squeeze
 * holes and squeeze tunnels on top of the base player movement. Button presses are latched in
 * GetRawInput every frame and cleared after each FixedUpdate, so PerformMovement sees each press
 * in exactly one physics step. PerformMovement takes the first action that applies, in priority
 * order, and otherwise falls back to base movement. Ledge hanging, ledge descent and ziplining
 * attach the player to a moving transform through a parent constraint that a coroutine blends in.
 * Ledge climbs finish only when FinishClimbingDownToLedge or FinishClimbingUpFromLedge is called,
 * and squeeze-tunnel steps advance on ScreenFade events.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Serialization;

[SelectionBase]
public class PlayerMovement_Scout : PlayerMovement_Base
{
    /// <summary>
    /// This is compared against move.sqrMagnitude, not the stick length, so a value of 0.25 is
    /// passed only just beyond half deflection. It applies only while auto-scurry is on with a
    /// control stick.
    /// </summary>
    [Tooltip("When using a controller, input below this will walk. Passing this threshold activates scurrying.")]
    public float scurryThreshold = 1f;
    public float scurrySpeed = 5.75f;

    /// <summary>
    /// A value of zero or less skips the ramp, so scurrying starts at full speed. Otherwise the
    /// ramp progress grows by deltaTime divided by this value on each call to
    /// GetMovementModeSpeedMultiplier.
    /// </summary>
    [Tooltip("Time in seconds to reach full scurry speed when the mode is started when using control stick")]
    public float scurrySpeedRamp = 1f;

    public float scurryAnimationSpeed = 1f;

    /// <summary>
    /// Multiplies the clamped incoming speed to give the starting upward scramble speed.
    /// </summary>
    public float scrambleSpeedModifier = 1f;
    /// <summary>
    /// Fraction of Physics.gravity.y taken off the upward scramble speed on each step while a wall
    /// is still ahead. A value of 0.5 halves the slowdown.
    /// </summary>
    public float scrambleGravityModifier = .5f;
    /// <summary>
    /// Ray length used both by the start check in FacingScramblableSurface and by the per-step wall
    /// check inside Scramble.
    /// </summary>
    public float scrambleCheckDistance = 1f;
    /// <summary>
    /// Returned by GetSoundMovementModifier in place of the base value while scurrying.
    /// </summary>
    public float scurrySoundMultiplier = 3f;

    [HideInInspector]
    public float minInputSqrMagnitudeForRoll = .1f;
    [HideInInspector]
    public float rollSpeed = 2;
    [HideInInspector]
    public float rollCooldown = 2;
    [HideInInspector]
    public float dodgeRollSoundModifier = 2.3f;
    private readonly float hLedgeOffset = 0.05f;
    private readonly float vLedgeOffset = -0.5f;
    /// <summary>
    /// Set true in StartZipline and false in DismountZipline.
    /// </summary>
    public bool onZipline;

    #region Scurrying

    [Header("Scurrying")]
    public bool disableScurry;
    /// <summary>
    /// Flipped by each ToggleDash press. While it is true, walking turns into scurrying as if Dash
    /// were held, except on the auto-scurry stick path.
    /// </summary>
    public bool toggleScurry;

    /// <summary>
    /// Blend from walkSpeed (0) to scurrySpeed (1). It is reset to 0 whenever the speed is queried
    /// outside scurrying, so each new scurry ramps from walking speed.
    /// </summary>
    private float scurrySpeedRampProgress;

    #endregion

    #region Scrambling

    [Header("Scrambling")]
    public bool canScramble;
    [SerializeField]
    private bool m_isScrambling;
    /// <summary>
    /// OnValidate keeps maxScrambleVelocity at least as large as this, so the clamp in Scramble
    /// always has a valid range.
    /// </summary>
    public float minScrambleVelocity;
    public float maxScrambleVelocity;
    public LayerMask scrambleCheckMask;
    /// <summary>
    /// Height along transform.up above the pivot at which the start check ray is cast. The per-step
    /// ray in Scramble uses a fixed 0.5 instead.
    /// </summary>
    public float scrambleCheckHeight;
    /// <summary>
    /// Handle to the running Scramble routine, kept so that StopScrambling can stop it. It is null
    /// when no scramble is running.
    /// </summary>
    private Coroutine scrambleCoroutine;
    /// <summary>
    /// Set once the slide-down-wall sound starts during a scramble, so the sound plays only once.
    /// It is cleared only when StopSlidingDownWallSound reports success.
    /// </summary>
    private bool slidingDownWallSoundPlayed;
    public ParticleSystem scramblePS;
    #endregion

    #region Rolling

    [HideInInspector]
    public bool disableRoll;

    private bool m_isRolling;

    private const string rollKeyName = "Roll";
    private const string rollAnimatorParameterName = "Roll";
    /// <summary>
    /// World-space roll velocity, equal to the input direction times rollSpeed. Its x and z replace
    /// the horizontal velocity on every step while rolling, and StopRoll sets it to zero.
    /// </summary>
    private Vector3 rollVector = Vector3.zero;

    /// <summary>
    /// Earliest Time.time at which TryStartRoll accepts another roll.
    /// </summary>
    private float nextRollTime;

    /// <summary>
    /// Cleared after each physics step, and also when neither Movement nor Mobility control is
    /// enabled.
    /// </summary>
    protected bool rawRollInputDownSinceLastFixedUpdate;

    /// <summary>
    /// Every write also updates the wall-climb animation. Only a change from true to false runs
    /// StopScrambling. The field is cleared before that call, so the nested assignment inside
    /// StopScrambling takes the plain branch and does not call StopScrambling again.
    /// </summary>
    public bool isScrambling
    {
        get
        {
            return m_isScrambling;
        }

        set
        {
            if (myPlayerAnimation != null)
            {
                myPlayerAnimation.UpdateWallClimb(value);
            }

            if (value == false && m_isScrambling == true)
            {
                m_isScrambling = value;
                StopScrambling();
            }
            else
            {
                m_isScrambling = value;
            }
        }
    }

    public bool isRolling
    {
        get
        {
            return m_isRolling;
        }

        set
        {
            m_isRolling = value;
        }
    }

    #endregion

    #region Ledges

    [Header("Ledges")]
    [SerializeField]
    protected bool releasedLedgeSinceLastGrounded = false;

    /// <summary>
    /// Hangable colliders entered while airborne, with no duplicates. In this class, only
    /// ResetPrivateLedgeVariables removes entries.
    /// </summary>
    public List<Collider> currentHangTriggers;

    [SerializeField]
    private bool m_onLedge;

    /// <summary>
    /// Setting this to false also releases the held hang area through DiscardHangArea. Setting it
    /// to true has no other effect.
    /// </summary>
    public bool onLedge
    {
        get
        {
            return m_onLedge;
        }
        set
        {
            m_onLedge = value;
            if (!value) DiscardHangArea();
        }
    }

    /// <summary>
    /// While this is true, new hangable triggers are ignored and TryClimbUpFromLedge refuses to
    /// start another climb.
    /// </summary>
    public bool climbingUpLedge;
    public bool climbingDownLedge;
    public bool droppingOffLedge;

    [SerializeField]
    public HangArea myHangArea
    {
        get;
        protected set;
    }

    [SerializeField]
    protected Vector3 ledgeDescentOffset;
    [SerializeField]
    protected Vector3 ledgeHangOffset;
    public LayerMask hangCheckMask;

    [FormerlySerializedAs("autoClimb")]
    public bool autoClimbLedges;

    /// <summary>
    /// These four values define the headroom capsule checked in CanClimbUpLedge. It starts at
    /// hangClimbCheckLocalOriginOffset in local space and rises hangClimbCheckVerticalDistance in
    /// world up, with radius hangClimbCheckRadius.
    /// </summary>
    public LayerMask hangClimbCheckMask;
    public float hangClimbCheckRadius;
    public float hangClimbCheckVerticalDistance;
    public Vector3 hangClimbCheckLocalOriginOffset;

    protected Coroutine climbCoroutine;

    /// <summary>
    /// When false, HandleShimmy sets velocity to zero on every ledge step.
    /// </summary>
    public bool shimmyEnabled = true;
    public float shimmySpeed = 1.1f;

    #endregion

    #region Slingshot / Wayglass Variables

    [Header("Slingshot / Wayglass Variables")]
    public bool inWayglass;
    public bool inSlingshot;
    public Camera specialCamera;
    public Slingshot mySlingshot;

    #endregion

    #region Properties

    /// <summary>
    /// Hanging on a ledge or scrambling up a wall does not count as airborne, even though the base
    /// check would report it.
    /// </summary>
    public override bool isAirborne
    {
        get
        {
            return base.isAirborne && !onLedge && !isScrambling;
        }
    }
    #endregion

    #region Input Variables
    /// <summary>
    /// Held state of Dash, overwritten every frame while Movement control is enabled. Unlike the
    /// latched flags below, it is not cleared after physics steps.
    /// </summary>
    protected bool rawScurryInput;
    /// <summary>
    /// Each of these latches true when a press is seen in any frame and is cleared after each
    /// FixedUpdate, so a press made between two physics steps is handled once.
    /// </summary>
    protected bool rawToggleScurryInputSinceLastFixedUpdate;
    protected bool rawBackInputSinceLastFixedUpdate;
    protected bool rawLedgeDropInputSinceLastFixedUpdate;
    protected bool rawLedgeClimbInputSinceLastFixedUpdate;
    protected bool rawDescendToLedgeInputSinceLastFixedUpdate;
    #endregion

    #region Zipline Variables
    protected Coroutine ziplineCoroutine;
    #endregion

    #region Raycast Variables

    /// <summary>
    /// Reused by every cast, so they hold only the latest result.
    /// </summary>
    protected RaycastHit hangHit;
    protected Ray hangRay;

    protected Ray scrambleCheckRay;
    protected Ray scrambleRay;
    protected RaycastHit scrambleCheckHit;
    protected RaycastHit scrambleHit;
    /// <summary>
    /// Horizontal part of the scramble check hit normal, with y set to zero before the angle test.
    /// </summary>
    protected Vector3 hitXZNormal;

    #endregion

    protected override void Start ()
    {
        base.Start();

        // The list is created here, so trigger handling relies on Start having run.
        currentHangTriggers = new List<Collider>();
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Paired with the unsubscribe in OnDisable, so a disabled component does not react to
        // fades.
        ScreenFade.fadeEvent += ScreenFade_fadeEvent;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        ScreenFade.fadeEvent -= ScreenFade_fadeEvent;
    }

    protected void OnValidate ()
    {
        // For example, min 5 and max 3 becomes min 5 and max 5.
        if (minScrambleVelocity > maxScrambleVelocity)
        {
            maxScrambleVelocity = minScrambleVelocity;
        }
    }

    protected override void OnTriggerEnter(Collider other)
    {
        base.OnTriggerEnter(other);

        // Hangable triggers count only while in the air, not climbing up, and not after a release
        // since the last landing.
        if (other.CompareTag("Hangable") && !releasedLedgeSinceLastGrounded && !climbingUpLedge && !isGrounded)
        {
            // A ledge is taken only when no hang area is held and no current trigger is set. Yaw
            // is kept while pitch and roll are zeroed, so the angle checks in TryGrabLedge compare
            // level directions.
            if (myHangArea == null && GetHangLedgeFromCollider(other) && currentTrigger == null)
            {
                Vector3 rot = transform.eulerAngles;
                rot.x = 0f;
                rot.z = 0f;
                transform.eulerAngles = rot;
                currentTrigger = other;
            }

            // Looks up the first Collider on the trigger's object. The list keeps one entry per
            // collider.
            Collider c = other.GetComponent(typeof(Collider)) as Collider;

            if (!currentHangTriggers.Contains(c))
            {
                if (logDebug) Debug.Log("Entering hang trigger: " + other.name, other.gameObject);
                currentHangTriggers.Add(c);
            }
        }
    }

    protected override void OnTriggerExit(Collider other)
    {
        base.OnTriggerExit(other);
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        // Cleared after base.FixedUpdate has used them, so each latched press acts in one physics
        // step only.
        rawRollInputDownSinceLastFixedUpdate = false;
        rawBackInputSinceLastFixedUpdate = false;
        rawLedgeDropInputSinceLastFixedUpdate = false;
        rawLedgeClimbInputSinceLastFixedUpdate = false;
        rawDescendToLedgeInputSinceLastFixedUpdate = false;
        rawToggleScurryInputSinceLastFixedUpdate = false;
    }

    #region FallTime Calculations

    protected override void HandleFallTime()
    {
        // Hanging on a ledge or scrambling does not build up fall time, so letting go starts a
        // fresh fall.
        if (onLedge || isScrambling)
        {
            timeInAir = 0f;
        }
        else
        {
            base.HandleFallTime();
        }
    }

    #endregion

    #region Input Logic

    protected override void GetRawInput()
    {
        base.GetRawInput();

        // Records whether either control group was readable this frame.
        bool gotAnyInput = false;

        if (Singleton<ControlManager>.instance.IsPlayerControlEnabled(ControlManager.ControlType.Movement))
        {
            gotAnyInput = true;

            rawScurryInput = Singleton<KeybindsManager>.instance.GetButton("Dash");
        }

        if (Singleton<ControlManager>.instance.IsPlayerControlEnabled(ControlManager.ControlType.Mobility))
        {
            gotAnyInput = true;

            // Any backward tilt of the vertical axis counts as a back press for the squeeze
            // tunnel.
            if (Singleton<KeybindsManager>.instance.GetAxisValue("MoveVertical") < 0f)
            {
                rawBackInputSinceLastFixedUpdate = true;
            }

            if (Singleton<KeybindsManager>.instance.GetButtonDown("DropFromLedge"))
            {
                rawLedgeDropInputSinceLastFixedUpdate = true;
            }

            if (Singleton<KeybindsManager>.instance.GetButtonDown("ClimbUpLedge"))
            {
                rawLedgeClimbInputSinceLastFixedUpdate = true;
            }

            if (Singleton<KeybindsManager>.instance.GetButtonDown("DescendToLedge"))
            {
                rawDescendToLedgeInputSinceLastFixedUpdate = true;
            }

            if (Singleton<KeybindsManager>.instance.GetButtonDown("ToggleDash"))
            {
                rawToggleScurryInputSinceLastFixedUpdate = true;
            }
        }

        // When neither Movement nor Mobility is enabled, presses latched in earlier frames are
        // dropped, so they cannot fire once control returns.
        if (!gotAnyInput)
        {
            rawRollInputDownSinceLastFixedUpdate = false;
            rawBackInputSinceLastFixedUpdate = false;
            rawLedgeDropInputSinceLastFixedUpdate = false;
            rawLedgeClimbInputSinceLastFixedUpdate = false;
            rawDescendToLedgeInputSinceLastFixedUpdate = false;
            rawToggleScurryInputSinceLastFixedUpdate = false;
        }
    }

    #endregion

    #region Movement Modes

    protected override void UpdateMovementMode()
    {
        base.UpdateMovementMode();

        // The flag is consumed here so the toggle flips once per press.
        if (rawToggleScurryInputSinceLastFixedUpdate)
        {
            toggleScurry = !toggleScurry;

            rawToggleScurryInputSinceLastFixedUpdate = false;
        }

        if (currentMovementMode == PlayerMovement_Enum.MovementMode.Walking && Singleton<ControlManager>.instance.IsPlayerControlEnabled(ControlManager.ControlType.Movement))
        {
            // With a stick and auto-scurry turned on, only input strength decides scurrying. Dash
            // and the toggle are not checked in that case.
            if(isControlStick && Singleton<SettingsManager>.instance.ShouldAutoScurry())
            {
                if(move.sqrMagnitude > scurryThreshold && !disableScurry)
                {
                    currentMovementMode = PlayerMovement_Enum.MovementMode.Scurrying;
                }
            }
            else if (rawScurryInput || toggleScurry)
            {
                if (!disableScurry)
                {
                    currentMovementMode = PlayerMovement_Enum.MovementMode.Scurrying;
                }
            }
        }

        // Scrambling overrides whatever mode was chosen above.
        if (isScrambling)
        {
            currentMovementMode = PlayerMovement_Enum.MovementMode.Scrambling;
        }

        // Sent on every call, with sneaking true when either toggleSneak or forceSneak is set.
        if (Singleton<PlayerAIGroupManager>.instance != null)
        {
            Singleton<PlayerAIGroupManager>.instance.SneakEvent(toggleSneak || forceSneak);
        }

    }

    protected override float GetMovementModeSpeedMultiplier()
    {
        // The ramp applies only on the auto-scurry stick path. For example, with scurrySpeedRamp
        // 1, a step of 0.02 s and walkSpeed 2, after 0.5 s the progress is 0.5 and the speed is
        // Lerp(2, 5.75, 0.5) = 3.875.
        if (currentMovementMode == PlayerMovement_Enum.MovementMode.Scurrying)
        {
            if (scurrySpeedRamp > 0f && isControlStick && Singleton<SettingsManager>.instance.ShouldAutoScurry())
            {
                scurrySpeedRampProgress  = Mathf.Clamp01(scurrySpeedRampProgress + (Time.deltaTime / scurrySpeedRamp));
                return Mathf.Lerp(walkSpeed, scurrySpeed, scurrySpeedRampProgress);
            }
            return scurrySpeed;
        }
        else
        {
            // Reset so the next scurry ramps up from walking speed again.
            scurrySpeedRampProgress  = 0f;
            return base.GetMovementModeSpeedMultiplier();
        }
    }

    protected override bool CheckIfGrounded()
    {
        // Can't be grounded if hanging on a ledge
        if (onLedge)
        {
            isGrounded = false;
            return (false);
        }
        // Regular grounded raycast checks
        while (base.CheckIfGrounded())
        {
            releasedLedgeSinceLastGrounded = false;
            return (true);
        }

        return (false);
    }

    #endregion

    #region FixedUpdate Movement Code

    protected override bool TryMobilitySpotUpdate()
    {
        // Any spot in use that the base class does not handle counts as handled here, even for
        // stage types with no update below.
        if (base.TryMobilitySpotUpdate())
        {
            return true;
        }
        else if(inUseMobilitySpot != null)
        {
            switch (currentStageInfo.myType)
            {
                case MobilitySpotStageInfo.MobilitySpotStageType.SqueezeTunnel:
                    SqueezeTunnelUpdate();
                    break;
                case MobilitySpotStageInfo.MobilitySpotStageType.Zipline:
                    ZiplineUpdate();
                    break;
            }

            return true;
        }

        return false;
    }

    protected override void PerformMovement()
    {
        // Checks run in priority order: roll, ledge grab or descent, ledge hang handling, mobility
        // spot, scramble, and then base movement. Any one that acts sets this flag so that base
        // movement is skipped.
        bool endFixedUpdateEarly = false;

        // Rolling sets the roll velocity and faces the roll direction, but the ledge checks below
        // still run, so a roll can end on a ledge grab.
        if (isRolling)
        {
            velocity = new Vector3(rollVector.x, velocity.y, rollVector.z);
            forwardSpeed = rollSpeed;
            transform.LookAt(transform.position + rollVector);

            // A jump during a roll is passed to the jump handler and ends the roll.
            if (rawJumpInputDownSinceLastFixedUpdate)
            {
                HandleJumpInput();

                StopRoll();
            }

            endFixedUpdateEarly = true;
        }

        // TryGrabLedge is tried first, and it discards any pending hang area when the grab fails.
        // Descending to a ledge is tried only if that grab failed and the descend button was
        // pressed.
        if(!onLedge)
        {
            if (TryGrabLedge())
            {
                if(isRolling)
                {
                    StopRoll();
                }

                endFixedUpdateEarly = true;
            }
            else if(rawDescendToLedgeInputSinceLastFixedUpdate)
            {
                if (TryDescendToLedge())
                {
                    endFixedUpdateEarly = true;
                }
            }
        }
        else
        {
            // Hanging always takes the whole step.
            endFixedUpdateEarly = true;

            // While engagingParentConstraint is set, shimmy, drop and climb input are ignored.
            if (!engagingParentConstraint)
            {
                HandleShimmy();
                // If drop and climb are both pressed in the same step, drop wins.
                if (rawLedgeDropInputSinceLastFixedUpdate)
                {
                    TryReleaseLedge();
                }
                else if(rawLedgeClimbInputSinceLastFixedUpdate || autoClimbLedges)
                {
                    TryClimbUpFromLedge();
                }
            }
        }

        if (!endFixedUpdateEarly && rawMobilityActionInputDownSinceLastFixedUpdate)
        {
            if (TryUseMobilitySpot())
            {
                endFixedUpdateEarly = true;
            }
        }

        if (!endFixedUpdateEarly)
        {
            // A jump scrambles only when no earlier action took the step and a wall is ahead.
            // Otherwise the jump reaches the base class.
            if (rawJumpInputDownSinceLastFixedUpdate)
            {
                if (TryScramble())
                {
                    endFixedUpdateEarly = true;
                }
            }
        }

        // An active scramble skips base movement, because the Scramble routine sets velocity
        // itself.
        if (isScrambling)
        {
            endFixedUpdateEarly = true;
        }

        if (!endFixedUpdateEarly)
        {
            base.PerformMovement();
        }
    }

    #endregion

    protected override float GetSoundMovementModifier()
    {
        if (currentMovementMode == PlayerMovement_Enum.MovementMode.Scurrying)
        {
            return scurrySoundMultiplier;
        }

        return base.GetSoundMovementModifier();
    }

    protected override void HandleJumpInput()
    {
        base.HandleJumpInput();
    }

    #region Scramble

    /// <summary>
    /// Starts only from the ground, when not rolling and not already scrambling, and only while
    /// facing a wall that passes the angle test.
    /// </summary>
    protected bool TryScramble()
    {
        if (!isScrambling 
            && !isRolling 
            && isGrounded 
            && FacingScramblableSurface())
        {
            scrambleCoroutine = StartCoroutine(Scramble());

            return true;
        }

        return false;
    }

    private bool FacingScramblableSurface()
    {
        bool foundScramblableSurface = false;

        scrambleCheckHit = new RaycastHit();
        // Cast forward from scrambleCheckHeight above the pivot, for scrambleCheckDistance,
        // ignoring triggers.
        scrambleCheckRay = new Ray(transform.position + transform.up * scrambleCheckHeight, transform.forward);
        if (logDebug)
        {
            Debug.DrawRay(scrambleCheckRay.origin, scrambleCheckRay.direction, Color.green);
        }

        if (Physics.Raycast(scrambleCheckRay, out scrambleCheckHit, scrambleCheckDistance, scrambleCheckMask, QueryTriggerInteraction.Ignore))
        {
            // The flattened wall normal must point back at the player within 45 degrees. A wall
            // straight ahead gives 180 degrees and passes, while a wall turned 50 degrees away
            // gives 130 degrees and fails.
            hitXZNormal = new Vector3(scrambleCheckHit.normal.x, 0f, scrambleCheckHit.normal.z);
            if (Vector3.Angle(hitXZNormal, transform.forward) >= 135f)
            {
                foundScramblableSurface = true;
            }
        }

        // Written whatever the result, so canScramble always shows the latest check.
        canScramble = foundScramblableSurface;

        return foundScramblableSurface;
    }

    private IEnumerator Scramble()
    {
        // Nothing happens without a Rigidbody.
        if (myRB != null)
        {
            // The current speed is clamped into the configured range. For example, speed 3 with
            // min 2 and max 6 stays 3, which with a modifier of 1 becomes 3 upward.
            float incomingVelocity = Mathf.Clamp(velocity.magnitude, minScrambleVelocity, maxScrambleVelocity);

            if (logDebug) Debug.Log("Scramble Start: Incoming Velocity = " + incomingVelocity);

            isScrambling = true;
            if (scramblePS != null) scramblePS.Play();
            // Gravity is turned off so that only the reduced scramble gravity below slows the
            // climb.
            myRB.useGravity = false;

            float upwardsVelocity = incomingVelocity * scrambleSpeedModifier;

            velocity = transform.up * upwardsVelocity;

            // Runs once per physics step until the wall is lost, ground is reached on the way
            // down, or another caller sets isScrambling false.
            while (isScrambling)
            {
                scrambleHit = new RaycastHit();
                scrambleRay = new Ray(transform.position + (transform.up * .5f), transform.forward);
                if (logDebug)
                {
                    Debug.DrawRay(scrambleRay.origin, scrambleRay.direction, Color.green);
                }

                if (Physics.Raycast(scrambleRay, out scrambleHit, scrambleCheckDistance, scrambleCheckMask, QueryTriggerInteraction.Ignore))
                {
                    // With gravity -9.81, modifier 0.5 and a step of 0.02 s, about 0.098 is
                    // removed per step, so an upward speed of 3 reaches zero after about 31 steps
                    // (roughly 0.6 s).
                    upwardsVelocity += Physics.gravity.y * scrambleGravityModifier * Time.deltaTime;

                    // The player is turned to face into the wall, so the next ray follows its
                    // surface.
                    transform.forward = -1f * scrambleHit.normal;

                    velocity = transform.up * upwardsVelocity;

                    // Once the upward speed runs out, the slide-down sound starts once for this
                    // scramble.
                    if (velocity.y <= 0 && isScrambling && !slidingDownWallSoundPlayed)
                    {
                        if (myAudio is PlayerScoutAudio)
                        {
                            ((PlayerScoutAudio)myAudio).PlaySlidingDownWallSound(transform);
                        }

                        slidingDownWallSoundPlayed = true;
                    }
                }
                else
                {
                    // No wall ahead ends the scramble through the property setter.
                    isScrambling = false;
                }

                // Touching ground while moving down ends the scramble. Touching ground while still
                // rising does not.
                if (velocity.y <= 0 && isGrounded)
                {
                    if (logDebug) Debug.Log("Scramble End: Grounded");
                    isScrambling = false;
                }

                // The flag stays set until the audio reports that the sound stopped, so a failed
                // stop is tried again on the next pass.
                if(!isScrambling && slidingDownWallSoundPlayed)
                {
                    PlayerScoutAudio psa = myAudio as PlayerScoutAudio;
                    if(psa != null)
                    {
                        slidingDownWallSoundPlayed = !psa.StopSlidingDownWallSound(transform);
                    }
                }

                yield return new WaitForFixedUpdate();
            }

            // The handle is cleared before StopScrambling, so that call does not try to stop this
            // routine.
            scrambleCoroutine = null;
            StopScrambling();
        }
    }

    /// <summary>
    /// Can be called when no scramble is running. It still levels the rotation, turns gravity back
    /// on, stops the particles from emitting and switches the animation to airborne.
    /// </summary>
    protected void StopScrambling()
    {
        if (scrambleCoroutine != null)
        {
            StopCoroutine(scrambleCoroutine);
            scrambleCoroutine = null;
        }
        transform.eulerAngles = new Vector3(0f, transform.eulerAngles.y, 0f);
        if (myRB != null) myRB.useGravity = true;

        // StopEmitting lets particles already emitted finish instead of clearing them.
        if (scramblePS != null) scramblePS.Stop(true, ParticleSystemStopBehavior.StopEmitting);

        isScrambling = false;
        myPlayerAnimation.BecomeAirborne();
    }

    #endregion

    #region Rolling

    /// <summary>
    /// Every listed state must allow a roll, the input must be strong enough, and the cooldown must
    /// have passed.
    /// </summary>
    protected bool TryStartRoll()
    {
        if (!disableRoll
            && !isRolling
            && isGrounded
            && !isJumping
            && !isScrambling
            && !onLedge
            && !inBalanceArea
            && !onLadder
            && !usingMobilitySpot
            && worldspaceMove.sqrMagnitude > minInputSqrMagnitudeForRoll
            && nextRollTime <= Time.time)
        {
            StartRoll();
            return true;
        }
        return false;
    }

    protected void StartRoll()
    {
        Debug.Log("Roll now");
        isRolling = true;

        if (myPlayerAnimation != null)
        {
            myPlayerAnimation.Roll();
        }

        // The roll direction comes from the input direction only. For example, input (0.3, 0, 0.4)
        // with rollSpeed 2 gives (1.2, 0, 1.6), and with cooldown 2 a roll at time 10 blocks new
        // rolls until time 12.
        rollVector = worldspaceMove.normalized * rollSpeed;
        nextRollTime = Time.time + rollCooldown;

        // The roll ends after 1 s or earlier through RollingAnimationEnded or a jump. Extra
        // StopRoll calls only reset the state again.
        StartCoroutine(StopRollAfterDelay(1f));
    }

    protected void StopRoll()
    {
        isRolling = false;
        rollVector = Vector3.zero;
    }

    private IEnumerator StopRollAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);

        StopRoll();
    }

    public void RollingAnimationEnded()
    {
        StopRoll();
    }



    #endregion

    #region Ledges  

    #region Getting and Discarding Hang Ledges

    /// <summary>
    /// Stores the collider's HangArea in myHangArea and returns whether one is now held. An already
    /// held area is kept, and the collider is then ignored.
    /// </summary>
    private bool GetHangLedgeFromCollider(Collider other)
    {
        if (logDebug) Debug.Log("PlayerMovement_Scout.GetHangLedgeFromCollider(" + (other != null ? other.name : "null") + ")", other);

        if (other != null && myHangArea == null)
        {
            myHangArea = (other.GetComponent(typeof(HangArea))) as HangArea;

            if (myHangArea != null)
            {
                // The cart is moved to the point on the ledge that matches the player, and that
                // point is taken into the player's local space. A negative z means the ledge point
                // is behind the player, so the area is dropped. For example, a local position of
                // (0, 0.5, -0.2) is rejected.
                Vector3 localZeroXhitPos = transform.InverseTransformPoint(myHangArea.SetCartToPosition(transform.position));

                if (localZeroXhitPos.z < 0f)
                {
                    DiscardHangArea();

                    if (logDebug) Debug.Log("PlayerMovement_Scout couldn't attach to the hang ledge cart, so it discarded the hang ledge.");
                }
            }
            else if (logDebug)
            {
                Debug.Log("PlayerMovement_Scout couldn't get hang ledge from collider.\nCollider does not have a HangArea script.");
            }
        }
        else if (logDebug)
        {
            Debug.Log("PlayerMovement_Scout couldn't get hang ledge from collider.\nCollider is null: " + (other == null).ToString() + "\nAlready have hang ledge: " + (myHangArea != null));
        }

        return myHangArea != null;
    }
    #endregion

    #region Grabbing and Climbing Up Ledges

    /// <summary>
    /// Looks for a hangable ledge just ahead and below the player. If one is found, it locks
    /// controls and attaches the player to the ledge cart for the descent animation.
    /// </summary>
    protected bool TryDescendToLedge()
    {
        if(logDebug) Debug.Log("PlayerMovement_Scout.TryDescendToLedge()", this);

        if (GetHangLedgeFromCollider(FindHangCollider()))
        {
            // These controls are re-enabled in FinishClimbingDownToLedge.
            Singleton<ControlManager>.instance.DisablePlayerControls(this, new ControlManager.ControlType[] { ControlManager.ControlType.Movement, ControlManager.ControlType.Mobility, ControlManager.ControlType.Interaction, ControlManager.ControlType.Lantern, ControlManager.ControlType.Tools, ControlManager.ControlType.Grouping });
            climbingDownLedge = true;
            // Colliders become triggers so the body does not collide with the ledge during the
            // descent.
            SetColliderTriggerState(true);
            onLedge = true;

            pathPosition = myHangArea.myCart.transform.position;

            ConstraintSource constraintSource = new ConstraintSource();
            constraintSource.sourceTransform = myHangArea.myCart.transform;
            constraintSource.weight = 1f;
            myParentConstraint.AddSource(constraintSource);
            // The source starts at weight 0. EngageParentConstraint then blends it in over 0.25 s.
            myParentConstraint.weight = 0f;
            myParentConstraint.translationAtRest = transform.position;
            myParentConstraint.SetTranslationOffset(0, ledgeDescentOffset);
            // Only X and Z follow the cart during descent, leaving the vertical motion to the
            // animation. The rotation offset of -90 degrees about Y turns the player relative to
            // the cart.
            myParentConstraint.translationAxis = Axis.X | Axis.Z;

            myParentConstraint.rotationAtRest = transform.rotation.eulerAngles;
            myParentConstraint.SetRotationOffset(0, Vector3.up * -90f);
            myParentConstraint.rotationAxis = Axis.Y;

            myParentConstraint.constraintActive = true;

            StartCoroutine(EngageParentConstraint(0.25f, true));

            ((PlayerAnimation_Scout)myPlayerAnimation).DescendToLedge();

            return true;
        }
        else
        {
            // Clears any trigger left by FindHangCollider when no usable hang area came from it.
            currentTrigger = null;
            return false;
        }
    }

    /// <summary>
    /// Grabs only while airborne, not already hanging, not after a release since landing, and while
    /// facing the cart's negative right axis within 45 degrees. For example, 30 degrees grabs and
    /// 60 degrees does not.
    /// </summary>
    protected bool TryGrabLedge()
    {
        if (logDebug) Debug.Log("PlayerMovement_Scout.TryGrabLedge()\nonLedge: " + onLedge.ToString() + 
            "\nisGrounded: " + isGrounded.ToString() + 
            "\nreleasedLedgeSinceLastGrounded: " + releasedLedgeSinceLastGrounded.ToString() + 
            "\nHangArea angle (or null): " + ((myHangArea != null) ? Vector3.Angle(-myHangArea.myCart.transform.right, transform.forward).ToString() : "Hang area is null"), this);

        if (!onLedge && !isGrounded && !releasedLedgeSinceLastGrounded 
            && myHangArea != null && Vector3.Angle(-myHangArea.myCart.transform.right, transform.forward) < 45f)
        {
            GrabLedge();
            return true;
        }

        // A hang area found by a trigger lasts only until this check. If the grab fails, it is
        // released, so the player must enter a trigger again.
        if (!onLedge)
        {
            DiscardHangArea();
        }

        return false;
    }

    /// <summary>
    /// Drops from the ledge only when a hang area is held or the current trigger is tagged
    /// Hangable.
    /// </summary>
    protected bool TryReleaseLedge()
    {
        if (onLedge)
        {
            if (myHangArea != null || (currentTrigger != null && currentTrigger.tag == "Hangable"))
            {
                ReleaseLedge();
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Climbs only when not already climbing, when a ledge source exists, and when the headroom
    /// capsule is clear.
    /// </summary>
    protected bool TryClimbUpFromLedge()
    {
        if (onLedge)
        {
            if (logDebug) Debug.Log("(!climbingUpLedge: " + !climbingUpLedge + " && (myHangArea != null: " + (myHangArea != null) + " || (currentTrigger != null: " + (currentTrigger != null) + " && currentTrigger.CompareTag('Hangable'): " + (currentTrigger != null && currentTrigger.CompareTag("Hangable")) + ")) && CanClimbUpLedge() " + CanClimbUpLedge() + ")");

            if (!climbingUpLedge && (myHangArea != null || (currentTrigger != null && currentTrigger.CompareTag("Hangable"))) && CanClimbUpLedge())
            {
                ClimbUpFromLedge();
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Does nothing without a hang area or a parent constraint.
    /// </summary>
    private void GrabLedge()
    {
        if (myHangArea != null && myParentConstraint != null)
        {
            if (logDebug) Debug.Log("PlayerMovement.GrabLedge()", this);

            // StopScrambling must run first because it turns gravity back on, and the lines below
            // turn it off again for hanging.
            StopScrambling();

            ((PlayerAnimation_Scout)myPlayerAnimation).StartHangLedge(myHangArea);
            ((PlayerScoutAudio)myAudio).PlayGrabLedgeSound(transform);

            isJumping = false;
            onLedge = true;
            myRB.useGravity = false;
            myRB.isKinematic = true;
            // The body becomes kinematic with trigger colliders, so it hangs wherever the
            // constraint puts it.
            SetColliderTriggerState(true);

            if (logDebug) Debug.Log("Hanging on ledge");
            velocity = Vector3.zero;
            myRB.angularVelocity = Vector3.zero;
            forwardSpeed = 0f;
            // ActiveSense stays disabled while hanging. DisengageHangLedge enables it again.
            Singleton<ControlManager>.instance.DisablePlayerControls(this, new ControlManager.ControlType[] { ControlManager.ControlType.ActiveSense });
            // Paired with StopUsing in DiscardHangArea.
            myHangArea.StartUsing();

            pathPosition = myHangArea.myCart.transform.position;

            ConstraintSource constraintSource = new ConstraintSource();
            constraintSource.sourceTransform = myHangArea.myCart.transform;
            constraintSource.weight = 1f;
            myParentConstraint.AddSource(constraintSource);
            myParentConstraint.weight = 0f;
            // Unlike the descent, hanging follows the cart on all three axes.
            myParentConstraint.translationAxis = Axis.X | Axis.Y | Axis.Z;
            myParentConstraint.translationAtRest = transform.position;
            myParentConstraint.rotationAtRest = transform.rotation.eulerAngles;
            myParentConstraint.SetTranslationOffset(0, ledgeHangOffset);

            myParentConstraint.SetRotationOffset(0, Vector3.up * -90f);
            myParentConstraint.rotationAxis = Axis.Y;
            myParentConstraint.constraintActive = true;

            StartCoroutine(EngageParentConstraint(0.25f, false));
        }
    }

    /// <summary>
    /// Detaches from the ledge and plays the drop animation, then stops any position and rotation
    /// matching still running.
    /// </summary>
    private void ReleaseLedge()
    {
        if (logDebug) Debug.Log("PlayerMovement.ReleaseLedge()\nonLedge: " + onLedge.ToString(), this);

        if (onLedge)
        {
            DisengageHangLedge();

            ((PlayerAnimation_Scout)myPlayerAnimation).DropFromLedge();

            StopMatchYPosition();
            StopMatchXZPosition();
            StopMatchYRotation();
        }
    }

    /// <summary>
    /// Undoes the hang state: gravity, kinematic mode, triggers and the constraint are restored,
    /// rotation is frozen and the player is levelled. It also sets releasedLedgeSinceLastGrounded,
    /// so no new grab is possible before landing. It does nothing when the player is not on a
    /// ledge.
    /// </summary>
    public void DisengageHangLedge()
    {
        if (onLedge)
        {
            // Setting onLedge false already discards the hang area, so the call that follows finds
            // it null.
            onLedge = false;
            DiscardHangArea();
            releasedLedgeSinceLastGrounded = true;
            SetColliderTriggerState(false);
            myRB.useGravity = true;
            myRB.isKinematic = false;
            velocity = Vector3.zero;
            myRB.angularVelocity = Vector3.zero;
            myRB.constraints = RigidbodyConstraints.FreezeRotation;

            if (myParentConstraint != null)
            {
                DisengageParentConstraint(0);
            }

            Vector3 rot = transform.eulerAngles;
            rot.x = 0f;
            rot.z = 0f;
            transform.eulerAngles = rot;

            Singleton<ControlManager>.instance.EnablePlayerControls(this, new ControlManager.ControlType[] { ControlManager.ControlType.ActiveSense });
        }
    }

    /// <summary>
    /// Calls StopUsing on the held area before dropping the reference, so the area always hears
    /// about the release. Calling it with no area held does nothing.
    /// </summary>
    protected void DiscardHangArea()
    {
        if (logDebug) Debug.Log("PlayerMovement_Scout.DiscardHangArea()");

        if (myHangArea != null)
        {
            myHangArea.StopUsing();
            myHangArea = null;
        }
    }

    /// <summary>
    /// Locks controls and plays the climb. FinishClimbingUpFromLedge releases the ledge and
    /// restores controls afterwards.
    /// </summary>
    private void ClimbUpFromLedge()
    {
        if (logDebug) Debug.Log("PlayerMovement_Scout.ClimbUpLedge()", this);

        Singleton<ControlManager>.instance.DisablePlayerControls(this, new ControlManager.ControlType[] { ControlManager.ControlType.Movement, ControlManager.ControlType.Mobility, ControlManager.ControlType.Interaction, ControlManager.ControlType.Lantern, ControlManager.ControlType.Tools, ControlManager.ControlType.Grouping });
        climbingUpLedge = true;
        myRB.isKinematic = true;

        // In manual mode the constraint is dropped at once so the animation moves the player. With
        // auto-climb it is engaged again instead.
        if (!autoClimbLedges)
        {
            DisengageParentConstraint(0);
        }
        else
        {
            StartCoroutine(EngageParentConstraint(0.25f, true));
        }

        if (myPlayerAnimation != null)
        {
            ((PlayerAnimation_Scout)myPlayerAnimation).ClimbUp(myHangArea);
        }

        SetColliderTriggerState(true);
        ((PlayerScoutAudio)myAudio).PlayClimbUpLedgeSound(transform);
    }

    private Collider FindHangCollider()
    {
        if (logDebug) Debug.Log("FindHangCollider()");

        // The feeler starts 0.3 forward and 0.3 up in local space. A sphere of radius 0.25 is cast
        // 1 unit straight down from there, so it finds ledge edges just in front of the player's
        // feet.
        Vector3 hangFeelerPoint = transform.TransformPoint((Vector3.forward * .3f) + (Vector3.up * .3f));
        hangHit = new RaycastHit();
        hangRay = new Ray(hangFeelerPoint, -transform.up);
        Physics.SphereCast(hangRay, 0.25f, out hangHit, 1f, hangCheckMask);
        if (logDebug) Debug.DrawRay(hangRay.origin, hangRay.direction, Color.blue, 5f);

        // Only colliders tagged Hangable count. A hit is also stored as currentTrigger.
        if (hangHit.collider != null && hangHit.collider.CompareTag("Hangable"))
        {
            currentTrigger = hangHit.collider;
            if (logDebug) Debug.Log("Found Hang Collider: " + hangHit.collider.name, hangHit.collider.gameObject);
            return hangHit.collider;
        }

        return null;
    }

    protected bool CanClimbUpLedge()
    {
        bool canClimb = true;

        Vector3 globalClimbCheckPosition = transform.TransformPoint(hangClimbCheckLocalOriginOffset);

        // Any non-trigger overlap on the mask inside the headroom capsule blocks the climb.
        if (Physics.CheckCapsule(globalClimbCheckPosition, globalClimbCheckPosition + (Vector3.up * hangClimbCheckVerticalDistance), hangClimbCheckRadius, hangClimbCheckMask, QueryTriggerInteraction.Ignore))
        {
            canClimb = false;
        }

        return canClimb;
    }

    /// <summary>
    /// Re-enables the controls disabled in TryDescendToLedge and then hangs from the ledge found
    /// during the descent. When the component is disabled, it only logs a warning.
    /// </summary>
    public void FinishClimbingDownToLedge()
    {
        if (enabled)
        {
            Singleton<ControlManager>.instance.EnableAllPlayerControls(this);
            climbingDownLedge = false;
            GrabLedge();
        }
        else
        {
            Debug.LogWarning("Animator tried to call ClimbDownAnimationExit while the component was disabled");
        }
    }

    /// <summary>
    /// Locks the same controls as ClimbUpFromLedge and marks the climb, for climbs started from
    /// outside.
    /// </summary>
    public void StartClimbUpFromLedge()
    {
        if (enabled)
        {
            Singleton<ControlManager>.instance.DisablePlayerControls(this, new ControlManager.ControlType[] { ControlManager.ControlType.Movement, ControlManager.ControlType.Mobility, ControlManager.ControlType.Interaction, ControlManager.ControlType.Lantern, ControlManager.ControlType.Tools, ControlManager.ControlType.Grouping });
            climbingUpLedge = true;
        }
    }

    /// <summary>
    /// Ends a climb by restoring all controls and fully detaching from the ledge. It does nothing
    /// while the component is disabled.
    /// </summary>
    public void FinishClimbingUpFromLedge()
    {
        if (enabled)
        {
            Singleton<ControlManager>.instance.EnableAllPlayerControls(this);
            climbingUpLedge = false;
            DisengageHangLedge();
        }
    }

    /// <summary>
    /// Clears the ledge state without going through the onLedge setter. The hang area is discarded
    /// explicitly first, so StopUsing still runs.
    /// </summary>
    public void ResetPrivateLedgeVariables()
    {
        DiscardHangArea();
        currentHangTriggers.Clear();
        m_onLedge = false;
        releasedLedgeSinceLastGrounded = false;
    }

    #endregion

    #region Shimmy
    /// <summary>
    /// Only the disabled case is handled: velocity is zeroed so the player stays still on the
    /// ledge.
    /// </summary>
    private void HandleShimmy()
    {
        if (logDebug) Debug.Log("PlayerMovement.HandleShimmy()", this);

        if (!shimmyEnabled)
        {
            velocity = Vector3.zero;
            return;
        }
    }
    #endregion
    #endregion

    #region Mobility Spot

    /// <summary>
    /// Adds squeeze tunnels, ziplines and squeeze-through spots to the stage types the base class
    /// accepts.
    /// </summary>
    protected override bool UsableStageType(MobilitySpotStageInfo.MobilitySpotStageType type)
    {
        if (base.UsableStageType(type))
        {
            return true;
        }

        switch (type)
        {
            case MobilitySpotStageInfo.MobilitySpotStageType.SqueezeTunnel:
                return true;
            case MobilitySpotStageInfo.MobilitySpotStageType.Zipline:
                return true;
            case MobilitySpotStageInfo.MobilitySpotStageType.Squeeze_Through:
                return true;
        }

        return false;
    }

    /// <summary>
    /// The base call runs first and sets currentStageInfo, which chooses the action. Unknown types
    /// fall back to the generic action.
    /// </summary>
    protected override void UseMobilitySpot()
    {
        if (logDebug) Debug.Log("MobilityAction.UseMobilitySpot()", this);

        base.UseMobilitySpot();

        switch (currentStageInfo.myType)
        {
            case MobilitySpotStageInfo.MobilitySpotStageType.Zipline:
            {
                ZiplineAction();
                }
                break;
            case MobilitySpotStageInfo.MobilitySpotStageType.SqueezeTunnel:
                {
                    SqueezeTunnelAction();
                }
                break;
            case MobilitySpotStageInfo.MobilitySpotStageType.Squeeze_Through:
                {
                    SqueezeThroughAction();
                }
                break;
            default:
                {
                    GenericMobilityAction();
                }
                break;
        }
    }

    #region Zipline Type
    /// <summary>
    /// Without an animation component, nothing happens.
    /// </summary>
    public void ZiplineAction()
    {
        //Ziplining

        if (logDebug)
            Debug.Log("Do Zipline");
        if (myPlayerAnimation != null)
        {
            myPlayerAnimation.SetBool("OnZipline", true);
            StartCoroutine(ZiplineJumpRoutine());
        }
    }

    /// <summary>
    /// Waits until the animator is fully in the mount state, then uses target matching to bring the
    /// root under the zipline reference point.
    /// </summary>
    IEnumerator ZiplineJumpRoutine()
    {
        if (logDebug) Debug.Log("MobilityAction.ZiplineJump()", this);

        // Match Target -
        Transform referenceTransform = currentStageInfo.referenceTransform;

        // Polled once per physics step until the mount state is the current state.
        while (!myPlayerAnimation.myAnimator.GetCurrentAnimatorStateInfo(0).IsName("Mouse_Zip_Line_Mount"))
        {
            yield return new WaitForFixedUpdate();
        }

        if (logDebug) Debug.Log("am in the right state", this);

        while (myPlayerAnimation.myAnimator.IsInTransition(0))
        {
            yield return new WaitForFixedUpdate();
        }

        myPlayerAnimation.applyRootMotion = true;

        Quaternion rot = Quaternion.Euler(0f, referenceTransform.rotation.eulerAngles.y, 0f);
        // The target is 0.95 below the reference, turned to the reference's yaw. Position is
        // matched fully and rotation not at all, over the normalized window from max(current time,
        // 0.52) to 0.8.
        myPlayerAnimation.myAnimator.MatchTarget(referenceTransform.position + (Vector3.up * -.95f), rot, AvatarTarget.Root, new MatchTargetWeightMask(Vector3.one, 0f), Mathf.Max(myPlayerAnimation.myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime, 0.52f), 0.8f);

        // ROOT MOTION
        while (myPlayerAnimation.myAnimator.isMatchingTarget)
        {
            yield return new WaitForFixedUpdate();
        }

    }

    /// <summary>
    /// Acts only when the spot in use is a zipline. It attaches the player to the zipline's
    /// reference transform and starts the ride.
    /// </summary>
    public void StartZipline()
    {
        if (logDebug) Debug.Log("Do Zipline Coroutine");

        if (inUseMobilitySpot as MobilitySpot_Zipline != null)
        {
            mobilityActionEnabled = false;
            myRB.isKinematic = true;

            ConstraintSource constraintSource = new ConstraintSource();
            constraintSource.sourceTransform = currentStageInfo.referenceTransform;
            constraintSource.weight = 1f;
            myParentConstraint.AddSource(constraintSource);
            myParentConstraint.weight = 0f;
            myParentConstraint.translationAxis = Axis.X | Axis.Y | Axis.Z;
            myParentConstraint.translationAtRest = transform.position;
            myParentConstraint.rotationAtRest = transform.rotation.eulerAngles;
            // The 0.95 downward offset is converted into the cart's local directions, so the
            // player hangs below the reference whatever way the cart is turned.
            myParentConstraint.SetTranslationOffset(0, ((MobilitySpot_Zipline)inUseMobilitySpot).myCart.transform.InverseTransformDirection(Vector3.up * -.95f));
            myParentConstraint.rotationAxis = Axis.Y;
            myParentConstraint.constraintActive = true;
            StartCoroutine(EngageParentConstraint(0.25f, false));
            onZipline = true;
            ((PlayerAnimation_Scout)myPlayerAnimation).SetZiplineCart(((MobilitySpot_Zipline)inUseMobilitySpot).myCart);

            ((MobilitySpot_Zipline)inUseMobilitySpot).PlayZipStartAudio();
            ((MobilitySpot_Zipline)inUseMobilitySpot).StartZipping();
            // The handle is kept so that ReleaseZipline can stop the ride.
            ziplineCoroutine = StartCoroutine(ZiplineRoutine());
        }
    }
    protected virtual void ZiplineUpdate()
    {
         
    }

    /// <summary>
    /// Calls all necessary functions to release player from zipline early.
    /// </summary>
    public void ReleaseZipline()
    {
        Debug.Log("RELEASE ZIPLINE!!!");

        if (ziplineCoroutine != null)
        {
            StopCoroutine(ziplineCoroutine);
        }

        DismountZipline();

        if (inUseMobilitySpot != null && inUseMobilitySpot.GetType() == typeof(MobilitySpot_Zipline))
        {
            velocity = ((MobilitySpot_Zipline)inUseMobilitySpot).GetVelocity();
        }

        DeactivateZipline();

        DisengageParentConstraint(0);

        MobilityActionComplete();

        if (myPlayerAnimation != null)
        {
            myPlayerAnimation.SetBool("PreserveFallTime", true);
            myPlayerAnimation.forceLandingRoll = true;
            myPlayerAnimation.BecomeAirborne();
            myPlayerAnimation.SetBool("OnZipline", false);
        }

        ziplineCoroutine = null;
    }

    /// <summary>
    /// Gives control of the body back and re-enables mobility actions. It assumes the spot in use
    /// is a zipline.
    /// </summary>
    public void DismountZipline()
    {
        Debug.Log("DISMOUNT ZIPLINE!!!");

        myRB.isKinematic = false;

        onZipline = false;
        ((MobilitySpot_Zipline)inUseMobilitySpot).PlayZipEndAudio();
        mobilityActionEnabled = true;
    }

    public void DeactivateZipline()
    {
        Debug.Log("DEACTIVATE ZIPLINE!!!");

        // The cart is reset 2.5 s after the spot is deactivated.
        MobilitySpot_Zipline spot = inUseMobilitySpot as MobilitySpot_Zipline;
        spot.Deactivate();
        spot.DelayedResetCart(2.5f);
    }

    /// <summary>
    /// Waits while the cart travels toward the first lerp point, watching for Jump to let go. It
    /// then dismounts and uses target matching to bring the root to the second lerp point.
    /// </summary>
    public IEnumerator ZiplineRoutine()
    {
        if (myPlayerAnimation != null)
        {
            myPlayerAnimation.applyRootMotion = false;
        }
        else if (myPlayerAnimation != null)
        {
            myPlayerAnimation.applyRootMotion = false;
        }

        Vector3 destination = transform.position;
        float speed = ((MobilitySpot_Zipline)inUseMobilitySpot).speed;

        if (logDebug) Debug.Log("Target Destination: " + destination.ToString() + "; Speed: " + speed.ToString());

        if (currentStageInfo != null && currentStageInfo.lerpPoints != null && currentStageInfo.lerpPoints.Count > 0 && currentStageInfo.lerpPoints[0] != null)
        {
            // The destination keeps the player's offset from the reference. For example, with the
            // reference at (0, 5, 0), the player at (0, 4, 0) and the first point at (10, 3, 0),
            // the destination is (10, 2, 0).
            destination = currentStageInfo.lerpPoints[0].position - (currentStageInfo.referenceTransform.position - transform.position);
        }

        if (logDebug)
            Debug.DrawLine(transform.position, destination, Color.red, 5.0f);

        float remainingDistance = Vector3.Distance(destination, transform.position);

        Vector3 lastPosition = transform.position;


        // Distance is measured from the starting position, and the loop stops one frame of travel
        // short. For example, with a remaining distance of 10, speed 5 and a frame of 0.016 s, it
        // ends once 9.92 has been covered.
        while (Vector3.Distance(transform.position, lastPosition) < remainingDistance - (speed * Time.deltaTime))
        {

            ((MobilitySpot_Zipline)inUseMobilitySpot).PlayZippingAudio();

            #region Leave zipline input
            // Holding Jump at any frame of the ride lets go at once, keeping the zipline's
            // velocity.
            if (Singleton<KeybindsManager>.instance.GetButton("Jump"))
            {
                ReleaseZipline();

                yield break;
            }
            #endregion

            yield return new WaitForEndOfFrame();
        }

        // A rolling exit leaves the zipline as a fall with momentum. Otherwise it is a plain
        // dismount.
        if (((MobilitySpot_Zipline)inUseMobilitySpot).rollingExit)
        {
            ReleaseZipline();
        }
        else
        {
            DismountZipline();
        }

        if (myPlayerAnimation != null)
        {
            myPlayerAnimation.SetBool("OnZipline", false);
        }

        // Without a second lerp point, the dismount target is the current position.
        if (currentStageInfo != null && currentStageInfo.lerpPoints != null && currentStageInfo.lerpPoints.Count > 1)
        {

            destination = currentStageInfo.lerpPoints[1].position;
        }
        else
        {
            destination = transform.position;
        }


        while (!myPlayerAnimation.myAnimator.GetCurrentAnimatorStateInfo(0).IsName("Mouse_Zip_Line_Dismount"))
        {
            yield return new WaitForFixedUpdate();
        }

        while (myPlayerAnimation.myAnimator.IsInTransition(0))
        {
            yield return new WaitForFixedUpdate();
        }

        // The constraint is released only after the dismount transition finishes, so the player is
        // not freed mid-blend.
        DisengageParentConstraint(0);
        if (logDebug) Debug.Log("Target Destination: " + destination.ToString() + "; in the right state to blend, time is " + myPlayerAnimation.myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime.ToString());

        if (myPlayerAnimation != null)
        {
            myPlayerAnimation.applyRootMotion = true;
        }
        // Matches position only, over the normalized window from max(current time, 0.52) to 0.58.
        myPlayerAnimation.myAnimator.MatchTarget(destination, transform.rotation, AvatarTarget.Root, new MatchTargetWeightMask(Vector3.one, 0f), Mathf.Max(myPlayerAnimation.myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime, 0.52f), 0.58f);



        // ROOT MOTION
        while (myPlayerAnimation.myAnimator.isMatchingTarget)
        {
            yield return new WaitForFixedUpdate();
        }
        ziplineCoroutine = null;
    }
    #endregion

    #region Squeeze Through Type
    /// <summary>
    /// Works only on the ground. It locks all controls, makes the body kinematic with trigger
    /// colliders, and hands the movement to the squeeze-under animation toward the spot's end
    /// point.
    /// </summary>
    public void SqueezeThroughAction()
    {
        if (myPlayerAnimation != null)
        {
            if (isGrounded)
            {
                Singleton<ControlManager>.instance.DisableAllPlayerControls(this);
                SetColliderTriggerState(true);

                velocity = Vector3.zero;

                myRB.isKinematic = true;

                // Do squeeze through action
                MobilitySpot_SqueezeThrough squeezeSpot = inUseMobilitySpot as MobilitySpot_SqueezeThrough;

                if (squeezeSpot != null)
                {
                    if (squeezeSpot.replaceScent)
                    {
                        // The scent override is applied only when the spot asks for it.
                        myScentObject.OverrideScentType(squeezeSpot.scentReplaceType, squeezeSpot.duration);
                    }

                    PlayerAnimation_Scout scoutAnim = myPlayerAnimation as PlayerAnimation_Scout;

                    if (scoutAnim != null)
                    {
                        scoutAnim.StartSqueezeUnder(squeezeSpot.endPoint);
                    }
                }
            }
            else
            {
                Debug.LogError("Player is unable to squeeze through because the squeeze hole is too far off of the ground.");
            }
        }
    }
    #endregion

    #region Squeeze Type
    /// <summary>
    /// Stage 0 enters the tunnel and stage 1 leaves it. Each call switches cameras, scent and
    /// effects, moves the stage forward or back to 0, and starts the delayed fade or camera
    /// cleanup.
    /// </summary>
    private void SqueezeTunnelAction()
    {
        if(logDebug)
        {
            Debug.Log("SqueezeTunnelAction()");
        }

        if (myPlayerAnimation != null && currentStageInfo != null && !string.IsNullOrEmpty(currentStageInfo.animationValue))
        {
            Debug.Log("SetBool: " + currentStageInfo.animationValue + " Value: " + inUseMobilitySpot.currentStage);
            // The animation bool is true when entering (stage 0) and false when leaving.
            myPlayerAnimation.SetBool(currentStageInfo.animationValue, (inUseMobilitySpot.currentStage == 0));
            myPlayerAnimation.applyRootMotion = true;
        }

        MobilitySpot_SqueezeTunnel squeezeTunnel = inUseMobilitySpot as MobilitySpot_SqueezeTunnel;


        if (inUseMobilitySpot.currentStage == 0)
        {
            // The head collider is turned off while inside the tunnel. TransitionOutDelay turns it
            // back on.
            if (myHeadPoint != null) myHeadPoint.GetComponent<Collider>().enabled = false;

            if (myScentObject != null)
            {
                myScentObject.OverrideScentType(ScentManager.ScentObjectType.None);
            }

            inUseMobilitySpot.currentStage = 1;

            if (squeezeTunnel != null && squeezeTunnel.otherSide != null)
            {
                squeezeTunnel.otherSide.hidingCamera.gameObject.SetActive(false);

                // Entering from outside locks controls and starts the transition camera and fade.
                // The rest of the switch happens in ScreenFade_fadeEvent once the screen is dark.
                if (!squeezeTunnel.inside)
                {
                    Singleton<ControlManager>.instance.DisableAllPlayerControls(this);
                    squeezeTunnel.transitionCamera.gameObject.SetActive(true);

                    squeezeTunnel.PlayEntryEffect();

                    StartCoroutine(FadeDelay());
                }
            }
        }
        else
        {
            Singleton<WorldspaceIconManager>.instance.LeaveMobilityActionRange(inUseMobilitySpot, false);

            if (squeezeTunnel != null)
            {
                if (squeezeTunnel.otherSide != null)
                {
                    squeezeTunnel.otherSide.gameObject.SetActive(true);
                }

                if (myScentObject != null)
                {
                    if (squeezeTunnel.replaceScent)
                    {
                        myScentObject.OverrideScentType(squeezeTunnel.scentReplaceType, squeezeTunnel.duration);
                    }
                    else
                    {
                        myScentObject.ResumeMyScent();
                    }
                }

                squeezeTunnel.hidingCamera.gameObject.SetActive(false);
                squeezeTunnel.transitionCamera.gameObject.SetActive(false);
                // On leaving, the player exits through the other side's transition camera, which
                // TransitionOutDelay turns off 1 s later.
                squeezeTunnel.otherSide.transitionCamera.gameObject.SetActive(true);
                squeezeTunnel.otherSide.PlayExitEffect();
                if (squeezeTunnel.peekHoleCover != null)
                {
                    squeezeTunnel.peekHoleCover.SetActive(false);
                }

                if (squeezeTunnel.otherSide.peekHoleCover != null)
                {
                    squeezeTunnel.otherSide.peekHoleCover.SetActive(false);
                }

                squeezeTunnel.inside = false;

                Singleton<ControlManager>.instance.DisableAllPlayerControls(this);

                StartCoroutine(TransitionOutDelay());
            }
            else if (myScentObject != null)
            {
                myScentObject.ResumeMyScent();
            }

            inUseMobilitySpot.currentStage = 0;
        }
    }

    /// <summary>
    /// Waits the tunnel's fadeOutDelay and then starts a full fade out and back in, using the
    /// tunnel's timings.
    /// </summary>
    IEnumerator FadeDelay()
    {
        if (logDebug)
            Debug.Log("MobilityAction.FadeDelay()");
        MobilitySpot_SqueezeTunnel squeezeTunnel = inUseMobilitySpot as MobilitySpot_SqueezeTunnel;
        yield return new WaitForSeconds(squeezeTunnel.fadeOutDelay);
        ScreenFade.TransitionFade(squeezeTunnel.fadeOutTime, squeezeTunnel.fadeInDelay, squeezeTunnel.fadeInTime);
    }

    IEnumerator TransitionOutDelay()
    {
        if (logDebug)
            Debug.Log("MobilityAction.TransitionOutDelay()");
        MobilitySpot_SqueezeTunnel squeezeTunnel = inUseMobilitySpot as MobilitySpot_SqueezeTunnel;
        yield return new WaitForSeconds(1f);
        squeezeTunnel.otherSide.transitionCamera.gameObject.SetActive(false);

        if (myHeadPoint != null) myHeadPoint.GetComponent<Collider>().enabled = true;
    }

    /// <summary>
    /// Ignored while a checkpoint is loading. Otherwise a fade out finishing while outside moves
    /// the view inside the tunnel. A fade out finishing while inside moves the player to the other
    /// side and uses that spot. A fade in brings back limited controls.
    /// </summary>
    private void ScreenFade_fadeEvent(ScreenFade.FadeStatus status)
    {
        if (Singleton<SaveManager>.instance.loadingCheckpoint)
        {
            return;
        }

        MobilitySpot_SqueezeTunnel squeezeTunnel = inUseMobilitySpot as MobilitySpot_SqueezeTunnel;
        if (squeezeTunnel != null)
        {
            if (logDebug)
                Debug.Log("Squeezetunnel Fade: " + status, this);
            if (status == ScreenFade.FadeStatus.FadedOut)
            {
                if (!squeezeTunnel.inside)
                {
                    squeezeTunnel.otherSide.ActivateTransitionActivatables();
                    squeezeTunnel.transitionCamera.gameObject.SetActive(false);
                    squeezeTunnel.hidingCamera.gameObject.SetActive(true);
                    if (squeezeTunnel.peekHoleCover != null)
                    {
                        squeezeTunnel.peekHoleCover.SetActive(true);
                    }

                    if (squeezeTunnel.otherSide.peekHoleCover != null)
                    {
                        squeezeTunnel.otherSide.peekHoleCover.SetActive(true);
                    }

                    squeezeTunnel.inside = true;
                }
                else
                {
                    // The player is teleported to the other side's position, and that side now
                    // counts as inside.
                    if (squeezeTunnel.otherSide != null)
                    {
                        squeezeTunnel.ActivateTransitionActivatables();

                        squeezeTunnel.hidingCamera.gameObject.SetActive(false);
                        squeezeTunnel.otherSide.gameObject.SetActive(true);

                        squeezeTunnel.otherSide.hidingCamera.gameObject.SetActive(true);
                        squeezeTunnel.hidingCamera.gameObject.SetActive(false);

                        squeezeTunnel.inside = false;
                        squeezeTunnel.otherSide.inside = true;

                        transform.position = squeezeTunnel.otherSide.transform.position;
                    }

                    squeezeTunnel.currentStage = 0;

                    // Stage is reset to 0 before the other side is used, so this side's next use
                    // starts as an entry.
                    TryUseMobilitySpot(squeezeTunnel.otherSide, true);
                }
            }

            if (status == ScreenFade.FadeStatus.FadedIn)
            {
                Singleton<WorldspaceIconManager>.instance.EnterMobilityActionRange(squeezeTunnel, false, "MoveBackward");
                // Inside a tunnel, only Mobility and Camera return, 0.2 s after the fade in, and
                // the icon prompts moving backward.
                Singleton<ControlManager>.instance.EnablePlayerControlsAfterDelay(.2f, this, new ControlManager.ControlType[] { ControlManager.ControlType.Mobility, ControlManager.ControlType.Camera });
            }
        }
        else
        {
            // Outside a tunnel, a finished fade in gives back Movement, Mobility and Camera at
            // once.
            if (status == ScreenFade.FadeStatus.FadedIn)
            {
                Singleton<ControlManager>.instance.EnablePlayerControls(this, new ControlManager.ControlType[] { ControlManager.ControlType.Movement, ControlManager.ControlType.Mobility, ControlManager.ControlType.Camera });
            }
        }
    }

    /// <summary>
    /// A back press with Mobility enabled locks all controls and starts a fade using the tunnel's
    /// backOutFade time both ways, which ScreenFade_fadeEvent then acts on.
    /// </summary>
    private void SqueezeTunnelUpdate()
    {
        MobilitySpot_SqueezeTunnel squeezeTunnel = inUseMobilitySpot as MobilitySpot_SqueezeTunnel;

        if (squeezeTunnel != null)
        {
            if (rawBackInputSinceLastFixedUpdate && Singleton<ControlManager>.instance.IsPlayerControlEnabled(ControlManager.ControlType.Mobility))
            {
                Singleton<ControlManager>.instance.DisableAllPlayerControls(this);
                ScreenFade.TransitionFade(squeezeTunnel.backOutFade, 0f, squeezeTunnel.backOutFade);
            }

            if (!aligning && squeezeTunnel.inside && squeezeTunnel.currentStage == 1)
            {
                // While inside at stage 1, the player is pulled 10% of the remaining distance per
                // step toward the tunnel centre. For example, 1 m away becomes 0.9 m after one
                // step and about 0.12 m after 20 steps.
                transform.position = Vector3.Lerp(transform.position, squeezeTunnel.transform.position, .1f);
                velocity = Vector3.zero;
            }
        }
    }
    
    /// <summary>
    /// Hides the mobility icon only when the spot in use is a squeeze tunnel.
    /// </summary>
    public void ResetSqueezeHoleMobilityIcons()
    {
        if (inUseMobilitySpot != null && inUseMobilitySpot is MobilitySpot_SqueezeTunnel)
        {
            Singleton<WorldspaceIconManager>.instance.LeaveMobilityActionRange(inUseMobilitySpot, false);
        }
    }
    #endregion
    #endregion
}

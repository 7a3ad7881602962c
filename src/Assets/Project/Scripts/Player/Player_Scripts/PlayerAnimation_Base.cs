/*
 * Drives the player's Animator from the movement component. Each LateUpdate it turns forward
 * speed, turn rate and vertical velocity into damped, dead-zoned Forward, Turn and VerticalSpeed
 * parameters, or, while on a ladder, runs an up/idle/down ladder state machine instead. Its public
 * methods crossfade into named states (landing, pushing, rolling, smelling, ladder mount and
 * dismount) and match body parts to ladder rungs over normalized clip windows. The IsGrounded
 * setter links ground detection to the airborne and landing transitions, and canLadderTransition
 * is a shared gate that climbing input closes and rung increments or mount completion reopen.
 * Bools from SetBool, triggers from SetTrigger and changes to applyRootMotion are queued and only
 * reach the Animator inside OnAnimatorMove.
 */
using UnityEngine;
using PlayerMovement_Enum;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ExecuteAlways makes the Unity messages below, including LateUpdate and OnAnimatorMove, also run
/// outside play mode.
/// </summary>
[ExecuteAlways]
[RequireComponent(typeof(Animator))]
public class PlayerAnimation_Base : CharacterAnimation
{
    //--INSPECTOR: References--//
    //generic debug child
    public bool debug;
    /// <summary>
    /// Source of speeds, grounded and airborne flags, rung indices and ladder data; LateUpdate does
    /// nothing while it is unset.
    /// </summary>
    public PlayerMovement_Base myPlayerMovement;
    public Rigidbody myRigidBody;
    public PlayerBaseAudio myAudio;

    //Animator.SetFloat Wrappers
    public bool onLadder { get; protected set; }
    /// <summary>
    /// Dead zone for FloorAbsoluteValue: Forward and Turn values whose magnitude is at or below
    /// this are sent as 0.
    /// </summary>
    [Range(0,1)]
    public float inputFloor;
      
    /// <summary>
    /// Scales forward speed after it is normalized by walk speed, before clamping to [-1, 1].
    /// </summary>
    public float forwardMultiplier = 1;
    public float turnMultiplier = 1;
    /// <summary>
    /// Damp time in seconds for the Turn parameter in LateUpdate; SetTurn(float) uses
    /// transitionDefault instead.
    /// </summary>
    public float turnDampTime = .1f;
    public float rollRumbleDuration = .1f;
    /// <summary>
    /// Damp time in seconds for VerticalSpeed while airborne or scrambling.
    /// </summary>
    public float jumpDamping = .1f;
    /// <summary>
    /// Sent as Forward instead of the computed speed while pushing is set.
    /// </summary>
    [HideInInspector]
    public float externalForward;


    /// <summary>
    /// Low and high intensities are passed with rollRumbleDuration to the rumble manager when a
    /// landing roll starts.
    /// </summary>
    [Header("Rumble")]

    [Range(0f, 1f)]
    public float rollRumbleLowIntensity;
    [Range(0f, 1f)]
    public float rollRumbleHighIntensity;
    [Header("IK")]

    public float IKWeight;
    public bool useLadderIK;

    /// <summary>
    /// Local offset from a rung: 0.21 units along the rung's negative z axis, used as the root
    /// target when aligning to a rung or mounting from the bottom.
    /// </summary>
    private Vector3 ladderRungOffset = new Vector3(0f, 0f, -0.21f);

    //protected class level variables (tied to movement calculations)
    [SerializeField]
    protected Vector3 myMovementVector;
    /// <summary>
    /// Crossfade lengths in seconds, since every crossfade here uses CrossFadeInFixedTime;
    /// transitionLadder is also the Forward damp time and the length of the rung alignment window.
    /// </summary>
    protected const float transitionDefault = 0.25f;
    protected const float transitionLadder = 0.1f;

    //movement speed fixed value for comparison
    protected float speedCap;

    //--Animator.SetFloat()--//
    //bind shared movement values, since all values have to mirror for the two models
    protected const string f_forward = "Forward";
    protected const string f_turn = "Turn";
    protected const string f_verticalJump = "VerticalSpeed";

    //--Animator.SetBool()--//
    //Environment
    protected const string b_grounded = "IsGrounded";
    //Locomotion
    protected const string b_scurry = "Scurry";
    protected const string b_sneak = "Sneak";
    protected const string b_balanceBeam = "OnBalance";
    protected const string b_sidle = "LedgeSidle";
    protected const string b_ledgeHang = "LedgeHang";
    //Climbing
    protected const string b_wallScramble = "IsClimbing";
    //Actions
    protected const string b_pushing = "Pushing";

    //--Animator.SetTrigger()--//
    protected const string t_climbUp = "Climb_Up";

    //--Animator.CrossFade()--//
    //Default States
    protected const string a_normal = "Normal";
    protected const string a_pushing = "Heavy_Crate_Idle";

    protected const string a_getAttention = "Get Attention";

    // Climbing
    protected const string a_MountLadderBottom = "Bottom_Mount_Manual";
    protected const string a_MountLadderTop = "Top_Mount_Manual";
    protected const string a_DismountLadderBottom = "Bottom_Dismount_Manual";
    protected const string a_DismountLadderTop = "Top_Dismount_Manual";
    protected const string a_LadderIdle = "Ladder_Idle_Manual";
    protected const string a_LadderClimpUp = "Climb_Up_Ladder_Manual";
    protected const string a_LadderClimbDown = "Climb_Down_Ladder_Manual";    

    //Ground Movement
    protected const string a_Airborn = "Jump And Fall";
    protected const string a_LandingRoll = "Mouse_Fall_Land_v2";

    protected const string a_Smelling = "Smelling";
    protected const string a_ActiveSense = "Active Sense";



    //track the current state of the pushing flag
    protected bool pushing;

    //rolling animation constants
    protected const string a_rollState = "Roll";
    protected const float rollTransitionTime = 0.25f;
    //falling threshold and flag for executing rolling transition
    protected const float landingRollVelocityThreshold = -6;
    /// <summary>
    /// Forces the next landing into the roll whatever the fall speed; LandFromAirborne clears it
    /// after every landing.
    /// </summary>
    public bool forceLandingRoll = false;

    private bool isScrambling;
    /// <summary>
    /// True when falling at 6 units per second or faster, e.g. velocity.y -7 rolls while -5 does
    /// not unless forceLandingRoll is set.
    /// </summary>
    protected bool rollOnLanding
    {
        get
        {
            return myRigidBody.velocity.y <= landingRollVelocityThreshold || forceLandingRoll;
        }
    }


    //Ladder transition logic state machine

    [Header("Ladder Climbing")]
    [SerializeField]
    protected Transform currentRung;
    [SerializeField]
    protected LadderState currentLadderState = LadderState.none;
    /// <summary>
    /// none is set on mount, dismount and reset so the first climbing input always crossfades into
    /// a clip; Up and Down stay set while the matching input is held so the clip is not restarted
    /// every frame.
    /// </summary>
    [SerializeField]
    protected enum LadderState
    {
        none,
        Up,
        Idle,
        Down
    }
    /// <summary>
    /// Stick input above 0.3 climbs up, at or below -0.3 climbs down, anything between idles.
    /// </summary>
    protected const float directionalLadderThreshold = 0.3f;
    [SerializeField]
    protected  bool canLadderTransition;

    

    //grounded state machinic
    protected bool m_isGrounded;
    /// <summary>
    /// Acts only on a change of value: losing ground while the movement reports airborne starts the
    /// airborne state once, and gaining ground while not airborne but still flagged m_Airborne
    /// lands. The Animator bool is written only on a change, but the stored value is always
    /// updated.
    /// </summary>
    public bool IsGrounded
    {
        get { return m_isGrounded; }
        set
        {
            if (value != m_isGrounded)
            {
                if (myPlayerMovement.isAirborne)
                {
                    if (!value)
                    {
                        // m_Airborne prevents restarting the Jump And Fall crossfade if grounded
                        // flickers while already airborne.
                        if (!m_Airborne)
                        {
                            BecomeAirborne();
                        }
                    }
                }
                else if (value && m_Airborne)
                {
                    LandFromAirborne();
                }
                myAnimator.SetBool(b_grounded, value);
            }
            m_isGrounded = value;
        }
    }


    //Airborne Logic
    protected bool m_Airborne;



    //Validate the inputted components

    protected override void Start()
	{
        // The Animator is fetched before IsGrounded is assigned because the setter writes to it.
        if (myAnimator == null)
        {
            myAnimator = GetComponent<Animator>();
        }
        // m_isGrounded starts false, so the IsGrounded bool is only written here when the movement
        // already reports grounded.
        IsGrounded = myPlayerMovement.isGrounded;
	}

    // External Controller Methods
    public void UpdateMovementMode(PlayerMovement_Enum.MovementMode newMode)
    {
        // Each handled mode sets its own flag and clears the other three, so at most one
        // locomotion flag is true afterwards.
        switch (newMode)
        {
            case MovementMode.Walking:
                myAnimator.SetBool(b_scurry, false);
                myAnimator.SetBool(b_sneak, false);
                myAnimator.SetBool(b_balanceBeam, false);
                myAnimator.SetBool(b_sidle, false);
                break;
            case MovementMode.Sneaking:
                myAnimator.SetBool(b_sneak, true);
                myAnimator.SetBool(b_scurry, false);
                myAnimator.SetBool(b_balanceBeam, false);
                myAnimator.SetBool(b_sidle, false);
                break;
            case MovementMode.Scurrying:
                myAnimator.SetBool(b_scurry, true);
                myAnimator.SetBool(b_sneak, false);
                myAnimator.SetBool(b_balanceBeam, false);
                myAnimator.SetBool(b_sidle, false);
                break;
            case MovementMode.Balancing:
                myAnimator.SetBool(b_balanceBeam, true);
                myAnimator.SetBool(b_scurry, false);
                myAnimator.SetBool(b_sneak, false);
                myAnimator.SetBool(b_sidle, false);
                break;
            case MovementMode.Sidling:
                myAnimator.SetBool(b_sidle, true);
                myAnimator.SetBool(b_scurry, false);
                myAnimator.SetBool(b_sneak, false);
                myAnimator.SetBool(b_balanceBeam, false);
                break;
            // An unhandled mode clears only scurry and sneak and logs a warning.
            default:
                myAnimator.SetBool(b_scurry, false);
                myAnimator.SetBool(b_sneak, false);
                Debug.LogWarning("Someone added a movement mode you haven't accounted for: " + newMode.ToString() + "!");
                break;
        }
    }

    /// <summary>
    /// Velocities are zeroed before turning kinematic, so no leftover motion resumes when physics
    /// is restored.
    /// </summary>
    public void MakeKinematic()
    {
        if (debug)
            Debug.Log("Make me Kinematic");
        if (myRigidBody != null)
        {
            myRigidBody.velocity = Vector3.zero;
            myRigidBody.angularVelocity = Vector3.zero;
            myRigidBody.isKinematic = true;
        }
    }

    /// <summary>
    /// Kinematic state follows the root motion flag: root motion on leaves the body kinematic, off
    /// hands it back to physics.
    /// </summary>
    public void ResetKinematicState()
    {
        if (debug)
            Debug.Log("Reset Kinematic");
        if (myRigidBody != null)
        {
            // Uses the queued _ARM value, which may not yet be on the Animator until the next
            // OnAnimatorMove.
            myRigidBody.isKinematic = applyRootMotion;
        }
    }

    public void SetRootMotion(bool value)
    {
        applyRootMotion = value;
    }

    public void SetTurn(float turnValue)
    {
        SetTurn(turnValue, transitionDefault);
    }
    /// <summary>
    /// Damped set: with dampTime 0.25 the Turn parameter eases toward turnValue over roughly a
    /// quarter second rather than snapping.
    /// </summary>
    public void SetTurn(float turnValue, float dampTime)
    {
        myAnimator.SetFloat(f_turn, turnValue, dampTime, Time.deltaTime);
    }

    public void BecomeAirborne()
    {
        if (showDebugLogs)
            Debug.Log("PlayerAnimation_Base.BecomeAirborne()", this);
        m_Airborne = true;
        myAnimator.CrossFadeInFixedTime(a_Airborn, transitionDefault);
    }

    /// <summary>
    /// Chooses between the landing roll with rumble and the ordinary landing transition, then
    /// clears the forced roll so it applies to one landing only.
    /// </summary>
    public void LandFromAirborne()
    {
        if (showDebugLogs)
            Debug.Log("PlayerAnimation_Base.LandFromAirborne()", this);
        m_Airborne = false;
        if (rollOnLanding)
        {
            myAnimator.CrossFadeInFixedTime(a_LandingRoll, transitionDefault);
            Singleton<RumbleManager>.instance.AddRumbleEvent(rollRumbleLowIntensity, rollRumbleHighIntensity, rollRumbleDuration);
        }
        else
        {
            PerformLandingAnimationTransition();
        }

        forceLandingRoll = false;
    }

    /// <summary>
    /// Landing returns to the pushing idle if still pushing, else to the sneak or default movement
    /// state by the current movement mode; subclasses may override it.
    /// </summary>
    protected virtual void PerformLandingAnimationTransition()
    {
        if (pushing)
        {
            myAnimator.CrossFadeInFixedTime(a_pushing, transitionDefault);
        }
        else
        {
            if (myPlayerMovement.currentMovementMode == MovementMode.Sneaking)
            {
                myAnimator.CrossFadeInFixedTime(a_sneakMovement, transitionDefault);
            }
            else
            {
                myAnimator.CrossFadeInFixedTime(a_defaultMovement, transitionDefault);
            }
        }
    }

    /// <summary>
    /// The flag is kept so LateUpdate sends externalForward and a landing returns to the pushing
    /// pose.
    /// </summary>
    public void PushObject(bool new_pushing)
    {
        Debug.Log(string.Format("<color=green>Start pushing: {0}</color>", new_pushing));
        pushing = new_pushing;
        if (new_pushing)
        {
            myAnimator.CrossFadeInFixedTime(a_pushing, transitionDefault);
        }
        else
        {
            myAnimator.CrossFadeInFixedTime(a_normal, transitionDefault);
        }
    }

    public void Roll()
    {
        myAnimator.CrossFadeInFixedTime(a_rollState, transitionDefault);
    }

    public void Wave()
    {
        myAnimator.CrossFadeInFixedTime(a_getAttention, transitionDefault);
    }

    public void StartSidle()
    {
    }

    /// <summary>
    /// Off returns to the default movement state rather than the state that was playing before
    /// smelling.
    /// </summary>
    public void AnimateSmell(bool turnOn)
    {
        if(turnOn)
        {
            myAnimator.CrossFadeInFixedTime(a_Smelling, transitionDefault);

        }
        else
        {
            myAnimator.CrossFadeInFixedTime(a_defaultMovement, transitionDefault);
        }
    }

    public void AnimateSmellMovement(bool turnOn)
    {
        if (turnOn)
        {
            myAnimator.CrossFadeInFixedTime(a_ActiveSense, transitionDefault);

        }
        else
        {
            myAnimator.CrossFadeInFixedTime(a_defaultMovement, transitionDefault);
        }
    }

    public void RollingAnimationStarted()
    {
        myAudio.PlayRollingSound(this.transform);
    }

    /// <summary>
    /// The flag also makes LateUpdate feed VerticalSpeed; the IsClimbing bool goes through the
    /// queue and reaches the Animator in the next OnAnimatorMove.
    /// </summary>
    public void UpdateWallClimb(bool newValue)
    {
        isScrambling = newValue;
        SetBool(b_wallScramble, newValue);
    }

    public void ClimbDownTarget(Vector3 newPosition, Quaternion newRotation)
    {

        // Matches right-hand position only (rotation weight 0) from the later of the current
        // normalized time and 0.15 until 0.65; e.g. at normalized time 0.05 the match starts at
        // 0.15.
        myAnimator.MatchTarget(newPosition, newRotation, AvatarTarget.RightHand, new MatchTargetWeightMask(new Vector3(1, 1, 1), 0f), Mathf.Max(myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime, .15f), .65f);
    }

    /// <summary>
    /// Physics is stopped before the mount clip so gravity does not pull the body off the ladder
    /// during the alignment.
    /// </summary>
    public void MountLadder(bool atTop)
    {        
        MakeKinematic();

        if (atTop)
        {
            myAnimator.CrossFadeInFixedTime(a_MountLadderTop, transitionDefault);
        }
        else
        {
            myAnimator.CrossFadeInFixedTime(a_MountLadderBottom, transitionDefault);
        }
    }
    public void DismountLadder(bool atTop)
    {
        MakeKinematic();
        // Closing the gate and clearing onLadder stops LateUpdate from running the ladder state
        // machine during the dismount clip.
        DisableLadderTransition();


        onLadder = false;
        currentLadderState = LadderState.none;

        if (atTop)
        {
            myAnimator.CrossFadeInFixedTime(a_DismountLadderTop, transitionDefault);
        }
        else
        {
            myAnimator.CrossFadeInFixedTime(a_DismountLadderBottom, transitionDefault);
        }
    }

    /// <summary>
    /// Targets the rung above the current index and matches right-foot position only, from the
    /// present point of the clip up to normalized time 0.61.
    /// </summary>
    public void AlignMountTopOfLadder()
    {
        Debug.Log("[Ladder] Animator AlignMountTopOfLadder()", this);

        // Next Rung
        currentRung = myPlayerMovement.GetRungTransformByIndex(myPlayerMovement.currentLadderRungIndex + 1);

        if (currentRung != null)
        {
            Debug.DrawLine(transform.position, currentRung.position, Color.red, 3.0f);

            //get current animation state
            AnimatorStateInfo ASI = myAnimator.GetCurrentAnimatorStateInfo(0);

            //begin animation matching using normalized start and end timings in the animation state
            myAnimator.MatchTarget(currentRung.position, currentRung.rotation,
            AvatarTarget.RightFoot,
            new MatchTargetWeightMask(new Vector3(1f, 1f, 1f), 0f),
            ASI.normalizedTime,
            0.61f);
        }
    }

    [SerializeField]
    private Vector3 topRungMountingOffset;

    /// <summary>
    /// An active match is interrupted without completing it before the root is matched, position
    /// and rotation, to the rung's topRungMountingOffset point up to normalized time 0.87.
    /// </summary>
    public void AlignTopRung()
    {
        currentRung = myPlayerMovement.GetCurrentRungTransform();

        Debug.Log("[Ladder] Animator AlignTopRung()", this);
        Debug.DrawLine(transform.position, currentRung.TransformPoint(ladderRungOffset), Color.red, 3.0f);

        if (myAnimator.isMatchingTarget)
        {
            myAnimator.InterruptMatchTarget(false);
        }
        AnimatorStateInfo ASI = myAnimator.GetCurrentAnimatorStateInfo(0);
                
        myAnimator.MatchTarget(currentRung.TransformPoint(topRungMountingOffset), currentRung.rotation,
            AvatarTarget.Root,
            new MatchTargetWeightMask(new Vector3(1f, 1f, 1f), 1.0f),
             ASI.normalizedTime,
             0.87f);
    }

    /// <summary>
    /// Uses a fixed window of 0.39 to 0.6 in the mount clip, not the current time, and matches the
    /// root to the rung offset point with full rotation.
    /// </summary>
    public void AlignMountBottomOfLadder()
    {
        currentRung = myPlayerMovement.GetCurrentRungTransform();

        if (currentRung != null)
        {
            AnimatorStateInfo ASI = myAnimator.GetCurrentAnimatorStateInfo(0);

            myAnimator.MatchTarget(currentRung.TransformPoint(ladderRungOffset), currentRung.rotation,
                AvatarTarget.Root,
                new MatchTargetWeightMask(new Vector3(1f, 1f, 1f), 1.0f),
                0.39f,
                0.6f);

        }
        else
        {
            Debug.Log("No ladder rung yet");
        }
    }

    /// <summary>
    /// Position comes from the origin of the rung above the current index while rotation comes from
    /// the top dismount point; a running match is completed first, and the new one ends at
    /// normalized time 0.28.
    /// </summary>
    public void AlignDismountTopOfLadder()
    {
        currentRung = myPlayerMovement.GetRungTransformByIndex(myPlayerMovement.currentLadderRungIndex + 1);

        Transform DismountPoint = myPlayerMovement.GetLadderTopDismountPointTransform();

        //Assuming the character is about to dismount properly and there is a legit ladder top and dismount point, align
        if (myAnimator.isMatchingTarget)
        {
            myAnimator.InterruptMatchTarget(true);
        }

        AnimatorStateInfo ASI = myAnimator.GetCurrentAnimatorStateInfo(0);

        myAnimator.MatchTarget(currentRung.TransformPoint(Vector3.zero), DismountPoint.rotation,
            AvatarTarget.Root,
            new MatchTargetWeightMask(new Vector3(1f, 1f, 1f), 1.0f),
            ASI.normalizedTime, 
            0.28f);
    }

    /// <summary>
    /// The bottom dismount point serves as both position and rotation target, matched over the
    /// fixed window 0.5 to 0.66.
    /// </summary>
    public void AlignDismountBottomOfLadder()
    {
        currentRung = myPlayerMovement.GetLadderBottomDismountPointTransform();

        //Assuming the character is about to dismount properly and there is a legit ladder top and dismount point, align
        if (myAnimator.isMatchingTarget)
        {
            myAnimator.InterruptMatchTarget(true);
        }

        AnimatorStateInfo ASI = myAnimator.GetCurrentAnimatorStateInfo(0);

        myAnimator.MatchTarget(currentRung.TransformPoint(Vector3.zero), currentRung.rotation,
            AvatarTarget.Root,
            new MatchTargetWeightMask(new Vector3(1f, 1f, 1f), 1.0f),
            0.5f,
            0.66f);
    }


    /// <summary>
    /// The movement side is told first, then the walking substate begins, which the BeginWalking
    /// override skips while a mobility spot is in use.
    /// </summary>
    public void DismountingLadderAnimationEnded()
    {
        myPlayerMovement.DismountLadder();
        BeginWalking();
    }

    /// <summary>
    /// Resets the ladder state and opens the transition gate so the next LateUpdate reads climbing
    /// input, then tells the movement component the mount has finished.
    /// </summary>
    public void BeginClimbingLadder()
    {
        Debug.Log("[Ladder] Animator BeginClimbingLadder()", this);
        currentLadderState= LadderState.none;
        onLadder = true;
        
        EnableLadderTranstion();
        
        myPlayerMovement.MountLadderAnimationComplete();
    }

    /// <summary>
    /// Runs every LateUpdate while on a ladder but acts only when the gate is open; leaving the
    /// gate open would restart climb logic every frame instead of once per rung.
    /// </summary>
    public void CalculateLadderDirection(float directionalInput)
    {
        // on ladder and NOT inside a transition
        if (myPlayerMovement.currentLadder != null && canLadderTransition)
        {
            if (directionalInput > directionalLadderThreshold)    //UP
            {
                Debug.Log("[Ladder] Animator Climb Up", this);
                if (currentLadderState != LadderState.Up)
                {
                    // Climbing continues while the index is below Count - 2; e.g. with 10 rungs
                    // indices up to 7 climb, and index 8 reaches the top handling.
                    if (myPlayerMovement.currentLadderRungIndex < myPlayerMovement.currentLadder.rungs.Count - 2)
                    {
                        myAnimator.CrossFadeInFixedTime(a_LadderClimpUp, transitionLadder);
                        currentLadderState = LadderState.Up;
                    }
                    else
                    {
                        // A disabled top holds the idle pose instead of dismounting, and the state
                        // is left unchanged so the check repeats.
                        if (myPlayerMovement.currentLadder.disableTop == true)
                        {
                            myAnimator.CrossFadeInFixedTime(a_LadderIdle, transitionLadder);
                        }
                        else
                        {
                            DismountLadder(true);
                        }
                    }
                }
                // The gate closes here even when the state was already Up, and stays open at a
                // disabled top so input keeps being read there.
                if(!myPlayerMovement.currentLadder.disableTop)
                {
                    DisableLadderTransition();
                }
            }
            else if (directionalInput <= -directionalLadderThreshold) //DOWN
            {
                Debug.Log("[Ladder] Animator Climb Down", this);
                // Mirrors the up branch: index 0 is the bottom, where a disabled bottom idles and
                // otherwise the body dismounts downward.
                if (currentLadderState != LadderState.Down)
                {
                    if (myPlayerMovement.currentLadderRungIndex > 0)
                    {
                        myAnimator.CrossFadeInFixedTime(a_LadderClimbDown, transitionLadder);
                        currentLadderState = LadderState.Down;
                    }
                    else
                    {
                        if (myPlayerMovement.currentLadder.disableBottom == true)
                        {
                            myAnimator.CrossFadeInFixedTime(a_LadderIdle, transitionLadder);
                        }
                        else
                        {
                            DismountLadder(false);
                        }
                    }
                }
                if (!myPlayerMovement.currentLadder.disableBottom)
                {
                    DisableLadderTransition();
                }
            }
            else if (directionalInput < directionalLadderThreshold && directionalInput >= -directionalLadderThreshold && currentLadderState != LadderState.Idle) //IDLE
            {
                // Coming from Down the idle fade is 0.2 seconds instead of transitionLadder's 0.1.
                if (currentLadderState == LadderState.Down)
                {
                    myAnimator.CrossFadeInFixedTime(a_LadderIdle, 0.2f);
                }
                else
                {
                    myAnimator.CrossFadeInFixedTime(a_LadderIdle, transitionLadder);
                }
                currentLadderState = LadderState.Idle;
            }
            else
            {
                if (debug)
                {
                    Debug.Log(string.Format("Current input: {0}/{1}, Current State = {2}", directionalInput, directionalLadderThreshold, currentLadderState));
                }
            }
        }
    }

    /// <summary>
    /// Closed by climbing and dismounting; reopened by BeginClimbingLadder and IncrementLadderRung.
    /// </summary>
    public void DisableLadderTransition()
    {
        canLadderTransition = false;
    }

    public void EnableLadderTranstion()
    {
        Debug.Log("Enable transition again", this);
        canLadderTransition = true;
    }

    /// <summary>
    /// A running match is completed first, then the root is matched to the rung offset point
    /// starting 0.01 seconds ahead and ending transitionLadder seconds ahead in normalized units;
    /// e.g. with a 1 second clip at normalized time 0.2 the window is 0.21 to 0.3.
    /// </summary>
    public void AlignLadderRung()
    {
        Debug.Log("[Ladder] Animator AlignLadderRung()", this);
        currentRung = myPlayerMovement.GetCurrentRungTransform();
        if (currentRung != null)
        {
            if (myAnimator.isMatchingTarget)
            {
                myAnimator.InterruptMatchTarget(true);
            }

            AnimatorStateInfo ASI = myAnimator.GetCurrentAnimatorStateInfo(0);

            myAnimator.MatchTarget(currentRung.TransformPoint(ladderRungOffset), currentRung.rotation, AvatarTarget.Root,
                new MatchTargetWeightMask(new Vector3(1f, 1f, 1f), 1f), ASI.normalizedTime + 0.01f / ASI.length, ASI.normalizedTime + transitionLadder / ASI.length);         
        }
    }

    /// <summary>
    /// Positive steps up one rung, negative steps down, zero does nothing; UpRung or DownRung is
    /// always called first, so the rung moves before input is checked.
    /// </summary>
    public void IncrementLadderRung(int increment)
    {
        if (increment > 0)
        {
            // The top or bottom is handled only when the rung could not move and the stick still
            // pushes that way; every other case reopens the gate for the next climb.
            if(!myPlayerMovement.UpRung() && myPlayerMovement.publicRawMoveInput.y > directionalLadderThreshold)
            {
                if(myPlayerMovement.currentLadder.disableTop == true)
                {
                    myAnimator.CrossFadeInFixedTime(a_LadderIdle, transitionLadder);
                }
                else
                {
                    DismountLadder(true);
                }
            }
            else
            {
                EnableLadderTranstion();
            }
        }
        else if (increment < 0)
        {
            if (!myPlayerMovement.DownRung() && myPlayerMovement.publicRawMoveInput.y < -directionalLadderThreshold)
            {
                if (myPlayerMovement.currentLadder.disableBottom == true)
                {
                    myAnimator.CrossFadeInFixedTime(a_LadderIdle, transitionLadder);
                }
                else
                {
                    DismountLadder(false);
                }
            }
            else
            {
                EnableLadderTranstion();
            }
        }
    }

    /// <summary>
    /// LateUpdate runs after movement has updated its speeds this frame; pushing takes priority and
    /// skips all other parameters.
    /// </summary>
    protected virtual void LateUpdate()
    {
        if (myPlayerMovement != null)
        {
            if (pushing)
            {
                myAnimator.SetFloat(f_forward, externalForward);
                return;
            }

            if (onLadder)
            {
                CalculateLadderDirection(myPlayerMovement.publicRawMoveInput.y);
            }
            else
            {
                //walk speed/fastest speed
                speedCap = myPlayerMovement.walkSpeed;
                // Forward speed with the terrain modifier removed, as a fraction of walk speed;
                // e.g. forwardSpeed 3, modifier 1, walkSpeed 2, multiplier 1 gives 1.5, which is
                // clamped to 1.
                myMovementVector.z = (myPlayerMovement.forwardSpeed / myPlayerMovement.m_TerrainSpeedModifier) / speedCap * forwardMultiplier;
                //translate forward speed
                myAnimator.SetFloat(f_forward, Mathf.Clamp(FloorAbsoluteValue(myMovementVector.z), -1, 1), transitionLadder, Time.deltaTime);

                //grounded
                if (IsGrounded == true && myPlayerMovement.inSidleArea == false)
                {
                    //full turn speed/full turn angle
                    myMovementVector.x = (myPlayerMovement.turnAngle / Time.deltaTime) / myPlayerMovement.turnSpeed * turnMultiplier;

                    //translate turn speed
                    if (float.IsNaN(myMovementVector.x))
                        myMovementVector.x = 0;

                    // Turn rate is turnAngle per second over turnSpeed, e.g. 2 degrees in a 0.02 s
                    // frame with turnSpeed 200 gives 0.5; NaN, as from 0/0 when turnAngle and
                    // deltaTime are both zero, is sent as 0. Turn is not updated while sidling.
                    myAnimator.SetFloat(f_turn, FloorAbsoluteValue(Mathf.Clamp(myMovementVector.x, -1, 1)), turnDampTime, Time.deltaTime);
                }

                //airborne
                else
                {
                    // Raw rigidbody vertical velocity, not normalized, so the Animator blends on
                    // actual units per second.
                    myAnimator.SetFloat(f_verticalJump, myRigidBody.velocity.y, jumpDamping, Time.deltaTime);
                }

                // Scrambling feeds VerticalSpeed even while grounded, so a grounded scramble still
                // gets the value.
                if (isScrambling)
                {
                    myAnimator.SetFloat(f_verticalJump, myRigidBody.velocity.y, jumpDamping, Time.deltaTime);
                }
            }
        }
    }

    /// <summary>
    /// Does nothing but yield once; subclasses may override it.
    /// </summary>
    public virtual IEnumerator OnAnimatorIK(int layerIndex)
    {
        yield return null;
    }

    /// <summary>
    /// Zeroes values inside the dead zone and passes others unchanged; with inputFloor 0.1, 0.05
    /// and 0.1 give 0 while -0.3 stays -0.3.
    /// </summary>
    public float FloorAbsoluteValue(float input)
    {
        float output = 0;
        if (Mathf.Abs(input) > inputFloor)
        {
            output = input;
        }
        return output;
    }
    public void CreateBreadcrumb() { }

    public override void Reset()
    {
        base.Reset();

        // Coroutines cannot start on an inactive object, so the power cycle and the ladder reset
        // both happen only when active.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(AnimatorPowerCycle());

            DisableLadderTransition();

            onLadder = false;
            currentLadderState = LadderState.none;
        }
    }
    
    /// <summary>
    /// Temporarily animates on unscaled time so the reset takes effect even when time scale is
    /// zero, then restores the stored mode; without an Animator the fallback is AnimatePhysics, but
    /// nothing is assigned.
    /// </summary>
    private IEnumerator AnimatorPowerCycle()
    {
        AnimatorUpdateMode tempMode = AnimatorUpdateMode.AnimatePhysics;
        if (myAnimator != null)
        {
            tempMode = myAnimator.updateMode;
            myAnimator.updateMode = AnimatorUpdateMode.UnscaledTime;
        }

        yield return new WaitForEndOfFrame();
        if (myAnimator != null)
        {
            // Update(0) evaluates the Normal pose immediately instead of waiting for the next
            // Animator tick.
            myAnimator.Play(a_normal);
            myAnimator.Update(0f);
        }
        yield return null;

        // The restore waits a further 0.25 real seconds, using rollTransitionTime as the delay.
        yield return new WaitForSecondsRealtime(rollTransitionTime);
        if (myAnimator != null)
        {
            myAnimator.updateMode = tempMode;
        }
    }

    private bool underTimelineControl;
    private RigidbodyConstraints previousConstraints;

    /// <summary>
    /// The guard keeps a repeated call from overwriting previousConstraints with None, which would
    /// lose the constraints restored later.
    /// </summary>
    public void BeginTimelineControl()
    {
        if (!underTimelineControl)
        {
            if (myPlayerMovement != null && myRigidBody != null)
            {
                myRigidBody.useGravity = false;
                myRigidBody.isKinematic = true;
                myRigidBody.velocity = Vector3.zero;
                myRigidBody.angularVelocity = Vector3.zero;
                myRigidBody.Sleep();
                // Constraints are saved before being cleared so EndTimelineControl can restore
                // them.
                previousConstraints = myRigidBody.constraints;
                myRigidBody.constraints = RigidbodyConstraints.None;

                myPlayerMovement.SetColliderEnabledState(false);
            }
            underTimelineControl = true;
        }
    }

    /// <summary>
    /// Gravity is turned on and kinematic off rather than restored to their earlier values; the
    /// flag is cleared even if the references are missing.
    /// </summary>
    public void EndTimelineControl()
    {
        if (underTimelineControl)
        {
            if (myPlayerMovement != null && myRigidBody != null)
            {
                myRigidBody.useGravity = true;
                myRigidBody.isKinematic = false;
                myRigidBody.constraints = previousConstraints;

                myPlayerMovement.SetColliderEnabledState(true);
            }
            underTimelineControl = false;
        }
    }
    /// <summary>
    /// _ARM holds the requested root motion flag and _ARMDirty marks that the Animator has not yet
    /// received it.
    /// </summary>
    private bool _ARMDirty;
    private bool _ARM;
    public bool ignoreBuiltinRootMotion;
    /// <summary>
    /// The setter only records the value; OnAnimatorMove copies it to the Animator, and
    /// ResetKinematicState reads it.
    /// </summary>
    [SerializeField]
    public bool applyRootMotion
    {
        get { return _ARM; }
        set
        {
            _ARMDirty = true;
            _ARM = value;
        }
    }
    /// <summary>
    /// Triggers are queued in order, duplicates kept, and null or empty names ignored; the list is
    /// created on first use.
    /// </summary>
    private List<string> requestedTriggers;
    public void SetTrigger(string newTrigger)
    {
        if(!string.IsNullOrEmpty(newTrigger))
        {
            if(requestedTriggers == null)
            {
                requestedTriggers = new List<string>();
            }
            requestedTriggers.Add(newTrigger);
        }
    }
    /// <summary>
    /// Only the last value per bool name within a frame survives, since later calls overwrite the
    /// dictionary entry.
    /// </summary>
    private Dictionary<string, bool> requestedBools;
    public void SetBool(string newBool, bool value)
    {
        if (!string.IsNullOrEmpty(newBool))
        {
            if (requestedBools == null)
            {
                requestedBools = new Dictionary<string, bool>();
            }
            requestedBools[newBool] = value;
        }
    }
    /// <summary>
    /// With this callback defined, the Animator does not move the body by itself, so built-in root
    /// motion is applied here only when requested and not ignored; queued flags, bools and triggers
    /// are then flushed and cleared.
    /// </summary>
    public virtual void OnAnimatorMove()
    {
        if (myAnimator != null)
        {
            if (_ARM && !ignoreBuiltinRootMotion)
            {
                myAnimator.ApplyBuiltinRootMotion();
            }

            // The flag is pushed to the Animator after this frame's motion was handled, so the
            // change takes effect from the next frame.
            if (_ARMDirty)
            {
                _ARMDirty = false;
                myAnimator.applyRootMotion = _ARM;
            }

            if(requestedBools == null)
            {
                requestedBools = new Dictionary<string, bool>();
            }if (requestedBools.Count > 0)
            {
                foreach (var b in requestedBools.Keys)
                {
                    myAnimator.SetBool(b, requestedBools[b]);
                }
                requestedBools.Clear();
            }
            if(requestedTriggers == null)
            {
                requestedTriggers = new List<string>();
            }
            if(requestedTriggers.Count > 0)
            {
                // Triggers fire in the order requested, each once per queued entry.
                for (int t = 0; t < requestedTriggers.Count; t++)
                {
                    myAnimator.SetTrigger(requestedTriggers[t]);
                }
                requestedTriggers.Clear();
            }

        }
    }

    [ContextMenu("Disable Root Motion")]
    void debugRootMotionChange()
    {
        applyRootMotion = false;
    }
    [ContextMenu("Start Talking Substate Player Base")]
    public override void BeginTalking()
    {
        // The talking substate is not started while the player uses a mobility spot.
        if (myPlayerMovement.usingMobilitySpot == false)
        {
            base.BeginTalking();
        }
    }
    [ContextMenu("Start Walking Substate Player Base")]
    public override void BeginWalking()
    {
        if (myPlayerMovement.usingMobilitySpot == false)
        {
            base.BeginWalking();
        }
    }
}

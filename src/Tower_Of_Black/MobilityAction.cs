/*
 * Tracks the mobility spots the player is standing near, picks the closest ready one each frame
 * while mobility control is on, and walks the player through that spot's stage. A stage is chosen
 * by the current movement mode. Starting a stage turns off gravity and solid collision and
 * disables controls. The player is then aligned in the AnimationMobility or NonAnimationMobility
 * coroutine, which calls UseMobilitySpot to run the action for that stage type.
 * MobilityActionComplete gives controls back and restores physics after a delay. Shared fields
 * (inUseMobilitySpot, currentStageInfo, aligning) link these steps to the per-frame updates for
 * squeeze tunnels and hiding spots. Zipline rides and squeeze tunnels span several frames through
 * coroutines and ScreenFade events.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ThirdPersonCamera;

/// <summary>
/// The class is not partial and does not declare debug or keyName, so both are inherited through
/// PlayerAbility.
/// </summary>
public class MobilityAction : PlayerAbility
{
    /// <summary>
    /// Only the parameterless UseAbility checks this flag. StartZipline clears it; DismountZipline
    /// and EnableMobilityActionAfterAnimation set it again.
    /// </summary>
    public bool mobilityActionEnabled = true;
    /// <summary>
    /// Start replaces this with a new empty list, so entries set in the inspector are dropped.
    /// AddMobilitySpot keeps it free of duplicates.
    /// </summary>
    public List<MobilitySpot> nearbyMobilitySpots = null;
    /// <summary>
    /// Recomputed each frame in Update. Comparing it with prevClosestMobilitySpot tells Update when
    /// the focused icon must change.
    /// </summary>
    private MobilitySpot closestMobilitySpot = null;
    private MobilitySpot prevClosestMobilitySpot = null;

    /// <summary>
    /// The spot currently driving the player. While it is non-null, Update runs the per-type update
    /// for currentStageInfo, so currentStageInfo must be set whenever this is.
    /// </summary>
    private MobilitySpot inUseMobilitySpot = null;
    /// <summary>
    /// The stage taken from the spot for the movement mode recorded in MobilityActionBegin. It is
    /// cleared together with the spot on completion or reset.
    /// </summary>
    private MobilitySpotStageInfo currentStageInfo = null;
    /// <summary>
    /// Set to the mode at begin and put back to Walking by MobilityActionComplete.
    /// </summary>
    private PlayerMovement_Enum.MovementMode activeMovementMode;

    public Animator myAnimator = null;
    /// <summary>
    /// Start overwrites the inspector value with the PlayerAnimation on this object. EnablePhysics
    /// and SqueezeThroughAction may later fill it from PlayerMovement.
    /// </summary>
    public PlayerAnimation myPlayerAnimation = null;
    public Rigidbody myRigidBody = null;
    public Collider myCollider = null;

    /// <summary>
    /// Found on Camera.main in Start, so a main camera with a FreeForm component must exist by
    /// then.
    /// </summary>
    private FreeForm freeFormCameraController = null;
    private PlayerCharacter myPlayerCharacter = null;
    private PlayerMovement myPlayerMovement = null;
    private ScentObject myScentObject = null;
    /// <summary>
    /// Camera focus fallback when a stage has no lookTarget. Its collider is switched off while
    /// hiding or squeezing and on again on leaving.
    /// </summary>
    public Transform myHeadPoint = null;
    private float tempLookDistance = 0f;

    /// <summary>
    /// When this reports an interactable ready to use, GetClosestMobilitySpot picks nothing, so the
    /// interaction wins over the mobility spot.
    /// </summary>
    public Interact myInteract = null;

    public ScentEffectVisualizer myScentEffectVisualizer = null;

    #region Test Variables

    /// <summary>
    /// Setting testPositionCorrection or testRotationCorrection fires one correction over
    /// testDuration from Update, then the flag clears itself.
    /// </summary>
    public float testDuration;
    public Vector3 testDestination = Vector3.zero;
    public Vector3 testRotation = Vector3.zero;
    public bool testPositionCorrection = false;
    public bool testRotationCorrection = false;

    #endregion

    private bool interactKeybindConflict = false;
    /// <summary>
    /// Handle kept so ReleaseZipline can stop the ride loop early.
    /// </summary>
    private Coroutine ziplineRoutine = null;
    /// <summary>
    /// True while an alignment coroutine is moving the player. The per-frame follow in
    /// SqueezeTunnelUpdate and HidingSpotUpdate is skipped meanwhile, so the two don't both write
    /// the position.
    /// </summary>
    private bool aligning = false;

    #region Delegates
    public delegate void UsingMobilitySpot(MobilitySpot mobilitySpot);
    /// <summary>
    /// Raised from UseMobilitySpot with the in-use spot just before its type action runs. Being
    /// static, listeners need no reference to the player.
    /// </summary>
    public static event UsingMobilitySpot usingMobilitySpot;
    #endregion

    #region Generic Functions

    /// <summary>
    /// Runs the base setup first, then caches the sibling components, the child ScentObject and the
    /// camera controller.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        // Add and remove calls made before this point find a null list and do nothing.
        nearbyMobilitySpots = new List<MobilitySpot>();

        freeFormCameraController = Camera.main.GetComponent(typeof(FreeForm)) as FreeForm;
        myPlayerCharacter = GetComponent(typeof(PlayerCharacter)) as PlayerCharacter;
        myPlayerMovement = GetComponent(typeof(PlayerMovement)) as PlayerMovement;
        myScentObject = GetComponentInChildren(typeof(ScentObject)) as ScentObject;
        myPlayerAnimation = GetComponent(typeof(PlayerAnimation)) as PlayerAnimation;
    }

    /// <summary>
    /// Closest-spot tracking, icon switching and base.Update run only while mobility control is
    /// enabled. The in-use spot update and test hooks run every frame, so tunnel and hiding-spot
    /// following continue while all controls are off.
    /// </summary>
    protected override void Update()
    {
        if (Singleton<ControlManager>.instance.IsPlayerControlEnabled(ControlManager.ControlType.Mobility))
        {
            // Save the last result, then clear it. With no ready spot, or an interactable taking
            // priority, the closest spot ends up null and its icon is left.
            prevClosestMobilitySpot = closestMobilitySpot;
            closestMobilitySpot = null;

            if (nearbyMobilitySpots.Count > 0)
            {
                // The return value is not used; the method writes closestMobilitySpot directly.
                GetClosestMobilitySpot();
            }

            // Icons change only when the focus really moved and the icon manager exists. Example:
            // walking from spot A to spot B gives prev A and closest B, so A's range is left and
            // B's entered.
            if (prevClosestMobilitySpot != closestMobilitySpot && Singleton<WorldspaceIconManager>.instance_Initialised)
            {
                if (Singleton<WorldspaceIconManager>.instance.useWorldSpaceMobilityIcons)
                {
                    // In world-space icon mode the manager swaps both spots in one call.
                    Singleton<WorldspaceIconManager>.instance.SwitchFocusedMobilitySpot(closestMobilitySpot, prevClosestMobilitySpot);
                }
                else
                {
                    if (prevClosestMobilitySpot != null)
                    {
                        Singleton<WorldspaceIconManager>.instance.LeaveMobilityActionRange(prevClosestMobilitySpot);
                    }

                    // disableIcon only blocks entering the range; leaving still happens for such
                    // spots.
                    if (closestMobilitySpot != null && closestMobilitySpot.disableIcon == false)
                    {
                        Singleton<WorldspaceIconManager>.instance.EnterMobilityActionRange(closestMobilitySpot);
                    }
                }
            }

            base.Update();
        }

        // Handle more complex mobility type updates here
        if (inUseMobilitySpot != null)
        {
            // Only squeeze tunnels and hiding spots need per-frame work; other stage types are
            // handled by their actions and coroutines.
            switch (currentStageInfo.myType)
            {
                case MobilitySpotStageInfo.MobilitySpotStageType.SqueezeTunnel:
                    SqueezeTunnelUpdate();
                    break;
                case MobilitySpotStageInfo.MobilitySpotStageType.HidingSpot:
                    HidingSpotUpdate();
                    break;

			}
		}

		//Test position correction
		if(testPositionCorrection)
		{
			// Clearing the flag first makes each tick of the inspector box start exactly one
			// correction.
			testPositionCorrection = false;

			StartCoroutine(CorrectPositionLinear(testDestination, testDuration));
		}

		if (testRotationCorrection)
		{
			testRotationCorrection = false;

			StartCoroutine(CorrectRotationLinear(Quaternion.Euler(testRotation), testDuration));
		}
	}

    #endregion

    /// <summary>
    /// Paired with OnDisable so a disabled player gets no fade or checkpoint events. The explicit
    /// delegate construction is the same as passing the method group.
    /// </summary>
    public void OnEnable()
    {
        ScreenFade.fadeEvent += new ScreenFade.FadeEvent(ScreenFade_fadeEvent);
        SaveManager.checkPointResetStarted += SaveManager_checkPointResetStarted;
    }

    public void OnDisable()
    {
        ScreenFade.fadeEvent -= ScreenFade_fadeEvent;
        SaveManager.checkPointResetStarted -= SaveManager_checkPointResetStarted;
    }

    #region Public Functions

    /// <summary>
    /// Stops every coroutine on this component (alignment, zipline ride, fade delays, pending
    /// EnablePhysics), then cancels any running MatchTarget without snapping to its target.
    /// Completion runs after StopAllCoroutines, because the reverse order would kill the
    /// EnablePhysics coroutine that MobilityActionComplete starts.
    /// </summary>
    private void SaveManager_checkPointResetStarted()
    {
        StopAllCoroutines();

        if (myAnimator != null)
        {
            myAnimator.InterruptMatchTarget(false);
        }
        MobilityActionComplete();
    }

    /// <summary>
    /// Input path: needs the enabled flag, and the player grounded, on a ladder or already in a
    /// spot. Already being in a spot lets a chained stage such as a climb end start in mid-air.
    /// </summary>
    protected override void UseAbility()
    {
        if (mobilityActionEnabled)
        {
            if (myPlayerMovement.isGrounded || myPlayerMovement.onLadder || myPlayerMovement.usingMobilitySpot)
            {
                if (debug) Debug.Log("MobilityAction.UseAbility()", this);

                if (closestMobilitySpot != null)
                {
                    UseAbility(closestMobilitySpot);
                }
            }
        }
    }

    /// <summary>
    /// Outside entry point. It skips the enabled flag and the grounded checks and goes straight to
    /// the stage lookup.
    /// </summary>
    public void PublicUseAbility(MobilitySpot ms)
    {
        UseAbility(ms);
    }

    /// <summary>
    /// Does nothing unless the spot has a stage for the current mode. For example, Stalk maps to
    /// None, so such a spot only works if it defines a None stage.
    /// </summary>
    private void UseAbility(MobilitySpot ms)
    {
        if (debug) Debug.Log("Try to use!");

        if (ms.HaveStageInfo(GetCurrentMovementMode()))
        {
            if (debug) Debug.Log("have a stage!");

            MobilityActionBegin(ms);

            // Called after MobilityActionBegin so an EnablePhysics left over from an earlier
            // completion can't later turn gravity and solid collision back on in the middle of
            // this stage. It also ends any earlier alignment or zipline coroutine.
            StopAllCoroutines();

            if (currentStageInfo != null && myPlayerMovement != null)
            {
                // Copies the stage's flag to PlayerMovement. The parameterless UseAbility accepts
                // that flag in place of being grounded.
                myPlayerMovement.usingMobilitySpot = currentStageInfo.usingMobilitySpot;
            }

            if (freeFormCameraController != null)
            {
                if (currentStageInfo.lookTarget != null)
                {
                    freeFormCameraController.NewFocusTarget(currentStageInfo.lookTarget);

                }
                else
                {
                    freeFormCameraController.NewFocusTarget(myHeadPoint);
                }
            }

            // Reads as "not Climb_Begin, or Climb_Begin while the animator's OnLadder is false". A
            // Climb_Begin while already on a ladder starts no coroutine and just gives all
            // controls back.
            if (currentStageInfo.myType != MobilitySpotStageInfo.MobilitySpotStageType.Climb_Begin || currentStageInfo.myType == MobilitySpotStageInfo.MobilitySpotStageType.Climb_Begin && !myAnimator.GetBool("OnLadder"))
            {
                // Stages marked useNonAnimationMobility, and a missing animator, take the
                // lerp-point path instead.
                if (myAnimator != null && !currentStageInfo.useNonAnimationMobility)
                {
                    StartCoroutine(AnimationMobility(currentStageInfo));
                }
                else
                {
                    StartCoroutine(NonAnimationMobility(currentStageInfo));
                }
            }
            else
            {
                Singleton<ControlManager>.instance.EnableAllPlayerControls(this);
            }
        }
    }

    #endregion

    #region Mobility Spot Handling

    /// <summary>
    /// GetClosestMobilitySpot gets the closest usable mobility spot to the player.
	/// </summary>
	/// <returns>The closest usable mobility spot, or null.</returns>

private MobilitySpot GetClosestMobilitySpot()
    {
        // Returns before the scan, so closestMobilitySpot stays as Update cleared it: null.
        if(myInteract != null && myInteract.ReadyToUseAnInteractable())
        {
            return null;
        }


        // Infinity makes the first ready spot always win the first comparison.
        float shortestDist = Mathf.Infinity;
        float currentDist = 0f;

        foreach (MobilitySpot ms in nearbyMobilitySpots)
        {
            if (ms != null)
            {
                if (ms.readyForUse)
                {
					if (debug) Debug.Log("MobilitySpot is ready for use", ms);

					// Squared distance keeps the same order without a square root. Spots 2 m and 3
					// m away compare as 4 and 9.
					currentDist = (ms.transform.position - this.transform.position).sqrMagnitude;

                    // The comparison is strict, so on a tie the spot earlier in the list is kept.
                    if (currentDist < shortestDist)
                    {
                        shortestDist = currentDist;
                        closestMobilitySpot = ms;
                    }
                }
            }
        }

		if (debug) Debug.Log("GetClosestMobilitySpot determined that this was the closest mobility spot: " + (closestMobilitySpot == null ? "NULL" : closestMobilitySpot.name), closestMobilitySpot);

        return closestMobilitySpot;
    }

    /// <summary>
    /// Records the spot, the mode and its stage, then puts the body into a scripted state. There is
    /// no gravity, a trigger collider so the move isn't blocked by contacts, and vertical animation
    /// is on.
    /// </summary>
    private void MobilityActionBegin(MobilitySpot ms)
    {
        if (debug) Debug.Log("MobilityAction.MobilityActionBegin(" + ms.name + ")", this);

        inUseMobilitySpot = ms;
        activeMovementMode = GetCurrentMovementMode();
        currentStageInfo = ms.GetStageInfo(activeMovementMode);

        // Mobility and Camera stay enabled here. The alignment coroutines disable Mobility as
        // well.
        Singleton<ControlManager>.instance.DisablePlayerControls(this, ControlManager.ControlType.Movement, ControlManager.ControlType.Interaction, ControlManager.ControlType.Tools, ControlManager.ControlType.Lantern, ControlManager.ControlType.ActiveSense);

        if (myRigidBody != null)
        {
            myRigidBody.useGravity = false;
        }

        if (myCollider != null)
        {
            myCollider.isTrigger = true;
        }

        if (myPlayerCharacter != null)
        {
            myPlayerCharacter.m_AnimateVertically = true;
        }
    }

    /// <summary>
    /// Controls return at once. Physics returns only after the spot's exitAnimationTime, or 0.1 s
    /// with no spot, so gravity doesn't pull the player during the exit animation.
    /// </summary>
    public void MobilityActionComplete()
    {
        if (debug) Debug.Log("MobilityAction.MobilityActionComplete()", this);

        Singleton<ControlManager>.instance.EnableAllPlayerControls(this);

        if (inUseMobilitySpot != null)
        {
            // exitAnimationTime is read here, before the spot is cleared below.
            StartCoroutine(EnablePhysics(inUseMobilitySpot.exitAnimationTime));
        }
        else
        {
            StartCoroutine(EnablePhysics(0.1f));
        }

        inUseMobilitySpot = null;
        currentStageInfo = null;
        activeMovementMode = PlayerMovement_Enum.MovementMode.Walking;


        if (myPlayerAnimation != null)
        {
            myPlayerAnimation.applyRootMotion = false;
            myPlayerAnimation.ResetKinematicState();
            myPlayerAnimation.ignoreBuiltinRootMotion = false;
        }

    }

    /// <summary>
    /// A delay at or below float.Epsilon skips the wait entirely, so physics returns in the same
    /// frame.
    /// </summary>
    IEnumerator EnablePhysics(float delay)
    {
        if (delay > float.Epsilon)
        {
            yield return new WaitForSeconds(delay);
        }
        

        if (myCollider != null)
        {
            myCollider.isTrigger = false;
        }

        if (myRigidBody != null)
        {
            myRigidBody.useGravity = true;
            // Assigning FreezeRotation replaces the whole constraint mask, so any position freeze
            // set elsewhere is cleared too.
            myRigidBody.constraints = RigidbodyConstraints.FreezeRotation;
        }

        // Root motion is turned off through the first available component, in this order: own
        // PlayerAnimation, then PlayerMovement's (cached for later), then PlayerCharacter, then
        // the bare animator. Once one branch is taken, the later ones are skipped.
        if (myPlayerAnimation != null)
        {
            myPlayerAnimation.applyRootMotion = false;
        }
        else if (myPlayerMovement != null)
        {
            myPlayerAnimation = myPlayerMovement.myPlayerAnimation;

            if (myPlayerAnimation != null)
            {
                myPlayerAnimation.applyRootMotion = false;
            }
        }
        else if (myPlayerCharacter != null)
        {
            myPlayerCharacter.m_AnimateVertically = false;
        }
        else if (myAnimator != null)
        {
            myAnimator.applyRootMotion = false;
        }
    }

    /// <summary>
    /// Ignores null spots and spots already listed.
    /// </summary>
    public void AddMobilitySpot(MobilitySpot ms)
    {
        if (debug) Debug.Log("MobilityAction.AddMobilitySpot(" + ms.name + ")", this);

        if (nearbyMobilitySpots != null && ms != null && nearbyMobilitySpots.Contains(ms) == false)
        {
            nearbyMobilitySpots.Add(ms);

            // Trigger-activated spots start their stage straight away through the private
            // UseAbility, without the enabled flag or grounded checks.
            if (ms.useOnTrigger)
            {
                UseAbility(ms);
            }
        }
    }

    /// <summary>
    /// Only listed spots are removed. Icon cleanup happens only when world-space mobility icons are
    /// off.
    /// </summary>
    public void RemoveMobilitySpot(MobilitySpot ms)
    {
        if (debug) Debug.Log("MobilityAction.RemoveMobilitySpot(" + ms.name + ")", this);

        if (nearbyMobilitySpots != null && ms != null && nearbyMobilitySpots.Contains(ms) == true)
        {
            nearbyMobilitySpots.Remove(ms);

            if (Singleton<WorldspaceIconManager>.instance != null && Singleton<WorldspaceIconManager>.instance.useWorldSpaceMobilityIcons == false)
            {
                Singleton<WorldspaceIconManager>.instance.LeaveMobilityActionRange(ms);

                // In the other cases Update recomputes the closest spot next frame anyway.
                if (nearbyMobilitySpots.Count == 0)
                {
                    closestMobilitySpot = null;
                }
            }
        }
    }

    public void RemoveAllMobilitySpots()
    {
        if (nearbyMobilitySpots != null)
        {
            // Iterating backwards keeps RemoveAt from shifting entries not yet visited. With three
            // spots it removes index 2, then 1, then 0.
            for (int i = nearbyMobilitySpots.Count - 1; i >= 0; i--)
            {
                if (Singleton<WorldspaceIconManager>.instance_Initialised && Singleton<WorldspaceIconManager>.instance.useWorldSpaceMobilityIcons == false)
                {
                    Singleton<WorldspaceIconManager>.instance.LeaveMobilityActionRange(nearbyMobilitySpots[i]);
                }

                nearbyMobilitySpots.RemoveAt(i);
            }
        }

        if (Singleton<WorldspaceIconManager>.instance_Initialised && Singleton<WorldspaceIconManager>.instance.useWorldSpaceMobilityIcons == false)
        {
            closestMobilitySpot = null;
        }
    }

    /// <summary>
    /// Clears only the spot and stage, so Update stops its per-type work. Controls and physics are
    /// left as they are.
    /// </summary>
    public void ResetMobilitySpot()
    {
        inUseMobilitySpot = null;
        currentStageInfo = null;
    }

    /// <summary>
    /// Fires the static event, then dispatches on the stage type. currentStageInfo must be set by
    /// this point.
    /// </summary>
    private void UseMobilitySpot()
    {
        if (debug) Debug.Log("MobilityAction.UseMobilitySpot()", this);

        if (usingMobilitySpot != null)
        {
            usingMobilitySpot(inUseMobilitySpot);
        }


        switch (currentStageInfo.myType)
        {
            case MobilitySpotStageInfo.MobilitySpotStageType.Climb_Ledge:
                ClimbAction();
                break;
            case MobilitySpotStageInfo.MobilitySpotStageType.Climb_Begin:
                ClimbBeginAction();
                break;
            case MobilitySpotStageInfo.MobilitySpotStageType.Climb_End:
                ClimbEndAction();
                break;
            case MobilitySpotStageInfo.MobilitySpotStageType.SqueezeTunnel:
                SqueezeTunnelAction();
                break;
            case MobilitySpotStageInfo.MobilitySpotStageType.HidingSpot:
                HidingSpotAction();
                break;
            case MobilitySpotStageInfo.MobilitySpotStageType.EnterHidingTable:
                EnterHidingTableAction();
                break;
            case MobilitySpotStageInfo.MobilitySpotStageType.ExitHidingTable:
                ExitHidingTableAction();
                break;

            case MobilitySpotStageInfo.MobilitySpotStageType.Balance_Begin:
                BalanceBeginAction();
                break;
            case MobilitySpotStageInfo.MobilitySpotStageType.Balance_End:
                BalanceEndAction();
                break;

            case MobilitySpotStageInfo.MobilitySpotStageType.Zipline:
                ZiplineAction();
                break;
            case MobilitySpotStageInfo.MobilitySpotStageType.Squeeze_Through:
                SqueezeThroughAction();
                break;
            // Stage types not listed get no extra action beyond the spot's Activate call and the
            // root-motion setup in StartAnimating.
            default:
                GenericMobilityAction();
                break;
        }
    }

    private void GenericMobilityAction()
    {

    }
    #endregion

    #region Ledge Mobility Spot

    /// <summary>
    /// Fires the trigger named by the stage. An empty name plays nothing.
    /// </summary>
    private void ClimbAction()
    {
        if (myAnimator != null && currentStageInfo != null && string.IsNullOrEmpty(currentStageInfo.animationValue) == false)
        {
            myAnimator.SetTrigger(currentStageInfo.animationValue);
        }
    }

    #endregion

    #region Climb Mobility Spot

    /// <summary>
    /// The bool keeps the animator in its climbing state. Movement, Interaction and Mobility come
    /// back so the player can climb and start the next stage, such as Climb_End.
    /// </summary>
    private void ClimbBeginAction()
    {
        if (myAnimator != null && currentStageInfo != null && string.IsNullOrEmpty(currentStageInfo.animationValue) == false)
        {
            myAnimator.SetBool(currentStageInfo.animationValue, true);
        }

        Singleton<ControlManager>.instance.EnablePlayerControls(this, ControlManager.ControlType.Movement, ControlManager.ControlType.Interaction, ControlManager.ControlType.Mobility);

        if (myCollider != null)
        {
            // This only enables the collider; it stays a trigger until EnablePhysics.
            myCollider.enabled = true;
        }
    }

    /// <summary>
    /// Sets pitch and roll of the stage's reference transform to zero, keeping its yaw: (20, 90, 5)
    /// becomes (0, 90, 0). This changes that scene transform, not the player.
    /// </summary>
    private void ClimbEndAction()
    {
        if (myAnimator != null && currentStageInfo != null && string.IsNullOrEmpty(currentStageInfo.animationValue) == false)
        {
            // Fix the player's rotation so that the player is upright when the climb anim is complete.
            currentStageInfo.referenceTransform.eulerAngles = new Vector3(0f, currentStageInfo.referenceTransform.eulerAngles.y, 0f);

            myAnimator.SetBool(currentStageInfo.animationValue, false);
        }

        if (myPlayerCharacter != null)
        {
            myPlayerCharacter.m_AnimateVertically = false;
        }

        // Invoke finds the method by its string name, so renaming MobilityActionComplete makes
        // this call do nothing without a compile error.
        Invoke("MobilityActionComplete", 1.0f);
    }

    #endregion

    #region Balance Mobility Spot

    /// <summary>
    /// Like a climb begin, but Mobility is not re-enabled here.
    /// </summary>
    private void BalanceBeginAction()
    {
        if (myAnimator != null && currentStageInfo != null && string.IsNullOrEmpty(currentStageInfo.animationValue) == false)
        {
            myAnimator.SetBool(currentStageInfo.animationValue, true);
        }

        Singleton<ControlManager>.instance.EnablePlayerControls(this, ControlManager.ControlType.Movement, ControlManager.ControlType.Interaction);

        if (myCollider != null)
        {
            myCollider.enabled = true;
        }

        // Clears the spot while currentStageInfo stays set, so Update runs no per-type update
        // until the next stage begins.
        inUseMobilitySpot = null;
    }

    /// <summary>
    /// Ends the balance animation and completes 0.1 s later by name through Invoke.
    /// </summary>
    private void BalanceEndAction()
    {
        if (myAnimator != null && currentStageInfo != null && string.IsNullOrEmpty(currentStageInfo.animationValue) == false)
        {
            myAnimator.SetBool(currentStageInfo.animationValue, false);
        }

        if (myPlayerCharacter != null)
        {
            myPlayerCharacter.m_AnimateVertically = false;
        }

        Invoke("MobilityActionComplete", 0.1f);
    }

    #endregion

    #region Zipline Mobility Spot
    /// <summary>
    /// Without an animator nothing happens. The ride itself starts later in StartZipline.
    /// </summary>
    public void ZiplineAction()
    {
		if (debug) Debug.Log ("Do Zipline");

		if (myAnimator != null)
        {
            myAnimator.SetBool("OnZipline", true);

            StartCoroutine(ZiplineJumpRoutine());
        }
    }

    /// <summary>
    /// Polls every physics step until base layer 0 is in the mount state, then matches the right
    /// hand to the reference point.
    /// </summary>
    IEnumerator ZiplineJumpRoutine()
    {
        if (debug) Debug.Log("MobilityAction.ZiplineJump()", this);

        Transform referenceTransform = currentStageInfo.referenceTransform;

        while (!myAnimator.GetCurrentAnimatorStateInfo(0).IsName("Mouse_Zip_Line_Mount"))
        {
            yield return new WaitForFixedUpdate();
        }

        if (debug) Debug.Log("am in the right state", this);

        Quaternion newRotation = Quaternion.Euler(new Vector3(0, referenceTransform.rotation.eulerAngles.y, 0));
        
        // The weight mask matches position fully and rotation not at all. Matching runs from
        // max(current time, 0.52) to 0.8 of the clip: entering at 0.3 gives 0.52 to 0.8, entering
        // at 0.6 gives 0.6 to 0.8.
        myAnimator.MatchTarget(referenceTransform.position, newRotation, AvatarTarget.RightHand, new MatchTargetWeightMask(Vector3.one, 0f), Mathf.Max(myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime, 0.52f), 0.8f);
    }

    /// <summary>
    /// Starts the ride. The player is made kinematic and parented to the reference transform so it
    /// moves with it, and root motion is off so the animation doesn't push it.
    /// </summary>
    public void StartZipline()
    {
        if(debug) Debug.Log("Do Zipline Coroutine");

        // Stops the parameterless UseAbility from starting another spot during the ride.
        mobilityActionEnabled = false;

        myRigidBody.isKinematic = true;

		//Check to see if the player has the prefered component and use it instead of the animator if so
		if (myPlayerAnimation != null)
		{
            myPlayerAnimation.applyRootMotion = false;
		}
		else if (myAnimator != null)
		{
			myAnimator.applyRootMotion = false;
		}

		// From here on the player's world position follows this transform.
		transform.SetParent(currentStageInfo.referenceTransform);

		(inUseMobilitySpot as MobilitySpot_Zipline).PlayZipStartAudio();
        (inUseMobilitySpot as MobilitySpot_Zipline).StartZipping();

        // The handle lets ReleaseZipline stop this loop early.
        ziplineRoutine = StartCoroutine(ZiplineRoutine());
    }

    /// <summary>
    /// Early or rolling exit. The ride loop stops first, the player is unparented and made dynamic,
    /// and it takes the cart's velocity.
    /// </summary>
    public void ReleaseZipline()
    {
        Debug.Log("RELEASE ZIPLINE!!!");
        
        if (ziplineRoutine != null)
        {
            StopCoroutine(ziplineRoutine);
            ziplineRoutine = null;
        }
        DismountZipline();

        // An exact type comparison, so an instance of a subclass of MobilitySpot_Zipline is not
        // matched here.
        if(myRigidBody != null && inUseMobilitySpot != null && inUseMobilitySpot.GetType() == typeof(MobilitySpot_Zipline))
        {
            myRigidBody.velocity = (inUseMobilitySpot as MobilitySpot_Zipline).GetVelocity();
        }

        // Must run before MobilityActionComplete, which clears inUseMobilitySpot, the value this
        // call casts.
        DeactivateZipline();

        MobilityActionComplete();

        if (myAnimator != null)
        {
            // Jumps the animator straight into the fall state with PreserveFallTime set, after
            // completion has restored controls.
            myAnimator.SetBool("PreserveFallTime", true);
            myAnimator.Play("Jump And Fall");
            myAnimator.SetBool("OnZipline", false);
        }        
    }

    /// <summary>
    /// Gives the body back to physics, plays the end sound, unparents into world space and
    /// re-enables mobility actions. The in-use spot must still be a zipline.
    /// </summary>
    public void DismountZipline()
    {
        Debug.Log("DISMOUNT ZIPLINE!!!");

        myRigidBody.isKinematic = false;
        (inUseMobilitySpot as MobilitySpot_Zipline).PlayZipEndAudio();
        transform.SetParent(null);
		mobilityActionEnabled = true;
	}

    /// <summary>
    /// Deactivates the zipline and schedules its cart reset 2.5 s later.
    /// </summary>
    public void DeactivateZipline()
    {
        Debug.Log("DEACTIVATE ZIPLINE!!!");

        (inUseMobilitySpot as MobilitySpot_Zipline).Deactivate();
        (inUseMobilitySpot as MobilitySpot_Zipline).DelayedResetCart(2.5f);
    }

    /// <summary>
    /// Landing sequence: clear OnZipline, wait for the dismount state, then root-match onto the
    /// second lerp point.
    /// </summary>
    public IEnumerator DismountZiplineRoutine()
    {
        Vector3 destination = transform.position;
        if (myAnimator != null)
        {
            myAnimator.SetBool("OnZipline", false);
        }

        if (currentStageInfo != null)
        {
            // Needs at least two lerp points.
            destination = currentStageInfo.lerpPoints[1].position;
        }
        else
        {
            destination = transform.position;
        }

        while (!myAnimator.GetCurrentAnimatorStateInfo(0).IsName("Mouse_Zip_Line_Dismount"))
        {
            yield return new WaitForFixedUpdate();
        }

        if (debug) Debug.Log("Target Destination: " + destination.ToString() + "; in the right state to blend, time is " + myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime);


        //Check to see if the player has the prefered component and use it instead of the animator if so
        if (myPlayerAnimation != null)
        {
            myPlayerAnimation.applyRootMotion = true;
        }
        else if (myAnimator != null)
        {
            myAnimator.applyRootMotion = true;
        }

        myAnimator.MatchTarget(destination, transform.rotation, AvatarTarget.Root, new MatchTargetWeightMask(Vector3.one, 0f), Mathf.Max(myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime, 0.52f), 0.58f);
	}

    /// <summary>
    /// Main ride loop. It eases the player to a fixed offset under the moving parent until the
    /// measured travel nears the planned distance, then releases or dismounts and runs the matched
    /// landing.
    /// </summary>
    public IEnumerator ZiplineRoutine()
    {
        if (myPlayerAnimation != null)
        {
            myPlayerAnimation.applyRootMotion = false;
        }
        else if (myAnimator != null)
        {
            myAnimator.applyRootMotion = false;
        }

        Vector3 destination = transform.position;

        float speed = (inUseMobilitySpot as MobilitySpot_Zipline).speed;

        if (debug) Debug.Log("Target Destination: " + destination.ToString() + "; Speed: " + speed);

        if (currentStageInfo != null && currentStageInfo.lerpPoints != null && currentStageInfo.lerpPoints.Count > 0 && currentStageInfo.lerpPoints[0] != null)
        {
            // Keeps the player's current offset from the reference when arriving at the first lerp
            // point. Reference (0,5,0), player (0,4,0) and end point (10,2,0) give (10,1,0).
            destination = currentStageInfo.lerpPoints[0].position - (currentStageInfo.referenceTransform.position - transform.position);
        }

        if (debug) Debug.DrawLine(transform.position, destination, Color.red, 5f);

        // Measured once, from the starting position.
        float distanceFromGoal = Vector3.Distance(destination, transform.position);

        // Keep lerping until we get within a set threshold.
        Vector3 initialPosition = transform.position;
        // Local offset under the parent. Lerping by deltaTime*5 closes about 8% of the gap per
        // frame at 60 fps. This loop only writes the local position, so any travel beyond settling
        // into that offset must come from the parent moving.
        Vector3 desiredPosition = new Vector3(0f, -0.95f, 0f);
        // Ends one frame's step short of the goal. With distance 20, speed 10 and deltaTime 0.02,
        // it stops once 19.8 has been covered.
        while (Vector3.Distance(transform.position, initialPosition) < distanceFromGoal - (speed * Time.deltaTime))
        {
            transform.localPosition = Vector3.Lerp(transform.localPosition, desiredPosition, Time.deltaTime * 5f);

            (inUseMobilitySpot as MobilitySpot_Zipline).PlayZippingAudio();

            Debug.Log("LOOKING FOR INPUT TO DISMOUNT THE ZIPLINE!!!");
            // The ride key (inherited keyName) releases mid-ride. ReleaseZipline has already
            // restored state, so yield break ends the ride here and none of the arrival code below
            // runs.
            if (Singleton<KeybindsManager>.instance.GetButtonDown(keyName))
            {
                Debug.Log("INPUT PRESSED: DISMOUNT THE ZIPLINE NOW!!!");
                ReleaseZipline();
                yield break;
            }

            yield return new WaitForEndOfFrame();
        }

        // A rolling exit flings the player off with the cart's velocity; otherwise it is a plain
        // dismount.
        if ((inUseMobilitySpot as MobilitySpot_Zipline).rollingExit)
        {
            ReleaseZipline();
        }
        else
        {
            DismountZipline();
        }
        
        // Runs after either branch, placing the player at the destination computed when the ride
        // began.
        transform.position = destination;

        if (myAnimator != null)
        {
            myAnimator.SetBool("OnZipline", false);
        }

        // The second lerp point is the landing target; at least two points are needed.
        if (currentStageInfo != null)
        {
            destination = currentStageInfo.lerpPoints[1].position;
        }
        else
        {
            destination = transform.position;
        }

        while (!myAnimator.GetCurrentAnimatorStateInfo(0).IsName("Mouse_Zip_Line_Dismount"))
        {
            yield return new WaitForFixedUpdate();
        }

        if (debug) Debug.Log("Target Destination: " + destination.ToString() + "; in the right state to blend, time is " + myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime);


        //Check to see if the player has the prefered component and use it instead of the animator if so
        if (myPlayerAnimation != null)
        {
            myPlayerAnimation.applyRootMotion = true;
        }
        else if (myAnimator != null)
        {
            myAnimator.applyRootMotion = true;
        }

        // Matches only the root position, from max(current time, 0.52) to 0.58 of the dismount
        // clip. Rotation has zero weight.
        myAnimator.MatchTarget(destination, transform.rotation, AvatarTarget.Root, new MatchTargetWeightMask(Vector3.one, 0f), Mathf.Max(myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime, 0.52f), 0.58f);
    }

    #endregion

    #region Squeeze Mobility Spot

    /// <summary>
    /// Works only when grounded. It then disables all controls, makes the collider a trigger, stops
    /// the body and makes it kinematic before the root-motion squeeze animation.
    /// </summary>
    public void SqueezeThroughAction()
    {
        if (myAnimator != null)
        {
            if (myPlayerMovement != null && myPlayerMovement.isGrounded)
            {
                Singleton<ControlManager>.instance.DisableAllPlayerControls(this);

                myPlayerMovement.usingMobilitySpot = true;
                myCollider.isTrigger = true;
                myRigidBody.velocity = Vector3.zero;
                // Velocity is zeroed before going kinematic so no leftover motion carries into the
                // animation.
                myRigidBody.isKinematic = true;

                // Uses the same preference order as elsewhere; PlayerMovement's PlayerAnimation is
                // cached when used.
                if (myPlayerAnimation != null)
                {
                    myPlayerAnimation.applyRootMotion = true;
                    myPlayerAnimation.SetTrigger("SqueezeThrough");
                }
                else if (myPlayerMovement.myPlayerAnimation != null)
                {
                    myPlayerAnimation = myPlayerMovement.myPlayerAnimation;
                    myPlayerAnimation.applyRootMotion = true;
                    myPlayerAnimation.SetTrigger("SqueezeThrough");
                }
                else
                {
                    myAnimator.applyRootMotion = true;
                    myAnimator.SetTrigger("SqueezeThrough");
                }
            }
            else
            {
                // Controls stay as MobilityActionBegin left them.
                Debug.LogError("Player is unable to squeeze through because the squeeze hole is too far off of the ground.");
            }
        }
    }

    /// <summary>
    /// Two-stage toggle driven by the spot's currentStage: 0 means entering and 1 means leaving.
    /// The animation bool is true on entry and false on exit, and root motion is on for both.
    /// </summary>
    private void SqueezeTunnelAction()
    {
        if (debug) Debug.Log("SqueezeTunnelAction()");

        if (myPlayerAnimation != null && currentStageInfo != null && string.IsNullOrEmpty(currentStageInfo.animationValue) == false)
        {
            Debug.Log("SetBool: " + currentStageInfo.animationValue + " Value: " + inUseMobilitySpot.currentStage);
            // Only set when a PlayerAnimation exists and the stage names a bool.
            myPlayerAnimation.SetBool(currentStageInfo.animationValue, inUseMobilitySpot.currentStage == 0);

			//Check to see if the player has the prefered component and use it instead of the animator if so
			myPlayerAnimation.applyRootMotion = true;
		}

        MobilitySpot_SqueezeTunnel mobilityArea = inUseMobilitySpot as MobilitySpot_SqueezeTunnel;

        // Entry hides the player's scent and head collider, and moves the stage to 1 before any
        // fade so the fade handler and SqueezeTunnelUpdate see the player as in the tunnel.
        if (inUseMobilitySpot.currentStage == 0)
        {
            if (myHeadPoint != null)
            {
                myHeadPoint.GetComponent<Collider>().enabled = false;
            }

            if (myScentObject != null)
            {
                myScentObject.OverrideScentType(ScentManager.ScentObjectType.None);
            }

            inUseMobilitySpot.currentStage = 1;

            // The entry fade sequence runs only when the tunnel has an other side and the player
            // isn't already inside. The fade handler finishes it.
            if (mobilityArea != null && mobilityArea.otherSide != null)
            {
                mobilityArea.otherSide.hidingCamera.gameObject.SetActive(false);

                if (mobilityArea.inside == false)
                {
                    Singleton<ControlManager>.instance.DisableAllPlayerControls(this);
                    mobilityArea.transitionCamera.gameObject.SetActive(true);
                    mobilityArea.PlayEntryEffect();
                    StartCoroutine(FadeDelay());
                }
            }
        }
        else
        {
            // Exit swaps to the other side's transition camera, plays its exit effect and clears
            // both peek-hole covers. The other side must be assigned.
            if (mobilityArea != null)
            {
                if (mobilityArea.otherSide != null)
                {
                    mobilityArea.otherSide.gameObject.SetActive(true);
                }

                if (myScentObject != null)
                {
                    // Either gives the player a replacement scent for the tunnel's duration and
                    // shows its effect, or restores the player's own scent.
                    if (mobilityArea.replaceScent)
                    {
                        myScentObject.OverrideScentType(mobilityArea.scentReplaceType, mobilityArea.scentReplaceFreshness, mobilityArea.duration);

                        if (myScentEffectVisualizer != null)
                        {
                            myScentEffectVisualizer.StartEffect(mobilityArea.scentReplaceType, mobilityArea.duration);
                        }
                    }
                    else
                    {
                        myScentObject.ResumeMyScent();

                        if (myScentEffectVisualizer != null)
                        {
                            myScentEffectVisualizer.StopEffects();
                        }
                    }
                }

                // The other side's transition camera stays on until TransitionOutDelay turns it
                // off a second later.
                mobilityArea.hidingCamera.gameObject.SetActive(false);
                mobilityArea.transitionCamera.gameObject.SetActive(false);
                mobilityArea.otherSide.transitionCamera.gameObject.SetActive(true);

                mobilityArea.otherSide.PlayExitEffect();

                if (mobilityArea.peekHoleCover != null)
                {
                    mobilityArea.peekHoleCover.SetActive(false);
                }

                if (mobilityArea.otherSide.peekHoleCover != null)
                {
                    mobilityArea.otherSide.peekHoleCover.SetActive(false);
                }

                mobilityArea.inside = false;

                Singleton<ControlManager>.instance.DisableAllPlayerControls(this);

                // All controls stay off here; a later FadedIn in ScreenFade_fadeEvent turns them
                // back on.
                StartCoroutine(TransitionOutDelay());
            }
            else if (myScentObject != null)
            {
                myScentObject.ResumeMyScent();

                if (myScentEffectVisualizer != null)
                {
                    myScentEffectVisualizer.StopEffects();
                }
            }

            // Resetting to 0 lets the next use of this tunnel enter again.
            inUseMobilitySpot.currentStage = 0;
        }
    }

    /// <summary>
    /// The tunnel is read before waiting, so the fade uses this tunnel's timings even if
    /// inUseMobilitySpot changes during the wait. The fade's FadedOut and FadedIn events arrive in
    /// ScreenFade_fadeEvent.
    /// </summary>
    IEnumerator FadeDelay()
    {
        if (debug) Debug.Log("MobilityAction.FadeDelay()");

        MobilitySpot_SqueezeTunnel squeezeTunnel = inUseMobilitySpot as MobilitySpot_SqueezeTunnel;

        yield return new WaitForSeconds(squeezeTunnel.fadeOutDelay);
        ScreenFade.TransitionFade(squeezeTunnel.fadeOutTime, squeezeTunnel.fadeInDelay, squeezeTunnel.fadeInTime);
    }

    /// <summary>
    /// After one second, turns off the other side's transition camera and restores the head
    /// collider that entry disabled.
    /// </summary>
    IEnumerator TransitionOutDelay()
    {
        if (debug) Debug.Log("MobilityAction.TransitionOutDelay()");

        MobilitySpot_SqueezeTunnel squeezeTunnel = inUseMobilitySpot as MobilitySpot_SqueezeTunnel;

        yield return new WaitForSeconds(1f);

        squeezeTunnel.otherSide.transitionCamera.gameObject.SetActive(false);

        if (myHeadPoint != null)
        {
            myHeadPoint.GetComponent<Collider>().enabled = true;
        }
    }

    /// <summary>
    /// Handles every screen fade while enabled. If a squeeze tunnel is in use, the tunnel logic
    /// runs. Otherwise a FadedIn gives back Movement, Mobility and Camera.
    /// </summary>
    private void ScreenFade_fadeEvent(ScreenFade.FadeStatus status)
    {
        MobilitySpot_SqueezeTunnel squeezeTunnel = inUseMobilitySpot as MobilitySpot_SqueezeTunnel;

        if (squeezeTunnel != null)
        {
            if(debug) Debug.Log("Squeezetunnel Fade: " + status.ToString(), this);

            // Fully faded out is when the camera and position swaps happen, so the player never
            // sees them.
            if (status == ScreenFade.FadeStatus.FadedOut)
            {
                if (squeezeTunnel.inside == false)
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

                    // Marks the player as inside, which SqueezeTunnelUpdate needs to start
                    // following the tunnel position.
                    squeezeTunnel.inside = true;
                }
                else
                {
                    // Leaving while inside moves the player to the other side, passes the inside
                    // state across, then starts the other side's stage through UseAbility.
                    if (squeezeTunnel.otherSide != null)
                    {
                        squeezeTunnel.ActivateTransitionActivatables();

                        squeezeTunnel.hidingCamera.gameObject.SetActive(false);
                        squeezeTunnel.otherSide.gameObject.SetActive(true);

                        squeezeTunnel.otherSide.hidingCamera.gameObject.SetActive(true);
                        squeezeTunnel.hidingCamera.gameObject.SetActive(false);

                        squeezeTunnel.inside = false;
                        squeezeTunnel.otherSide.inside = true;

                        // Update the player's position to follow our mobility area
                        transform.position = squeezeTunnel.otherSide.transform.position;
                    }

                    squeezeTunnel.currentStage = 0;

                    UseAbility(squeezeTunnel.otherSide);
                }
            }

            // Inside the tunnel only Mobility and Camera come back, 0.2 s after the fade-in, so
            // the player can look and act but not walk.
            if (status == ScreenFade.FadeStatus.FadedIn)
            {
                Singleton<ControlManager>.instance.EnablePlayerControlsAfterDelay(0.2f, this, ControlManager.ControlType.Mobility, ControlManager.ControlType.Camera);
            }
        }
        else
        {
            if (status == ScreenFade.FadeStatus.FadedIn)
            {
                Singleton<ControlManager>.instance.EnablePlayerControls(this, ControlManager.ControlType.Movement, ControlManager.ControlType.Mobility, ControlManager.ControlType.Camera);
            }
        }
    }

    /// <summary>
    /// Runs every frame while a squeeze tunnel is in use, whether or not controls are enabled.
    /// </summary>
    private void SqueezeTunnelUpdate()
    {
        MobilitySpot_SqueezeTunnel squeezeTunnel = inUseMobilitySpot as MobilitySpot_SqueezeTunnel;

        if (squeezeTunnel != null)
        {
            // Negative vertical input counts only while Mobility is enabled. Disabling all
            // controls on the first frame stops later frames from starting more fades until the
            // fade handler re-enables them.
            if (Singleton<KeybindsManager>.instance.GetAxisValue("MoveVertical") < 0f && Singleton<ControlManager>.instance.IsPlayerControlEnabled(ControlManager.ControlType.Mobility))
            {
                // Disable controls so player can't do anything while backing out of area.
                Singleton<ControlManager>.instance.DisableAllPlayerControls(this);

                // Trigger a fade...
                ScreenFade.TransitionFade(squeezeTunnel.backOutFade, 0f, squeezeTunnel.backOutFade);
            }

            // Update the player's position to follow our mobility area
            if (aligning == false && squeezeTunnel.inside == true && squeezeTunnel.currentStage == 1)
            {
                // Eases 10% of the gap per frame, so it depends on frame rate. A 1 m gap is 0.9 m
                // after one frame and about 0.35 m after ten.
                transform.position = Vector3.Lerp(transform.position, squeezeTunnel.transform.position, 0.1f);
            }

            // Set the player's velocity to 0 while in this state because we don't want to 
            // suddenly jerk to some other position.
            myRigidBody.velocity = Vector3.zero;
        }
    }
    #endregion

    #region Hiding Spot Mobility Spot

    /// <summary>
    /// Two-stage toggle like the tunnel. Stage 0 hides the player and stage 1 brings it out. The
    /// animation bool follows the stage, and root motion is on for both.
    /// </summary>
    private void HidingSpotAction()
    {
        if (myPlayerAnimation != null && currentStageInfo != null && string.IsNullOrEmpty(currentStageInfo.animationValue) == false)
        {
            myPlayerAnimation.SetBool(currentStageInfo.animationValue, inUseMobilitySpot.currentStage == 0);

            //Check to see if the player has the prefered component and use it instead of the animator if so
            myPlayerAnimation.applyRootMotion = true;			
            
        }

        if (inUseMobilitySpot.currentStage == 0)
        {
            if (freeFormCameraController != null)
            {
                // Pulls the camera in to 0.5 and freezes its view direction while hidden.
                freeFormCameraController.LockInDistance(0.5f);
                freeFormCameraController.lockViewDirection = true;
            }

            if (myScentObject != null)
            {
                myScentObject.OverrideScentType(ScentManager.ScentObjectType.None);
            }

            if ((inUseMobilitySpot as MobilitySpot_HidingSpot).hidingCamera != null)
            {
                (inUseMobilitySpot as MobilitySpot_HidingSpot).hidingCamera.gameObject.SetActive(true);
            }

            // Assumes a head point is assigned.
            myHeadPoint.GetComponent<Collider>().enabled = false;

            inUseMobilitySpot.currentStage = 1;

            // Mobility comes back so the player can press again to leave the hiding spot.
            Singleton<ControlManager>.instance.EnablePlayerControls(this, ControlManager.ControlType.Mobility);

            // The spot's range icon is removed while hiding and added back on leaving.
            Singleton<WorldspaceIconManager>.instance.LeaveMobilityActionRange(inUseMobilitySpot);
        }
        else
        {
            // Leaving undoes the camera lock, then either applies the spot's scent replacement or
            // restores the player's scent and stops effects.
            if (freeFormCameraController != null)
            {
                freeFormCameraController.LockInDistance(0f);
                freeFormCameraController.UnlockFromFirstPerson();
                freeFormCameraController.lockViewDirection = false;
            }

            MobilitySpot_HidingSpot hidingSpot = inUseMobilitySpot as MobilitySpot_HidingSpot;

            // The replacement lasts for the hiding spot's duration, both on the scent object and
            // in the visual effect.
            if(hidingSpot != null && hidingSpot.replaceScent)
            {
                if (myScentObject != null)
                {
                    myScentObject.OverrideScentType(hidingSpot.scentReplaceType, hidingSpot.scentReplaceFreshness, hidingSpot.duration);

					if (myScentEffectVisualizer != null)
					{
						myScentEffectVisualizer.StartEffect(hidingSpot.scentReplaceType, hidingSpot.duration);
					}
				}
            }
            else
            {
                if (myScentObject != null)
                {
                    myScentObject.ResumeMyScent();
                }

                if (myScentEffectVisualizer != null)
                {
                    myScentEffectVisualizer.StopEffects();
                }
            }

            if ((inUseMobilitySpot as MobilitySpot_HidingSpot).hidingCamera != null)
            {
                (inUseMobilitySpot as MobilitySpot_HidingSpot).hidingCamera.gameObject.SetActive(false);
            }

            myHeadPoint.GetComponent<Collider>().enabled = true;

            Singleton<WorldspaceIconManager>.instance.EnterMobilityActionRange(inUseMobilitySpot);

            // Back to 0 so the next use hides again.
            inUseMobilitySpot.currentStage = 0;
        }
    }

    /// <summary>
    /// While hidden and not aligning, the player eases 10% per frame toward the spot's position.
    /// </summary>
    private void HidingSpotUpdate()
    {
        // Update the player's position to follow our mobility area
        if (aligning == false && inUseMobilitySpot.currentStage == 1)
        {
            transform.position = Vector3.Lerp(transform.position, inUseMobilitySpot.transform.position, 0.1f);
        }
    }
    #endregion

    #region Hiding Table
    /// <summary>
    /// Plays the entry trigger, locks the camera in first person and completes at once. Controls
    /// return immediately and physics after the spot's exitAnimationTime.
    /// </summary>
    private void EnterHidingTableAction()
    {
        if (myAnimator != null && currentStageInfo != null && string.IsNullOrEmpty(currentStageInfo.animationValue) == false)
        {
            myAnimator.SetTrigger(currentStageInfo.animationValue);
        }

        if (freeFormCameraController != null)
        {
            freeFormCameraController.LockInFirstPerson();
        }

        MobilityActionComplete();
    }

    /// <summary>
    /// Unlocks first person and completes immediately; no animation is triggered here.
    /// </summary>
    private void ExitHidingTableAction()
    {
        if (freeFormCameraController != null)
        {
            freeFormCameraController.UnlockFromFirstPerson();
        }

        MobilityActionComplete();
    }

    #endregion

    #region Complex Mobility Move Helpers

    /// <summary>
    /// Moves the player by a world offset fixed at the start, in equal shares of time. If something
    /// else moves the player meanwhile, the end point shifts by that amount.
    /// </summary>
    IEnumerator CorrectPositionLinear(Vector3 destination, float duration)
    {
        Vector3 translationVector = destination - transform.position;

        float remainingDuration = duration;

        while(remainingDuration > 0f)
        {
            yield return new WaitForEndOfFrame();

            // Each frame adds deltaTime/duration of the vector. The last frame adds only the
            // remaining share, so the total equals the vector. Vector (3,0,0), duration 1 and
            // three 0.4 s frames give 1.2, 1.2, then 0.6.
            if(Time.deltaTime < remainingDuration)
            {
                transform.position = transform.position + ((translationVector * (Time.deltaTime / duration)));
                remainingDuration -= Time.deltaTime;
            }
            else
            {
                // A duration of zero or less never enters the loop, so no move happens.
                transform.position = transform.position + ((translationVector * (remainingDuration / duration)));
                remainingDuration = 0f;
            }
        }
	}

    /// <summary>
    /// The total angle is measured once. Each frame then composes, in local space after the current
    /// rotation, a rotation of up to that frame's share along the path from identity toward result.
    /// </summary>
    IEnumerator CorrectRotationLinear(Quaternion result, float duration)
    {
        float totalAngleDifference = Quaternion.Angle(transform.rotation, result);

        float remainingDuration = duration;

        while (remainingDuration > 0f)
        {
            yield return new WaitForEndOfFrame();

            if (Time.deltaTime < remainingDuration)
            {
                // Total 90 degrees, duration 1 and deltaTime 0.25 allow up to 22.5 degrees per
                // frame.
                transform.rotation = transform.rotation * (Quaternion.RotateTowards(Quaternion.identity, result, totalAngleDifference * (Time.deltaTime / duration)));
                remainingDuration -= Time.deltaTime;
            }
            else
            {
                transform.rotation = transform.rotation * (Quaternion.RotateTowards(Quaternion.identity, result, totalAngleDifference * (remainingDuration / duration)));
                remainingDuration = 0f;
            }
        }
    }

    /// <summary>
    /// Aligns the player to the stage's reference transform over lerpTime, starting the animation
    /// before or after alignment as the stage requests.
    /// </summary>
    IEnumerator AnimationMobility(MobilitySpotStageInfo stageInfo)
    {
        if (debug) Debug.Log("MobilityAction.AnimationMobility()", this);

        // Mobility is also disabled here, so another spot can't start during alignment.
        Singleton<ControlManager>.instance.DisablePlayerControls(this, ControlManager.ControlType.Movement, ControlManager.ControlType.Interaction, ControlManager.ControlType.Mobility);

        // This calls the animations, much like we would normally call them.
        if (stageInfo.alignBeforeAnimating == false)
        {
            StartAnimating();
        }

        Vector3 startPosition = transform.position;

        float startYRotation = transform.eulerAngles.y;
        float startXRotation = transform.eulerAngles.x;

        float timer = 0f;
        float lerpAmount = 0f;
        bool keepLerping = true;

        // Stops the tunnel and hiding-spot follow from fighting the alignment.
        aligning = true;

        // keepLerping is reset every pass. The loop ends once no requirement is outside its 0.1
        // tolerance, or when the timer reaches lerpTime. A lerpTime of 0 skips alignment entirely.
        while (keepLerping && timer < stageInfo.lerpTime)
        {
            timer = Mathf.Min(timer + Time.deltaTime, stageInfo.lerpTime);
            if (stageInfo.lerpTime > 0f)
            {
                // lerpTime 0.5 with 0.1 s frames gives 0.2, 0.4 and so on up to 1.0, at which
                // point the loop ends.
                lerpAmount = timer / stageInfo.lerpTime;
            }
            else
            {
                lerpAmount = 1f;
            }
            keepLerping = false;

            if (debug) Debug.Log("Lerping to " + stageInfo.referenceTransform.name, stageInfo.gameObject);

            // Lerps from the fixed start position, so lerpAmount is the share of the whole path
            // covered, not a per-frame easing.
            if (stageInfo.requiresPosition && Vector3.Distance(transform.position, stageInfo.referenceTransform.position) > 0.1f)
            {
                keepLerping = true;
                transform.position = Vector3.Lerp(startPosition, stageInfo.referenceTransform.position, lerpAmount);
            }

            if (stageInfo.requiresYRotation && Mathf.Abs(transform.eulerAngles.y - stageInfo.referenceTransform.eulerAngles.y) > 0.1f)
            {
                keepLerping = true;
                transform.eulerAngles = new Vector3(transform.eulerAngles.x, Mathf.LerpAngle(startYRotation, stageInfo.referenceTransform.eulerAngles.y, lerpAmount), transform.eulerAngles.z);
            }

            if (stageInfo.requiresXRotation && Mathf.Abs(transform.eulerAngles.x - stageInfo.referenceTransform.eulerAngles.x) > 0.1f)
            {
                keepLerping = true;
                transform.eulerAngles = new Vector3(Mathf.LerpAngle(startXRotation, stageInfo.referenceTransform.eulerAngles.x, lerpAmount), transform.eulerAngles.y, transform.eulerAngles.z);
            }

            // Only the yaw turns. The target yaw is recomputed from the current position each pass
            // and blended from the starting yaw.
            if (stageInfo.requiresFacingTransform && GetAngleBetweenForwardAndFacingTransform(transform, stageInfo.referenceTransform) > 0.1f)
            {
                keepLerping = true;
                // A reference straight along +x from the player gives yaw 90.
                float targetAngle = Quaternion.LookRotation(stageInfo.referenceTransform.position - transform.position).eulerAngles.y;
                transform.eulerAngles = new Vector3(transform.eulerAngles.x, Mathf.LerpAngle(startYRotation, targetAngle, lerpAmount), transform.eulerAngles.z);
            }

            if (stageInfo.requiresDistance && Vector3.Distance(transform.position, stageInfo.referenceTransform.position) > 0.1f)
            {
                keepLerping = true;

                // The player is placed on a flat circle of radius requiredDistance around the
                // reference, in the direction it already lies. Reference (0,0,0), player (3,1,4)
                // and distance 2 give (1.2,0,1.6), level with the reference.
                Vector3 offsetVector = transform.position - stageInfo.referenceTransform.position;
                offsetVector.y = 0f;

                offsetVector = offsetVector.normalized * stageInfo.requiredDistance + stageInfo.referenceTransform.position;

                transform.position = Vector3.Lerp(startPosition, offsetVector, lerpAmount);

                if (debug) Debug.DrawLine(stageInfo.referenceTransform.position, offsetVector, Color.green, 0.5f);
            }

            yield return new WaitForEndOfFrame();
        }

        // With alignBeforeAnimating set, the type action and animation start only now, at the
        // aligned pose.
        if (stageInfo.alignBeforeAnimating == true)
        {
            StartAnimating();
        }

        // Replaces a NaN Turn value so the locomotion blend doesn't keep it. The animator is
        // non-null here because UseAbility starts this coroutine only when it exists.
        if (float.IsNaN(myAnimator.GetFloat("Turn")))
        {
            myAnimator.SetFloat("Turn", 0f);
        }

        aligning = false;

        if (debug) Debug.Log("MobilityAction.AnimationMobility() FINISHED!!!", this);
    }

    /// <summary>
    /// Activates the spot, runs its type action, then turns root motion on. Because it comes last,
    /// an action that turns root motion off here is overridden; StartZipline turns it off again
    /// later.
    /// </summary>
    void StartAnimating()
    {
        if (debug) Debug.Log("MobilityAction.StartAnimating()", this);

        if (inUseMobilitySpot != null)
        {
            inUseMobilitySpot.Activate();
        }

        UseMobilitySpot();

        //Check to see if the player has the prefered component and use it instead of the animator if so
        if (myPlayerAnimation != null)
        {
            myPlayerAnimation.applyRootMotion = true;
        }
        else if (myAnimator != null)
        {
            myAnimator.applyRootMotion = true;
        }
    }

    /// <summary>
    /// Moves the player through each lerp point in order with a timed blend and a snap at each
    /// point. It then runs the spot's action and completes at once, with no wait for any animation.
    /// </summary>
    IEnumerator NonAnimationMobility(MobilitySpotStageInfo stageInfo)
    {
        if (debug) Debug.Log("MobilityAction.NonAnimationMobility()", this);

        Singleton<ControlManager>.instance.DisablePlayerControls(this, ControlManager.ControlType.Movement, ControlManager.ControlType.Interaction, ControlManager.ControlType.Mobility);

        Vector3 startPosition = transform.position;

        float startYRotation = transform.eulerAngles.y;

        float timer = 0f;

        aligning = true;

        foreach (Transform lerpPoint in stageInfo.lerpPoints)
        {
            if (debug) Debug.Log("New lerp point (Pos:" + lerpPoint.transform.position + ", Rot:" + lerpPoint.transform.eulerAngles + "), current point (Pos:" + transform.position + ", Rot:" + transform.eulerAngles + ")", lerpPoint.transform);

            // Each point starts from wherever the previous one ended.
            startPosition = transform.position;
            startYRotation = transform.eulerAngles.y;
            float targetY = lerpPoint.eulerAngles.y;
            // A start yaw more than 180 degrees above the target moves the target up a turn. Start
            // 350 and point 10 give a target of 370, a 20-degree turn; Unity stores 370 as 10.
            if (startYRotation - lerpPoint.eulerAngles.y > 180f)
            {
                targetY = targetY + 360f;
            }
            
            timer = 0f;

            // Lerp and LerpAngle clamp t to 1, so a last frame that overshoots lerpTime doesn't go
            // past the point. A lerpTime of 0 skips straight to the snap.
            while ((Vector3.Distance(transform.position, lerpPoint.position) > 0.1f || Mathf.Abs(transform.eulerAngles.y - targetY) > 0.1f) && timer < stageInfo.lerpTime)
            {
                timer = timer + Time.deltaTime;
                transform.position = Vector3.Lerp(startPosition, lerpPoint.position, timer / stageInfo.lerpTime);
                transform.eulerAngles = new Vector3(transform.eulerAngles.x, Mathf.LerpAngle(startYRotation, targetY, timer / stageInfo.lerpTime), transform.eulerAngles.z);
                yield return new WaitForEndOfFrame();
            }

            // The snap removes any gap left inside the 0.1 tolerance or at timeout.
            transform.position = lerpPoint.position;
            transform.eulerAngles = new Vector3(transform.eulerAngles.x, targetY, transform.eulerAngles.z);
        }

        if (inUseMobilitySpot != null)
        {
            inUseMobilitySpot.Activate();
        }

        UseMobilitySpot();

        // Completes before aligning is cleared, so the follow updates stay off until controls and
        // the spot are reset.
        MobilityActionComplete();

        aligning = false;

        if (debug) Debug.Log("MobilityAction.NonAnimationMobility() FINISHED!!!", this);
    }
    #endregion

    #region General Helper Functions

    /// <summary>
    /// The forward direction comes from this object's transform, not from the from argument. The
    /// only call passes the player's transform as from, so both are the player. Both vectors are
    /// flattened to the ground plane and the unsigned angle is returned, from 0 to 180.
    /// </summary>
    float GetAngleBetweenForwardAndFacingTransform(Transform from, Transform to)
    {
        Vector2 selfForward = new Vector2(transform.forward.x, transform.forward.z);
        Vector3 offset = to.position - from.position;
        Vector2 targetVector = new Vector2(offset.x, offset.z);

        return Vector2.Angle(selfForward, targetVector);
    }

    public bool HaveValidMobilitySpot()
    {
        return HaveValidMobilitySpot(GetCurrentMovementMode());
    }

    /// <summary>
    /// The in-use spot is checked first. Otherwise the result is true if any nearby spot accepts
    /// the mode; the scan does not stop early, which doesn't change the result.
    /// </summary>
    public bool HaveValidMobilitySpot(PlayerMovement_Enum.MovementMode movementMode)
    {
        bool haveMobility = false;

        if (inUseMobilitySpot != null && inUseMobilitySpot.CanBeUsed(movementMode))
        {
            haveMobility = true;
        }
        else
        {
            // Go through the list of nearby spots...
            foreach (MobilitySpot ms in nearbyMobilitySpots)
            {
                // If at least 1 spot is valid, we pass it on.
                if (ms.CanBeUsed(movementMode))
                {
                    haveMobility = true;
                }
            }
        }

        return haveMobility;
    }

    /// <summary>
    /// Maps PlayerMovement's own mode enum onto the enum that spots use. Stalk, unknown modes and a
    /// missing PlayerMovement all map to None.
    /// </summary>
    private PlayerMovement_Enum.MovementMode GetCurrentMovementMode()
    {
        if (myPlayerMovement != null)
        {
            switch(myPlayerMovement.currentMovementMode)
            {
                case(PlayerMovement.MovementMode.Normal):
                    return PlayerMovement_Enum.MovementMode.Walking;

                case(PlayerMovement.MovementMode.Sneak):
                    return PlayerMovement_Enum.MovementMode.Sneaking;

                case(PlayerMovement.MovementMode.Scurry):
                    return PlayerMovement_Enum.MovementMode.Scurrying;

                // If we're currently stalking, we can't use mobility spots at all
                case(PlayerMovement.MovementMode.Stalk):
                    return PlayerMovement_Enum.MovementMode.None;

                default:
                    return PlayerMovement_Enum.MovementMode.None;
            }
        }

        return PlayerMovement_Enum.MovementMode.None;
    }

    /// <summary>
    /// Turns mobility actions back on and levels the player upright, keeping only its yaw.
    /// </summary>
    public void EnableMobilityActionAfterAnimation()
    {
        mobilityActionEnabled = true;
        transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, 0);
    }
    #endregion
}

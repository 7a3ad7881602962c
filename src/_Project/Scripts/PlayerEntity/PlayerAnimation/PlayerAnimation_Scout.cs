using System.Collections;
using UnityEngine;
using Cinemachine;

/// <summary>
/// Handles animation syncing, ik targets, and animation events for the scout character
/// </summary>
[ExecuteAlways]
[RequireComponent(typeof(Animator))]
public class PlayerAnimation_Scout : PlayerAnimation_Base
{
    #region Variables

    [SerializeField] protected bool onLedge = false;

    protected HangArea myHangArea;
    protected CinemachineDollyCart myZiplineCart;
    protected Transform squeezeUnderEndPoint;


    protected const string a_descendToLedge = "Ledge Climb Down";
    protected const string a_HangLedgeLoop = "Hang Loop Blend Tree";
    protected const string a_ClimbUpLedge = "Hang Ledge Climb Up";
    protected const string a_scurryMovement = "Movement.MobilityMode";

    #endregion

    #region Animation State Management

    /// <summary>
    /// This is called after a fall animation has completed, or has been interrupted.
    /// </summary>
    protected override void PerformLandingAnimationTransition()
    {
        // Scurrying lands straight into the mobility state instead of using the base landing
        // transition.
        if(myPlayerMovement.currentMovementMode == PlayerMovement_Enum.MovementMode.Scurrying)
        {
            myAnimator.CrossFadeInFixedTime(a_scurryMovement, 0.25f);
        }
        else
        {
            base.PerformLandingAnimationTransition();
        }
    }

    /// <summary>
    /// Called as an animation event from climb up animation begin
    /// </summary>
    public void ClimbUpAnimationStarted()
    {
        ((PlayerMovement_Scout)myPlayerMovement).StartClimbUpFromLedge();
    }

    /// <summary>
    /// Called by the input manager to trigger animation of climb down action
    /// </summary>
    public void DescendToLedge()
    {
        // Root motion lets the climb-down clip move the body onto the ledge.
        applyRootMotion = true;
        myAnimator.CrossFadeInFixedTime(a_descendToLedge, 0.25f);
    }

    /// <summary>
    /// Called after climb down animation is finished. Automatically passes hang ledge animation, which is part of the climb down exit state, to the hang table.
    /// </summary>
    protected void ClimbDownAnimationExit()
    {
        ((PlayerMovement_Scout)myPlayerMovement).FinishClimbingDownToLedge();

        // The hang area comes from the movement component. If an area is already held, it is kept.
        StartHangLedge(((PlayerMovement_Scout)myPlayerMovement).myHangArea);
    }

    public void StartHangLedge(HangArea newHangArea)
    {
        Debug.Log("<color=green>Start Hang Ledge</color>", this);
        EngageHangLedge(newHangArea);
        myAnimator.CrossFadeInFixedTime(a_HangLedgeLoop, 0.25f);
    }

    /// <summary>
    /// sets character as intangible and begins allowing shimmying.
    /// </summary>
    /// <param name="newHangArea"></param>
    protected void EngageHangLedge(HangArea newHangArea)
    {
        // An area already held is not replaced. A new one takes effect only after
        // DisengageHangLedge clears it.
        if (myHangArea == null)
        {
            myHangArea = newHangArea;
        }

        applyRootMotion = true;
        onLedge = true;
    }

    /// <summary>
    /// ends intangibility and shimmying
    /// </summary>
    protected void DisengageHangLedge()
    {
        // The cart is stopped before the area is released so it does not keep moving. myHangArea
        // must be set here.
        myHangArea.myCart.m_Speed = 0f;
        myHangArea = null;
        applyRootMotion = false;
        onLedge = false;
    }

    /// <summary>
    /// Called by input manager. Primes transition into climb up animation
    /// </summary>
    public void ClimbUp(HangArea newHangArea)
    {
        Debug.Log("<color=green>Climb Up</color>", this);

        // If coming from the ground, engage ledge state
        if (!onLedge)
        {
            EngageHangLedge(newHangArea);
        }

        myAnimator.CrossFadeInFixedTime(a_ClimbUpLedge, 0.25f);
    }

    protected void ClimbUpAnimationExit()
    {
        DisengageHangLedge();
        ((PlayerMovement_Scout)myPlayerMovement).FinishClimbingUpFromLedge();
    }

    public void DropFromLedge()
    {
        DisengageHangLedge();

        BecomeAirborne();
    }

    /// <summary>
    /// sets the character as squeezing through a gap.
    /// </summary>
    public void StartSqueezeUnder(Transform endPoint)
    {
        squeezeUnderEndPoint = endPoint;

        if (myAnimator != null)
        {
            applyRootMotion = true;
            // transitionLadder is the fade duration here and also the earliest start time for the
            // target match.
            myAnimator.CrossFadeInFixedTime("Squeeze Through", transitionLadder);
        }
    }

    /// <summary>
    /// sets the whole body position, using the squeeze through animation, to fit on the endpoint and slip through a space. Must be the right animation for this to work.
    /// </summary>
    public void SqueezeThroughMatchTarget()
    {
        Debug.Log("PlayerMovement_Scout.SqueezeThroughMatchTarget()");

        if (squeezeUnderEndPoint != null)
        {
            // Matching starts at the current normalized time, or at transitionLadder if that is
            // later, and ends at 0.5. It must therefore be called before the clip reaches halfway.
            myAnimator.MatchTarget(
            squeezeUnderEndPoint.position,
            squeezeUnderEndPoint.rotation,
            AvatarTarget.Root,
            new MatchTargetWeightMask(Vector3.one, 1f),
            Mathf.Max(myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime, transitionLadder),
            .5f);
        }

    }

    public void SqueezethroughAnimationFinished()
    {
        // This hands movement back after StartSqueezeUnder enabled root motion.
        applyRootMotion = false;
    }
    #endregion

    #region Lifecycle and Updates

    protected override void LateUpdate()
    {
        if (myPlayerMovement != null)
        {
            if (onLedge && myPlayerMovement is PlayerMovement_Scout)
            {
                // Shimmy input passes through only while shimmying is allowed, not climbing down,
                // and the path has room in the input direction. Otherwise x is zeroed. myHangArea
                // must be set whenever onLedge is true.
                if (((PlayerMovement_Scout)myPlayerMovement).shimmyEnabled && !((PlayerMovement_Scout)myPlayerMovement).climbingDownLedge  && !myHangArea.AtEndOfPath(myPlayerMovement.publicRawMoveInput.x))
                {
                    myMovementVector = myPlayerMovement.publicRawMoveInput;
                }
                else
                {
                    myMovementVector.x = 0f;
                }

                // Input is clamped to -1..1 and damped by turnDampTime.
                myAnimator.SetFloat("Turn", FloorAbsoluteValue(Mathf.Clamp(myMovementVector.x, -1f, 1f)), turnDampTime, Time.deltaTime);

            }
            else
            {
                base.LateUpdate();
            }
        }
    }

    /// <summary>
    /// When on ledge, set speed of cart based on client animation movement vector
    /// </summary>
    public override void OnAnimatorMove()
    {
        // On a ledge with no hang area, base root motion handling is skipped entirely.
        if (onLedge)
        {
            if (myHangArea != null)
            {
                // The animator velocity is taken into cart space, and its forward part becomes
                // cart speed, so the shimmy clip drives the cart along its path.
                myHangArea.UpdateCartSpeed(myHangArea.myCart.transform.InverseTransformDirection(myAnimator.velocity).z);
                base.OnAnimatorMove();
            }
        }
        else
        {
            base.OnAnimatorMove();
        }

    }



    #endregion

    #region Misc Public Methods



    public void SetZiplineCart(CinemachineDollyCart newCart)
    {
        myZiplineCart = newCart;
    }

    /// <summary>
    /// This yields once and sets no IK targets.
    /// </summary>
    public override IEnumerator OnAnimatorIK(int layerIndex)
    {
        yield return null;
    }

    /// <summary>
    /// sets hang area to null and on ledge to false.
    /// </summary>
    public override void Reset()
    {
        // Ledge state is cleared after the base reset. The cart speed is left as it is, unlike in
        // DisengageHangLedge.
        base.Reset();
        myHangArea = null;
        onLedge = false;
    }

    #endregion


}

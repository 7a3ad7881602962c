using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// The animation script for an AI NPC. Must have a custom script for each npc, to handle npcs with different animations.
/// </summary>
/// 
[ExecuteAlways]
public class NPCAnimation : CharacterAnimation
{
    //Basically everything in this script is either checking if the Animator exists, or setting Animator parameters!
    
    public Base_Sense_AI myAI;
    public NavMeshAgent myNavMeshAgent;
    public DollyTrackNavLink myDollyTrackNavLink;

    /// <summary>
    /// Only StartDollyTrackNavLink sets this; FinishDollyTrackNavLink and Reset clear it.
    /// UpdateAnimator and OnAnimatorMove both change behaviour on it.
    /// </summary>
    public bool onDollyTrackLink { get; protected set; }

    protected Vector3 move;

    //This is the multiplier that can be used to adjust the speed of animations
    [SerializeField] protected float m_AnimSpeedMultiplier = 1f;
    //This is the foward the animator is set at.
    [SerializeField] protected float animatorForward;
    //This is the normal direction of the ground (if the npc is not using nav mesh).   
    protected Vector3 m_GroundNormal;

    //Additional parameters for animation
    [SerializeField] protected bool currentSneaking;
    protected bool currentScurrying, m_customForwardTurn;

    //The coroutine for lerping the NPC position while on a dolly track
    protected Coroutine lerpRoutine;

    /// <summary>
    /// The max radians per second the npc can turn based on maxangular speed from the navmesh agent.
    /// </summary>
    [SerializeField] protected float maxTurnRadians;

    //Constant parameters for the animator (must match the parameter name exactly)
    protected const string f_forward = "Forward";
    protected const string f_turn = "Turn";
    protected const string b_grounded = "OnGround";
    protected const string b_sneak = "Crouch";
    protected const string b_scurry = "MobilityMode";
    protected const string b_stunned = "Stunned";
    /// <summary>
    /// The a_ names are Animator state names for CrossFadeInFixedTime, not parameters.
    /// </summary>
    protected const string a_hit = "Get_Hit";
    protected const string a_waveOnce = "Wave Once";
    protected const string a_interact = "Interact";

    [SerializeField] private Vector3 customV3;
    [SerializeField] protected Vector3 myMovementVector;

    public bool applyRootMotion
    {
        get
        {
            return _ARM;
        }
        set
        {
            _ARMDirty = true;
            _ARM = value;
        }
    }

    protected Transform matchTargetTransform;
    protected MatchTargetParamaters standbyMatchTargetParamaters;

    /// <summary>
    /// _ARM is the wanted root-motion state, and _ARMDirty means the Animator and rigidbody have
    /// not received it yet. Only OnAnimatorMove clears the flag.
    /// </summary>
    protected bool _ARMDirty, _ARM;

    public bool ignoreBuiltinRootMotion;

    /// <summary>
    /// Unfreezes NPCs, etc.
    /// </summary>
    public override void Reset()
    {
        //This restarts the NPC if it's stuck for whatever reason (for dev reasons)
        onDollyTrackLink = false;
        myDollyTrackNavLink = null;

        // Stop the lerp so it no longer writes the transform once the track state is cleared.
        if (lerpRoutine != null)
        {
            StopCoroutine(lerpRoutine);
            lerpRoutine = null;
        }

        base.Reset();
    }

    public void OnEnable()
    {
        // Marking the state dirty makes the next OnAnimatorMove push the stored root-motion state
        // again after the component is re-enabled.
        _ARMDirty = true;

        //If there is no set NavMeshAgent when the script wakes, then get it from the body (most NPCs will have it on the body).
        //If there's still not one, don't worry, there's another thing that happens in the Update/UpdateAnimator script.
        if (myNavMeshAgent == null)
        {
            myNavMeshAgent = GetComponent<NavMeshAgent>();
        }

        if (myNavMeshAgent != null)
        {
            // Agent angular speed is in degrees per second, so 120 deg/s becomes about 2.09 rad/s.
            maxTurnRadians = myNavMeshAgent.angularSpeed * Mathf.Deg2Rad;
        }
    }

    /// <summary>
    /// Modified to get the movement of the NPC, and apply it into the animator only if it has an animator and an AI.
    /// </summary>
    public void Update()
    {
        //This is so it only updates the animator and stuff when in game. It wasn't broken in the editor, it was just throwing up a lot of Errors.
        if (myAnimator != null && myAI != null)
        {
            //If there is a Nav Mesh Agent
            if (myNavMeshAgent != null && myNavMeshAgent.enabled)
            {
                if(myAI.myNavigationSpeed == AIEnum.NavigationSpeed.Stationary)
                {
                    move = Vector2.zero;
                }
                else
                {
                    // Agent velocity is in world space. Converting it to local space makes z the
                    // forward speed and x the sideways speed that drive Forward and Turn. For
                    // example, facing world +x and moving at (2,0,0) gives local (0,0,2).
                    move = transform.InverseTransformDirection(myNavMeshAgent.velocity);

                    // A modifier of 0 would zero the forward value, so 0 is treated as unset and
                    // written back to the AI as 1.
                    if(myAI.m_TerrainSpeedModifier == 0)
                    {
                        myAI.m_TerrainSpeedModifier = 1;
                    }

                    move.z *=  myAI.m_TerrainSpeedModifier;
                }
                
            }
            else
            {
                //We need to reset the NPC's movement stats when it's not using something (like a dolly track)
                move = Vector3.zero;
            }
            UpdateAnimator(move);
        }
        else
        {
            // With ExecuteAlways this also runs in the editor. A missing Animator or AI switches
            // the component off, and it stays off until it is enabled again.
            enabled = false;
        }

    }

    /// <summary>
    /// sets the animator values based on different things. The important thing is that each move direction's must be from -1 to 1.
    /// </summary>
    /// <param name="functionInputMove"></param>
    protected void UpdateAnimator(Vector3 functionInputMove)
    {
        if (myAnimator)
        {
            //only updates the animator parameters for the npc when the npc has an animator.

            if (onDollyTrackLink && myDollyTrackNavLink != null)
            {
                //When the npc is on a dolly track, we need to make the npc go forward, but keep in mind if the npc can't go forward (like on a one-dimensional sliding or balancing dolly link), and update them approximately
                if(myDollyTrackNavLink.myDollyTrackType == DollyTrackNavLink.DollyTrackType.Sidle)
                {
                    // Sidle drives Turn with the opposite sign to forwardMultiplier and leaves
                    // Forward alone. Other track types set neither parameter here.
                    myAnimator.SetFloat(f_turn, -myDollyTrackNavLink.forwardMultiplier, .1f, Time.deltaTime);
                }
                else if(myDollyTrackNavLink.myDollyTrackType == DollyTrackNavLink.DollyTrackType.BalanceBeam)
                {
                    myAnimator.SetFloat(f_forward, 1, .1f, Time.deltaTime);
                }

            }
            else if(!m_customForwardTurn)
            {
                //Otherwise, we assume the npc is walking/running normally, or otherwise is moving with a swimming animation (if that's how the animation is set up)
                //This opts to calculate by distance per second and then converting it into a speed, rather than just work from the rigidbody itself.
                //Movement should be the solid constant inputted/making the npc move.
                //I made it do it this way rather than lots of complicated calculations because otherwise animations can desync if you use the rigidbody method, or if the movement by distance is too small :(

                //This essentially checks if the nav mesh agent is enabled, and if it is, it gets the forward direction of the npc (as a local direction).

                //This also includes a limiting feature: the clamp01 makes it so that if the animator calculates that the npc could go beyond the forward=1 state (which should be equal to the nav mesh speed),
                //then it's clamped to 1 instead, to ensure they don't slide on the ground as they move.

                if (myNavMeshAgent != null && myNavMeshAgent.enabled)
                {
                    // Stationary skips the division. Update already passes zero movement in that
                    // mode, so Forward damps to 0.
                    animatorForward = functionInputMove.z;

                    if (myAI.myNavigationSpeed != AIEnum.NavigationSpeed.Stationary)
                    {
                        // Forward is divided by the current speed mode modifier and then clamped,
                        // so 1 is full speed and backwards motion reads as 0. For example, a local
                        // z of 3 with a modifier of 2 gives 1.5, which is clamped to 1.
                        animatorForward = functionInputMove.z / myAI.CurrentSpeedModeModifier(myAI.myNavigationSpeed);
                    }

                    animatorForward = Mathf.Clamp01(animatorForward);
                }
                else
                {
                    //If the animator shouldn't animate forward, keep the value still at 0
                    animatorForward = 0;
                }

                myAnimator.SetFloat(f_forward, animatorForward, .1f, Time.deltaTime);

                //This encompasses standard turning animations for all npcs
                myAnimator.SetFloat(f_turn, Mathf.Clamp(functionInputMove.x, -1f, 1f), .1f, Time.deltaTime);
            }
        }
    }

    public void JumpTo()
    {
        //Unfortunately, Map Off Mesh Animation does not seem to work with Root-Motion-based animations.
        //The off mesh link jump must only be played using legacy animations that the animation's Root Transform can be removed from, or by instead playing animations in-editor.
        //My only solution is to make the Animation off Mesh Link's transform and bounds very precise to match the jump that the refugee will play.
        if (standbyMatchTargetParamaters == null)
        {
            // The parameters are built once and kept, and later calls reuse the same object.
            standbyMatchTargetParamaters = new MatchTargetParamaters();
            standbyMatchTargetParamaters.avatarMatchTarget = AvatarTarget.Root;
            standbyMatchTargetParamaters.positionWeight = Vector3.one;
            standbyMatchTargetParamaters.rotationWeight = 1;
            // The match window covers 7% to 55% of the jump clip's normalized time.
            standbyMatchTargetParamaters.normalizedStartTime = 0.07f;
            standbyMatchTargetParamaters.normalizedTargetTime = 0.55f;
            standbyMatchTargetParamaters.myMatchType = MatchTargetParamaters.matchType.Jump;
        }
    }

    protected void AnimationEvent_MatchJumpTarget()
    {
    }

    #region ExternalAnimationFunctions(forTheAI)
    /// <summary>
    /// This function is so that the AI (or otherwise) can change if the NPC is set to sneaking.
    /// </summary>
    /// <param name="newSneaking"></param>
    public virtual void SetSneaking(bool newSneaking)
    {
        if (showDebugLogs)
        {
            Debug.Log(gameObject.name + " has been told to set the sneak bool to " + newSneaking + ", and the current sneak value on this script is " + currentSneaking, this);
        }

        //The animation script will take this to mean the NPC is going to wait.
        if (myAnimator != null)
        {
            //Only set the bool when it's different than the current state, so the animation doesn't have to update every frame.
            if (currentSneaking != newSneaking)
            {
                // The cache only updates when an Animator exists, so a later call with the same
                // value still reaches the Animator.
                myAnimator.SetBool(b_sneak, newSneaking);
                currentSneaking = newSneaking;
            }

        }
    }

    public virtual void GetHit(bool isStunned)
    {
        if(myAnimator != null)
        {
            //This will play the animation that the npc is getting hit.
            myAnimator.CrossFadeInFixedTime(a_hit, 0.25f, 0);

            // The hit animation always plays on layer 0; isStunned only sets the Stunned bool.
            SetStunned(isStunned);
        }
    }

    public virtual void SetStunned(bool newStunned)
    {
        if(myAnimator != null)
        {
            //This will play the animation that the npc is getting hit.
            myAnimator.SetBool(b_stunned, newStunned);
        }
    }

    public virtual void SetScurry(bool newScurry)
    {
        if (showDebugLogs)
        {
            Debug.Log(string.Format("Set Scurry bool ({0}) on {1} to {2}", b_scurry, gameObject.name, newScurry), this);
        }
        
        if(myAnimator != null)
        {
            if(currentScurrying != newScurry)
            {
                // This follows the same change-only rule as sneaking, so repeated calls with the
                // same value never touch the Animator.
                currentScurrying = newScurry;
                myAnimator.SetBool(b_scurry, currentScurrying);
            }
    
        }   
    }

    /// <summary>
    /// Plays the animation for the npc waving once.
    /// </summary>
    public virtual void WaveOnce()
    {
        if(myAnimator != null)
        {
            //Play the wave once animation (add this state). just using transition here since it's custom
            myAnimator.CrossFadeInFixedTime(a_waveOnce, .25f);
        }
    }

    /// <summary>
    /// Plays the interact animation for the npc
    /// </summary>
    public virtual void GenericInteract()
    {
        if (myAnimator != null)
        {
            //using crossfade instead of bool since I don't need anything special about the bool of interaction
            myAnimator.CrossFadeInFixedTime(a_interact, .25f);
        }
    }

    #endregion

    //This last section of animations and stuff is all hard-coded for specific animations, such as to set the animations to lerp to the dolly tracks instead of teleporting to them

    /// <summary>
    /// Makes the npc lerp and face the correct direction and position for the dolly track. It doesn't actually finish until the animation plays out, though (IEnumerator function later in the script)
    /// </summary>
    public void StartDollyTrackNavLink(DollyTrackNavLink newDollyTrackNavLink)
    {
        //This function is only found in the npc animation script, because it is unlikely that any other script except animations will need special actions for the npc to do stuff about dolly tracks.

        //Only change anything if it's actually different than a null given
        //I feel this isn't really nessecary but it makes sure nothing goes wrong?
        if (newDollyTrackNavLink != null)
        {
            myDollyTrackNavLink = newDollyTrackNavLink;
            //Only finish if there is actually a dolly track to send the npc down
            if (myDollyTrackNavLink != null)
            {
                //the Sidle And Balance beam animations are hard-coded; for any others I add, I will need to add them here

                //This marks the npc as on a dolly track, and impacts the type of animation and how the movement functions in update() above.
                onDollyTrackLink = true;

                if (myAnimator != null)
                {
                    //Depending on the type of animation and dolly track they have, we need to set the animation and apply that to each type of animation
                    //It's also important to give hard rotations for the different tricky dolly limitations.

                    if(myDollyTrackNavLink.myDollyTrackType == DollyTrackNavLink.DollyTrackType.BalanceBeam)
                    {
                        //Start the coroutine that lets the animations lerp correctly between the dolly track
                        StartCoroutine(DollyTrackInitialization(Vector3.zero, Quaternion.LookRotation(Vector3.forward * myDollyTrackNavLink.forwardMultiplier)));    
                        // Position zero is the cart's local origin after parenting, and the sign
                        // of forwardMultiplier picks whether the NPC faces the cart's +z or -z.
                        myAnimator.CrossFadeInFixedTime(a_balanceBeam, .25f);
                    }
                    else if(myDollyTrackNavLink.myDollyTrackType == DollyTrackNavLink.DollyTrackType.Sidle)
                    {
                        // Sidle faces local -x, which is sideways to the track.
                        StartCoroutine(DollyTrackInitialization(Vector3.zero, Quaternion.LookRotation(-Vector3.right)));                       
                        myAnimator.CrossFadeInFixedTime(a_sidle, .25f);
                    }

                }
            }
        }   
    }
    
     protected IEnumerator DollyTrackInitialization(Vector3 destinationPosition, Quaternion destinationRotation)
     {
        //We just need to wait until the next frame when the script actually starts to lerp
        yield return new WaitForEndOfFrame();
        //This can also be null if the cart dolly track is moving.
        //I haven't reeeealllly tested a lot of stuff with the Cart checks, so there may be some weird problems where the NPC starts on the edge of the dolly track instead actually on it.

        //Just wait for one more frame
        yield return null;
        // Parenting and lerping only happen when the link has a cart; otherwise the NPC stays
        // where it was when the link started.
        if (myDollyTrackNavLink != null && myDollyTrackNavLink.myCart != null)
        {
            // SetParent keeps the world pose, so the lerp below slides the NPC from where it
            // stands to the cart's local origin.
            transform.SetParent(myDollyTrackNavLink.myCart.transform);

            //I realized that this only matters when the dolly track is a cart, or the animation speed is faster than the agent speed. 
            lerpRoutine = StartCoroutine(LerpTo(destinationPosition, true, destinationRotation, true, .5f));
        }

     }

    public void FinishDollyTrackNavLink()
    {
        //End the dolly track stuff
        onDollyTrackLink = false;

        //We have to tell the NPC they're finished too. IF they're a refugee.
        if (myAI as Refugee_AI != null)
        {
            ((Refugee_AI)myAI).ExternalFinishDollyTrackNavLink();
        }

        //I don't want the npc AND the cart to destroy themselves sadly (sucks to)
        myDollyTrackNavLink = null;

        //It is time for the npcs to stand back up and be basic npc again :)
        BeginWalking();
    }

    #region MoleSpecificAnimationStuff

    public void OnAnimatorMove()
    {
        //There may be some weird error where when the npc has the dollytrack destroyed, the NPC can't remove themselves from the dolly track. Add some measures later
        if (myAnimator != null)
        {
            // While on a dolly track, no built-in root motion is applied here.
            if (onDollyTrackLink)
            {
                //When the npc is on the dollytrack and therefore controlling a dolly track, we need to tell the dolly track how fast the npc is going, or it'll slip sometimes! :(
                if (myDollyTrackNavLink != null)
                {
                    // Cart speed follows the animation's velocity rather than the agent's, so the
                    // cart keeps pace with the animated feet.
                    myDollyTrackNavLink.UpdateCartSpeed(myAnimator.velocity.magnitude);

                    //Check if the npc is finished walking along the dolly track (bottom of status function under the DollyTrackNavLink script) - checking infinitely slows down the game
                    if (myDollyTrackNavLink.IsFinished())
                    {
                        // IsFinished is checked once per animator move. Finishing clears the link,
                        // so the next frame takes the off-track path.
                        FinishDollyTrackNavLink();
                    }
                }

                else
                {
                    // A missing link while still flagged as on a track ends the track state rather
                    // than leaving the flag set.
                    FinishDollyTrackNavLink();
                }

            }
            else
            {
                //if it's not on a dolly track, then it can have root motion applied however (for animations with root motion setting, not legacy animations)
                if(_ARM && !ignoreBuiltinRootMotion)
                myAnimator.ApplyBuiltinRootMotion();
            }

            // The root-motion state is pushed here once per change, not in the setter.
            if (_ARMDirty)
            {
                _ARMDirty = false;
                myAnimator.applyRootMotion = _ARM;

                // This is an exact type match, so subclasses of Refugee_AI skip it. Root motion on
                // makes the rigidbody kinematic with gravity off, so physics does not fight the
                // animation; root motion off restores both.
                if (myAI != null && myAI.myNavMeshAgent != null && myAI.GetType() == typeof(Refugee_AI))
                {
                    (myAI as Refugee_AI).myRigidbody.useGravity = !_ARM;
                    (myAI as Refugee_AI).myRigidbody.isKinematic = _ARM;
                }
            }
        }

    }

    public IEnumerator LerpTo(Vector3 destinationPosition, bool localPosition, Quaternion destinationRotation, bool localRotation, float lerpTime)
    {   
        float timeRemaining = lerpTime;

        while(timeRemaining > 0)
        {
            if (localPosition)
            {
                // Lerping from the destination toward the current value, with t = remaining/total,
                // moves the NPC a growing share of the remaining gap each frame. For example, with
                // a total of 0.5s and 0.25s left, t is 0.5, so it lands halfway between where it
                // is now and the destination.
                transform.localPosition = Vector3.Lerp(destinationPosition, transform.localPosition, (timeRemaining/lerpTime));
            }
            else
            {
                transform.position = Vector3.Lerp(destinationPosition, transform.position, (timeRemaining / lerpTime));
            }

            if (localRotation)
            {
                transform.localRotation = Quaternion.Lerp(destinationRotation, transform.localRotation, (timeRemaining / lerpTime));
            }
            else
            {
                transform.rotation = Quaternion.Lerp(destinationRotation, transform.rotation, (timeRemaining / lerpTime));
            }

            timeRemaining -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        //This will finish the lerping 0.01sec (0.5sec/50frames) away from the dolly cart, so we should snap the npc back onto the cart.

        if (localPosition)
        {
            // The loop stops as soon as time runs out, usually short of the exact destination, so
            // the final pose is set outright.
            transform.localPosition = destinationPosition;
        }
        else
        {
            transform.position = destinationPosition;
        }


        if (localRotation)
        {
            transform.localRotation = destinationRotation;
        }
        else
        {
            transform.rotation = destinationRotation;
        }

        // The handle is cleared so Reset and FinishEnterBurrow do not try to stop a routine that
        // has already ended.
        lerpRoutine = null;
    }


    #endregion


    //These functions allow the NPC to stick to the target the animation is supposed to match to. This means that the arms, for example, don't fall off when using rope dolly tracks.
    public void MatchTargetNow(MatchTargetParamaters paramaters)
    {
        Vector3 targetTransformPos = Vector3.zero;
        Vector3 targetTransformRot = Vector3.zero;

        if (myAnimator != null)
        {
            Debug.Log(string.Concat("Match it now! in transition: ", myAnimator.IsInTransition(0).ToString(), ", name: ", myAnimator.GetCurrentAnimatorStateInfo(0).ToString()));

            switch (paramaters.myMatchType)
            {
                case MatchTargetParamaters.matchType.BurrowEnter:
                    // This is an exact type check, so only a Refugee_AI that has dig info supplies
                    // a burrow target.
                    if (myAI != null && myAI.GetType() == typeof(Refugee_AI) && ((Refugee_AI)myAI).currentDigInfo != null)
                    { 
                        if(((Refugee_AI)myAI).currentDigInfo.myCart != null)
                        {
                            targetTransformPos = ((Refugee_AI)myAI).currentDigInfo.myCart.transform.position;
                            targetTransformRot = ((Refugee_AI)myAI).currentDigInfo.myCart.transform.rotation.eulerAngles;
                        }
                        else
                        {
                            targetTransformPos = ((Refugee_AI)myAI).currentDigInfo.referenceTransform.position;
                            targetTransformRot = ((Refugee_AI)myAI).currentDigInfo.referenceTransform.rotation.eulerAngles;
                        }

                        targetTransformRot = ((Refugee_AI)myAI).currentDigInfo.referenceTransform.rotation.eulerAngles;

                        if (((Refugee_AI)myAI).currentDigInfo.cartStartingPosition > 0)
                        {
                            // A cart starting on the positive side turns the yaw half a turn,
                            // wrapped into 0..360. For example, 270 becomes 90.
                            targetTransformRot.y = Mathf.Repeat(180 + targetTransformRot.y, 360);
                        }

                    }
                    
                    break;

                case MatchTargetParamaters.matchType.BurrowExit:
                    if (myAI != null && myAI.GetType() == typeof(Refugee_AI) && ((Refugee_AI)myAI).currentDigInfo != null)
                    {
                        if (((Refugee_AI)myAI).currentDigInfo.myOffMeshLink != null)
                        {
                            targetTransformPos = ((Refugee_AI)myAI).currentDigInfo.myOffMeshLink.endTransform.position;
                            targetTransformRot = ((Refugee_AI)myAI).currentDigInfo.myOffMeshLink.endTransform.rotation.eulerAngles;
                        }
                        else
                        {
                            targetTransformPos = ((Refugee_AI)myAI).currentDigInfo.referenceTransform.position;
                            targetTransformRot = ((Refugee_AI)myAI).currentDigInfo.referenceTransform.rotation.eulerAngles;
                        }
                    }
                    break;

                case MatchTargetParamaters.matchType.Jump:
                    if (myAI != null)
                    {
                        //The jumps will be the off mesh link normally
                        if(myAI.myLinkData != null)
                        {
                            // Only the position comes from the link; the rotation stays at zero.
                            targetTransformPos = myAI.myLinkData.endPoint;
                        }
                        else if(myNavMeshAgent != null)
                        {
                            if(myNavMeshAgent.currentOffMeshLinkData.offMeshLink != null)
                            {

                            }
                        }
                    }
                
                    break;
            }
            

            // MatchTarget starts at the later of the configured start time and the state's current
            // normalized time, so a call made partway through the clip matches from where it is
            // now. If no branch above found a target, position and rotation stay at zero.
            Debug.DrawLine(transform.position, targetTransformPos, Color.red, 3);

            //Keep in mind that this class does not do anything if it doesn't recieve an update every frame.
            myAnimator.MatchTarget(targetTransformPos, Quaternion.Euler(targetTransformRot), paramaters.avatarMatchTarget, new MatchTargetWeightMask(paramaters.positionWeight, paramaters.rotationWeight), Mathf.Max(paramaters.normalizedStartTime, myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime), paramaters.normalizedTargetTime);
        }

    }
}

/*
 * An archer rat that attacks when its current target is the player and either awareness is full or
 * attackInstantly is set. The attack is a four-step queue: knock arrow, draw bow, aim, fire. Act
 * runs the front step on each call until that step calls RemoveCurrentBehaviour. With a
 * RatArcherAnimation script, the draw and fire steps wait for the public FinishDrawBow,
 * ReleaseArrow and FinishFireBow; without one, bowTimer times every step. If sight is lost
 * mid-step, player awareness is decreased, and when that call reports true the target is dropped
 * and the AI reset. While attacking, timeFiring grows and is divided by timeToFire to fill the
 * projectile icon.
 */
using UnityEngine;

/// <summary>
/// AI Tuned for archers.
/// </summary>
public class Rat_Archer_AI : Rat_AI {
	/// <summary>
	/// The time to knock arrow.
	/// </summary>
	public float timeToKnockArrow = 2f;
	/// <summary>
	/// The time to draw bow.
	/// </summary>
	public float timeToDrawBow = 2f;
	/// <summary>
	/// The time to aim.
	/// </summary>
	public float timeToAim = 0.5f;
	/// <summary>
	/// The accuracy angle.
	/// </summary>
	public float accuracyAngle = 5f;
	/// <summary>
	/// The bow force.
	/// </summary>
	public float bowForce = 100f;
	/// <summary>
	/// The bow accuracy.
	/// </summary>
	public float bowAccuracy = 0.04f;

	/* Bow Aiming */
	/// <summary>
	/// The attack instantly.
	/// </summary>
	[Header("Archer Variables")]
	public bool attackInstantly = false;
	/// <summary>
	/// For AI spawns, first shot can be longer.
	/// </summary>
	private bool firstShot = true;

	/// <summary>
	/// The fire offset.
	/// </summary>
	public Vector3 fireOffset = Vector3.zero;
	/// <summary>
	/// The arrow prefab.
	/// </summary>
	public GameObject arrowPrefab = null;

	/// <summary>
	/// Turned toward the current target on each aim call.
	/// </summary>
	public Transform ikTargetRoot = null;

	/// <summary>
	/// One countdown shared by the timed steps. Each step loads it when it starts and decrements it
	/// by Time.deltaTime on each later call.
	/// </summary>
	public float bowTimer = 0f;

	/// <summary>
	/// Each flag marks that its step has started; it is set on the step's first call and cleared
	/// when the step ends.
	/// </summary>
	public bool knockingArrow = false;
	public bool drawingBow = false;
	public bool aimingBow = false;
	public bool firingBow = false;
    public RatArcherAnimation ratArcherAnimationScript;

	/// <summary>
	/// Expected seconds from the start of an attack to the release; it is the divisor for the icon
	/// fill.
	/// </summary>
	private float timeToFire;
	/// <summary>
	/// Seconds spent in attackPlayer since the last release; ReleaseArrow resets it to 0.
	/// </summary>
	private float timeFiring;

	protected override void Start()
	{
		base.Start();
		SetTimeToFire();
	}

	protected override void Update()
	{
        base.Update();

		// timeFiring grows only in the attack state.
		if(myState == AIEnum.AIState.attackPlayer)
		{
			timeFiring += Time.deltaTime;
			UpdateAIState();
		}
		else
		{
			// Leaving the attack state restores first-shot timing for the next engagement.
			if(!firstShot)
			{
				firstShot = true;
				SetTimeToFire();
			}
		}
	}

	protected override AIEnum.AIState UpdateAIState()
	{
		// This local shadows the myState field and starts from the base result; the field itself
		// is not assigned here.
		AIEnum.AIState myState = base.UpdateAIState();
		if(
			currentTarget != null &&
			!taunting &&
			capturedRefugee == null
		)
		{
			switch(currentTarget.myType)
			{
			case AITargetManager.AITargetType.Player:
				// attackInstantly skips waiting for the awareness to fill.
				if(GetPlayerAwareness() >= 1 || attackInstantly)
				{
					myState = AIEnum.AIState.attackPlayer;
				}
				else
				{
					myState = AIEnum.AIState.seeingPlayer;
				}

				// With attackInstantly and the target in sight, awareness is also forced to full.
				if(attackInstantly && CanSeeTarget(currentTarget, true))
				{
					SetPlayerAwareness(1f);
				}
				break;
			}
		}

		return myState;
	}

	protected override void SetBehaviours()
	{
		base.SetBehaviours();
		if(debug) Debug.Log("Rat_AI.SetBehaviours:" + myState.ToString());
		switch(myState)
		{
		case AIEnum.AIState.captureRefugee:
		// Refugee capture uses the same volley. The base behaviours are cleared so the four bow
		// steps run alone and in order.
		case AIEnum.AIState.attackPlayer:
			myBehaviours.Clear();
			myBehaviours.Add(AIEnum.AIBehaviours.knockArrow);
			myBehaviours.Add(AIEnum.AIBehaviours.drawBow);
			myBehaviours.Add(AIEnum.AIBehaviours.aimBow);
			myBehaviours.Add(AIEnum.AIBehaviours.fireBow);
			break;
		default:
			break;
		}
	}

	protected override void ChooseBehaviour(){
		if(myBehaviours.Count > 0)
		{
			// If the player has been seen while the front behaviour is neither a player step nor a
			// bow step, the AI resets and thinks again at once.
			if(SeenPlayer() &&
				myBehaviours[0] != AIEnum.AIBehaviours.seePlayer &&
				myBehaviours[0] != AIEnum.AIBehaviours.chasePlayer &&
				myBehaviours[0] != AIEnum.AIBehaviours.capturePlayer &&
				myBehaviours[0] != AIEnum.AIBehaviours.fireBow &&
				myBehaviours[0] != AIEnum.AIBehaviours.aimBow &&
				myBehaviours[0] != AIEnum.AIBehaviours.drawBow &&
				myBehaviours[0] != AIEnum.AIBehaviours.knockArrow
			)
			{
				ResetAI();
				ForceThink();
			}

			if(myAwarenessIcon != null)
			{
				if(myState == AIEnum.AIState.attackPlayer || myState == AIEnum.AIState.captureRefugee)
				{
					// For example, timeFiring 1.5 with timeToFire 3 shows 0.5; past 3 it stays at
					// 1.
					myAwarenessIcon.UpdateAwareness(AIAwarenessIcon.AwarenessType.Projectile, Mathf.Clamp01(timeFiring/timeToFire));
				}
			}

			SetAIStatus(myBehaviours[0]);
			Act(myBehaviours[0]);
		}
		
	}

	protected override void Act(AIEnum.AIBehaviours behaviour){ 

		switch(behaviour)
		{
		case AIEnum.AIBehaviours.knockArrow:
			// Every bow step sets the speed to Stationary, so the archer stands while it shoots.
			ChangeSpeed(AIEnum.NavigationSpeed.Stationary);
			KnockArrow();
			break;
		case AIEnum.AIBehaviours.drawBow:
			ChangeSpeed(AIEnum.NavigationSpeed.Stationary);
			DrawBow();
			break;
		case AIEnum.AIBehaviours.aimBow:
			ChangeSpeed(AIEnum.NavigationSpeed.Stationary);
			AimBow();
			break;
		case AIEnum.AIBehaviours.fireBow:
			ChangeSpeed(AIEnum.NavigationSpeed.Stationary);
			FireBow();
			break;
		default:
			base.Act(behaviour);
			break;
		}

	}

	/// <summary>
	/// Can also be run from the Inspector context menu.
	/// </summary>
	[ContextMenu("Set Time To Fire")]
	private void SetTimeToFire()
	{
       // With an animation script, timing comes from the clips named Rat_Bow_Draw and
       // Rat_Bow_Fire; a clip that is missing counts as 0 seconds.
       if(ratArcherAnimationScript != null)
        {
            float drawTime = 0f;
            float fireTime = 0f;
            foreach(AnimationClip clip in ratArcherAnimationScript.myAnimator.runtimeAnimatorController.animationClips)
            {
                if(clip.name == "Rat_Bow_Draw")
                {
                    drawTime = clip.length;
                }
                else if(clip.name == "Rat_Bow_Fire")
                {
                    fireTime = clip.length;
                }
            }
            // For example, draw 1.2, aim 0.5 and fire 0.8 give 1.7 for the first shot and 2.5 for
            // later shots, which include the fire clip.
            float regularTime = drawTime + timeToAim;
            float firstTime = regularTime + fireTime;
            if(firstShot)
            {
                timeToFire = regularTime;
            }
            else
            {
                timeToFire = firstTime;
            }
        }
        else
        {
		    // Without animation, the three step times are summed; the defaults give 2 + 2 + 0.5 =
		    // 4.5.
		    timeToFire = (timeToKnockArrow + timeToDrawBow + timeToAim);
        }
	}
    public override void UpdateAwarenessIndicator()
    {
        // While attacking, the icon shows shot progress instead of the base awareness display.
        if(myState == AIEnum.AIState.attackPlayer)
        {
            UpdateMusicTriggers();

            if(useAwarenessIcon)
            {
                if(myAwarenessIcon == null)
                {
                    myAwarenessIcon = Singleton<WorldspaceIconManager>.instance.GetRatAwarenessIcon(transform);
                }
                // Skipped when timeToFire is 0, so the fill never divides by zero.
                if(myAwarenessIcon != null && timeToFire != 0f)
                {
                    myAwarenessIcon.UpdateAwareness(AIAwarenessIcon.AwarenessType.Projectile, Mathf.Clamp01(timeFiring/timeToFire));
                }
            }
        }
        else
        {
            base.UpdateAwarenessIndicator();
        }
    }

	//==== Actions ====//
	/// <summary>
	/// Knocks the arrow then finishes behaviour.
	/// </summary>
	private void KnockArrow()
	{
        // Only the timer path waits for timeToKnockArrow; with an animation script this step ends
        // at once.
        if(ratArcherAnimationScript == null)
        {
            if(CanSeeTarget(currentTarget))
            {
                if(knockingArrow)
                {
                    if(bowTimer > 0)
                    {
                        bowTimer -= Time.deltaTime;
                    }
                    else
                    {
                        knockingArrow = false;

                        // finish knock arrow behaviour
                        RemoveCurrentBehaviour();
                    }
                }
                else
                {
                    knockingArrow = true;
                    bowTimer = timeToKnockArrow;
                }
            }
            else
            {
                // The step stays in place until this call reports true; only then are the target
                // and the behaviours dropped.
                if(DecreasePlayerAwareness())
                {
                    sawPlayer = false;
                    // this is so that we can see another player entirely
                    currentTarget.CycleCollider();
                    RemoveCurrentTarget();
                    RemoveCurrentBehaviour();
                    ResetAI();
                    if(ratArcherAnimationScript != null)
                    {
                        ratArcherAnimationScript.PlayMovement();
                    }
                }
                else
                {
                    // While awareness remains, the archer falls back to the seeing state.
                    myState = AIEnum.AIState.seeingPlayer;
                }
            }
        }
        else
        {
            knockingArrow = false;
            // finish knock arrow behaviour
            RemoveCurrentBehaviour();
        }
	}

	/// <summary>
	/// Draws the bow then finishes behaviour.
	/// </summary>
	private void DrawBow()
	{
		if(CanSeeTarget(currentTarget, true))
		{
            if(ratArcherAnimationScript != null)
            {
                if(drawingBow == false)
                {
                    drawingBow = true;
                    // Starts the turn toward the target only if no coroutine is already running.
                    if(currentCoroutine == null)
                    {
                        currentCoroutine = StartCoroutine(RotateToFaceTarget());
                    }
                    // With animation, the step then stays queued until FinishDrawBow is called.
                    ratArcherAnimationScript.DrawBow();
                }
            }
            else
            {
                if(drawingBow)
                {
                    if(bowTimer > 0)
                    {
                        bowTimer -= Time.deltaTime;
                    }
                    else
                    {
                        drawingBow = false;

                        // finsish draw bow behaviour
                        RemoveCurrentBehaviour();
                    }
                }
                else
                {
                    drawingBow = true;
                    bowTimer = timeToDrawBow;
                }
            }
		}
		else
		{
			if(DecreasePlayerAwareness())
			{
				sawPlayer = false;
				// this is so that we can see another player entirely
				currentTarget.CycleCollider();
				RemoveCurrentTarget();
				RemoveCurrentBehaviour();
				ResetAI();
                if(ratArcherAnimationScript != null)
                {
                    ratArcherAnimationScript.PlayMovement();
                }
			}
		}
	}
    /// <summary>
    /// This was moved to the animation graph
    /// </summary>
    public void FinishDrawBow()
    {
        // Ends the draw step started by DrawBow's animation path.
        drawingBow = false;

        // finsish draw bow behaviour
        RemoveCurrentBehaviour();
    }

	/// <summary>
	/// Aims the bow then finishes behaviour.
	/// </summary>
	private void AimBow()
	{
		if(CanSeeTarget(currentTarget, true))
		{
			if(aimingBow)
			{
				if(currentTarget != null && ikTargetRoot != null)
				{
					// Re-aims the IK root on each call, so it follows a moving target during the
					// aim.
					ikTargetRoot.LookAt(currentTarget.transform);
				}
					
				if(bowTimer > 0)
				{
					bowTimer -= Time.deltaTime;
				}
				else
				{
					aimingBow = false;

					// finsish draw bow behaviour
					RemoveCurrentBehaviour();
				}
			}
			else
			{
				aimingBow = true;
				// Holds the aim for timeToAim before the step completes.
				bowTimer = timeToAim;
			}
		}
		else
		{
			if(DecreasePlayerAwareness())
			{
				sawPlayer = false;
				// this is so that we can see another player entirely
				currentTarget.CycleCollider();
				RemoveCurrentTarget();
				RemoveCurrentBehaviour();
				ResetAI();
                if(ratArcherAnimationScript != null)
                {
                    ratArcherAnimationScript.PlayMovement();
                }
			}
		}
	}

	/// <summary>
	/// Fires the bow then finishes behaviour.
	/// </summary>
	private void FireBow()
	{
		if(CanSeeTarget(currentTarget))
		{
            if(ratArcherAnimationScript != null)
            {
                if(firingBow == false)
                {
                    firingBow = true;
                    ratArcherAnimationScript.FireBow();
                    // Sets stunImmunityTimeLeft to 1 as the fire animation starts.
                    stunImmunityTimeLeft = 1f;
                }
            }
            else 
            {
                if(firingBow)
                {
                    if(bowTimer > 0)
                    {
                        bowTimer -= Time.deltaTime;
                    }
                    else
                    {
                        ReleaseArrow();

                        FinishFireBow();
                    }
                }
                else
                {
                    firingBow = true;
                    // In the timer path, the arrow leaves 0.2 after firing starts.
                    bowTimer = 0.2f;
                }
            }
		}
		else
		{
			if(DecreasePlayerAwareness())
			{
				sawPlayer = false;
				// this is so that we can see another player entirely
				currentTarget.CycleCollider();
				RemoveCurrentTarget();
				RemoveCurrentBehaviour();
				ResetAI();
                if(ratArcherAnimationScript != null)
                {
                    ratArcherAnimationScript.PlayMovement();
                }
			}
		}
	}
    
    /// <summary>
    /// Used absed on animation
    /// </summary>
    public void ReleaseArrow()
    {
						// Spawns the arrow at fireOffset in the rat's local space, aims it at the
						// target, and pushes it with a single impulse. This needs a current target
						// and a prefab with a Rigidbody.
						GameObject arrow = Instantiate(arrowPrefab);
						            arrow.transform.position = transform.TransformPoint(fireOffset) ;
						
						            Vector3 arrowAim = currentTarget.transform.position - transform.TransformPoint(fireOffset);
						
						            // Random scatter: a point inside the unit circle times
						            // bowAccuracy, for example at most 0.04 with the default,
						            // added to the world z and y of the aim vector.
						            Vector3 bowAngleOffset = (Vector3) Random.insideUnitCircle * bowAccuracy;
						            arrowAim.z += bowAngleOffset.x;
						            arrowAim.y += bowAngleOffset.y;
						
						            arrow.transform.forward = arrowAim;
						
						            arrow.GetComponent<Rigidbody>().AddForce(arrowAim.normalized * bowForce, ForceMode.Impulse);
						
						            // Resetting the counter restarts the icon fill for the next
						            // shot.
						            timeFiring = 0f;

						            // After the first release, later shots use the longer timing
						            // that includes the fire clip.
						            if(firstShot)
						            {
						            	firstShot = false;
						           		SetTimeToFire();
						           	}
    }
    /// <summary>
    /// This was moved to the animator graph
    /// </summary>
	public void FinishFireBow()
    {
        // Ends the fire step; the timer path calls this right after ReleaseArrow.
        firingBow = false;

        // finsish fire bow behaviour
        RemoveCurrentBehaviour();
    }
}

/*
 * Drives the player's Animator from PlayerMovement state, and offers calls that other code and
 * animation events use to switch modes, crossfade clips and turn root motion on or off. Each
 * frame, LateUpdate reads forward speed, turn angle and vertical velocity and writes them into
 * animator floats after normalizing them and dropping small values. SetBool, SetTrigger and the
 * applyRootMotion setter only queue requests, and OnAnimatorMove flushes that queue to the
 * Animator after applying builtin root motion. OnAnimatorIK pins hands and feet to ladder rungs,
 * while the kinematic and timeline methods freeze and restore the Rigidbody around scripted
 * motion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;

[ExecuteAlways]
[RequireComponent(typeof(Animator))]
public class PlayerAnimation : CharacterAnimation
{
	public bool debug = false;

	public PlayerMovement myPlayerMovement = null;
	public Rigidbody myRigidBody = null;

	/// <summary>
	/// FloorAbsoluteValue sends any animator float whose magnitude is at or below this value as
	/// zero, so small input noise does not move the blend trees.
	/// </summary>
	[Range(0f, 1f)]
	public float inputFloor;

	/// <summary>
	/// While pushing, this is the only forward value LateUpdate sends; the speed calculation is
	/// skipped.
	/// </summary>
	[HideInInspector]
	public float externalForward = 0f;

	#region Ladder
	[Header("IK")]
	public float IKWeight = 0f;
	public bool useLadderIK = false;
	#endregion

	[SerializeField]
	private Vector3 myMovementVector = Vector3.zero;

	public float forwardMultiplier=1.0f;
	public float turnMultiplier = 1.0f;
	public float turnDampTime = 0.10f;
	public float jumpDamping = 0.1f;

	const float transitionDefault = 0.25f;



	Vector3 ladderOffset = new Vector3(0f, 0f, -0.15f);

	/// <summary>
	/// Divisor that maps the current top speed (walk or scurry) to a forward value of 1.
	/// </summary>
	float speedCap;

	const string a_normal = "Normal";
	const string b_grounded = "IsGrounded";
	const string b_scurry = "Scurry";
	const string b_sneak = "Sneak";
	const string b_balanceBeam = "OnBalance";
	const string b_sidle = "LedgeSidle";

	bool onLedge = false;
	const string b_ledgeHang = "LedgeHang";
	const string b_wallScramble = "IsClimbing";



	const string f_verticalJump = "VerticalSpeed";
	const string t_climbUp = "Climb_Up";

	const string b_pushing = "Pushing";
	bool pushing = false;

	const string a_pushing = "Heavy_Crate_Idle";

	const string a_getAttention = "Get Attention";

	const string a_rollState = "Roll"; 
	const float rollTransitionTime = 0.25f;

	bool isScrambling = false;

	bool underTimelineControl = false;
	RigidbodyConstraints previousConstraints;

	bool m_isGrounded;
	/// <summary>
	/// The animator bool is written only when the value changes, but the backing field is always
	/// updated.
	/// </summary>
	public bool IsGrounded
	{
		get { return m_isGrounded; }
		set
		{
			if (value != m_isGrounded)
			{
				myAnimator.SetBool(b_grounded, value);
			}
			m_isGrounded = value;

		}
	}

	/// <summary>
	/// m_isGrounded starts false, so this first assignment writes the animator bool only if the
	/// movement reports grounded.
	/// </summary>
	protected override void Start()
	{
		if (myAnimator == null)
		{
			myAnimator = GetComponent<Animator>();
		}

		IsGrounded = myPlayerMovement.isGrounded;
	}


	public void Jump()
	{
		myAnimator.SetTrigger("JumpNow");
	}

	/// <summary>
	/// Each known mode sets its own bool and clears the other three, so at most one mode bool is
	/// true; the default branch clears only scurry and sneak.
	/// </summary>
	public void UpdateMovementMode(PlayerMovement.MovementMode newMode)
	{
		switch (newMode)
		{
			case PlayerMovement.MovementMode.Normal:
				myAnimator.SetBool(b_scurry, false);
				myAnimator.SetBool(b_sneak, false);
				myAnimator.SetBool(b_balanceBeam, false);
				myAnimator.SetBool(b_sidle, false);
				break;
			case PlayerMovement.MovementMode.Sneak:
				myAnimator.SetBool(b_sneak, true);
				myAnimator.SetBool(b_scurry, false);
				myAnimator.SetBool(b_balanceBeam, false);
				myAnimator.SetBool(b_sidle, false);
				break;
			case PlayerMovement.MovementMode.Scurry:
				myAnimator.SetBool(b_scurry, true);
				myAnimator.SetBool(b_sneak, false);
				myAnimator.SetBool(b_balanceBeam, false);
				myAnimator.SetBool(b_sidle, false);
				break;
			case PlayerMovement.MovementMode.Balance:
				myAnimator.SetBool(b_balanceBeam, true);
				myAnimator.SetBool(b_scurry, false);
				myAnimator.SetBool(b_sneak, false);
				myAnimator.SetBool(b_sidle, false);
				break;
			case PlayerMovement.MovementMode.Sidle:
				myAnimator.SetBool(b_sidle, true);
				myAnimator.SetBool(b_scurry, false);
				myAnimator.SetBool(b_sneak, false);
				myAnimator.SetBool(b_balanceBeam, false);
				break;
			default:
				myAnimator.SetBool(b_scurry, false);
				myAnimator.SetBool(b_sneak, false);
				Debug.LogWarning("Someone added a movement mode you haven't accounted for: " + newMode + "!");
				break;
		}
	}
	
	public void MakeKinematic()
	{
		if (debug)
		{
			Debug.Log("Make me Kinematic");
		}

		if (myRigidBody != null)
		{
			myRigidBody.velocity = Vector3.zero;
			myRigidBody.angularVelocity = Vector3.zero;
			myRigidBody.isKinematic = true;
		}
	}

	/// <summary>
	/// Ties the kinematic flag to the requested root-motion value (_ARM, which may not be flushed
	/// yet), so physics is off while animation drives the body.
	/// </summary>
	public void ResetKinematicState()
	{
		if (debug)
		{
			Debug.Log("Reset Kinematic");
		}

		if (myRigidBody != null)
		{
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
	/// This is a damped SetFloat, so it only moves part of the way toward turnValue each call and
	/// must be called every frame to converge.
	/// </summary>
	public void SetTurn(float turnValue, float dampTime)
	{
		myAnimator.SetFloat(f_turn, turnValue, dampTime, Time.deltaTime);
	}

	/// <summary>
	/// The pushing flag makes LateUpdate send externalForward only and skip turn and vertical
	/// updates.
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

	// Animation Event for Rolling animation.  Needs to be in the middle of the rolling
	public void RollingAnimationStarted()
	{
		MasterAudio.PlaySound3DAtTransformAndForget(
			myPlayerMovement.rollingSound,
			transform);
	}

	#region Ledge Hanging

	/// <summary>
	/// The bool and trigger are queued, so they reach the Animator in the same OnAnimatorMove that
	/// applies the root-motion switch.
	/// </summary>
	public void GrabLedge()
	{
		applyRootMotion = true;
		SetBool(b_ledgeHang, true);
		SetTrigger("ClimbDown");
	}

	public void UpdateLedgeHang(bool newValue)
	{
		onLedge = newValue;
		SetBool(b_ledgeHang, newValue);
	}

	/// <summary>
	/// true fires the climb trigger at once and requests root motion; false clears a pending
	/// trigger and requests root motion off.
	/// </summary>
	public void ClimbUp(bool dontReset)
	{
		if (dontReset)
		{
			myAnimator.SetTrigger(t_climbUp);
			applyRootMotion = true;
		}
		else
		{
			myAnimator.ResetTrigger(t_climbUp);
			applyRootMotion = false;
		}
	}

	public void UpdateWallClimb(bool newValue)
	{
		isScrambling = newValue;
		SetBool(b_wallScramble, newValue);
	}

	
	#endregion

	public void ClimbDownTarget(Vector3 newPosition, Quaternion newRotation)
	{
		// Matches only the right hand's position (rotation weight 0) between normalized times
		// max(current, 0.15) and 0.65; if the state is at 0.05, matching runs from 0.15.
		myAnimator.MatchTarget(newPosition, newRotation, AvatarTarget.RightHand, new MatchTargetWeightMask(Vector3.one, 0), Mathf.Max(myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime, 0.15f), 0.65f);
	}

	public void SqueezethroughAnimationFinished()
	{
		myPlayerMovement.usingMobilitySpot = false;
		applyRootMotion = false;
	}

	void LateUpdate()
	{
		if (myPlayerMovement != null)
		{

			if (pushing)
			{
				myAnimator.SetFloat(f_forward, externalForward);
				return;
			}

			 // Basically anytime this is going on we do normal walk speed, just makes it easier. 
			if (myPlayerMovement.currentMovementMode == PlayerMovement.MovementMode.Scurry && !myPlayerMovement.onLadder && !myPlayerMovement.onLedge && !myPlayerMovement.inBalanceArea && !myPlayerMovement.inSidleArea)
			{
				speedCap = myPlayerMovement.scurrySpeed;
			} 
			else
			{
				speedCap = myPlayerMovement.walkSpeed;
			}
			// Dividing by the terrain modifier keeps slow terrain from slowing the blend. Example:
			// forwardSpeed 3, modifier 1.5, walkSpeed 2, multiplier 1 gives 3 / 1.5 / 2 = 1.
			myMovementVector.z = (myPlayerMovement.forwardSpeed / myPlayerMovement.m_TerrainSpeedModifier) / speedCap * forwardMultiplier;

			// Small values are floored to zero first, then the result is clamped to [-1, 1] and
			// damped over 0.1 s.
			myAnimator.SetFloat(f_forward, Mathf.Clamp(FloorAbsoluteValue(myMovementVector.z), -1, 1), 0.1f, Time.deltaTime);

			if (IsGrounded && !myPlayerMovement.inSidleArea) // if grounded, turn based on turnAngle
			{
				// Turn angle per frame divided by deltaTime gives an angular rate, which turnSpeed
				// normalizes. A zero deltaTime with a zero angle yields 0/0 = NaN, which is reset
				// to 0; a nonzero angle over zero gives infinity, which the clamp limits to ±1.
				myMovementVector.x = myPlayerMovement.turnAngle / Time.deltaTime / myPlayerMovement.turnSpeed * turnMultiplier;
				if (Single.IsNaN(myMovementVector.x))
				{
					myMovementVector.x = 0;
				}
				myAnimator.SetFloat(f_turn, FloorAbsoluteValue(Mathf.Clamp(myMovementVector.x, -1, 1)), turnDampTime, Time.deltaTime);
			}
			else	// if in air, turn vertical speed
			{
				myAnimator.SetFloat(f_verticalJump, myRigidBody.velocity.y, jumpDamping, Time.deltaTime);
			}

			// Scrambling also sends vertical speed while grounded; when airborne the same value is
			// simply written twice.
			if (isScrambling)
			{
				myAnimator.SetFloat(f_verticalJump, myRigidBody.velocity.y, jumpDamping, Time.deltaTime);
			}
		}
	}

	#region Ladder
	public void OnAnimatorIK(int layerIndex)
	{
		//Handle Ladder IK
		if (useLadderIK)
		{
			// Hands use rung ladderPosition-1 and feet use rung ladderPosition-2, so the position
			// must be at least 2. Example: position 3 puts the hands on rung 2 and the feet on
			// rung 1.
			if (myPlayerMovement.ladderPosition >= 2 && myPlayerMovement.ladderPosition < myPlayerMovement.ladderMatchTargets.Count)
			{
				if (!myAnimator.isMatchingTarget)
				{

					Vector3 rightHandPosition =
						myPlayerMovement.ladderMatchTargets[myPlayerMovement.ladderPosition - 1].transform.TransformPoint(new Vector3(.22f, -.05f, 0.05f));
					Vector3 leftHandPosition =
						myPlayerMovement.ladderMatchTargets[myPlayerMovement.ladderPosition - 1].transform.TransformPoint(new Vector3(-0.22f, -0.05f, 0.05f));

					Vector3 rightFootPosition =
							myPlayerMovement.ladderMatchTargets[myPlayerMovement.ladderPosition - 2].transform.TransformPoint(new Vector3(0.13f, 0.01f, 0));
					Vector3 leftFootPosition =
							myPlayerMovement.ladderMatchTargets[myPlayerMovement.ladderPosition - 2].transform.TransformPoint(new Vector3(-0.13f, 0.04f, 0));

					while (myAnimator.isMatchingTarget)
					{
						myAnimator.InterruptMatchTarget(false);
					}

					if (debug)
					{
						Debug.Log("IK");
					}
					myAnimator.SetIKPositionWeight(AvatarIKGoal.RightHand, 		IKWeight);
					myAnimator.SetIKPositionWeight(AvatarIKGoal.LeftHand, 		IKWeight);
					myAnimator.SetIKPositionWeight(AvatarIKGoal.RightFoot, 		IKWeight);
					myAnimator.SetIKPositionWeight(AvatarIKGoal.LeftFoot, 		IKWeight);
					myAnimator.SetIKPosition(AvatarIKGoal.RightHand, 			rightHandPosition);
					myAnimator.SetIKPosition(AvatarIKGoal.LeftHand, 			leftHandPosition);
					myAnimator.SetIKPosition(AvatarIKGoal.RightFoot, 			rightFootPosition);
					myAnimator.SetIKPosition(AvatarIKGoal.LeftFoot, 			leftFootPosition);

					// The weight ramps up at 4 per second and is capped at 1, reaching full
					// strength about 0.25 s after it starts at 0.
					if (IKWeight < 1)
					{
						IKWeight += Time.deltaTime * 4;
						if (IKWeight > 1)
						{
							IKWeight = 1;
						}
					}
				}
			}
		}
	} //End IK Code
	#endregion

	/// <summary>
	/// Returns input unchanged only when its magnitude is strictly above inputFloor. With a floor
	/// of 0.1, 0.05 and 0.1 return 0, and -0.3 returns -0.3.
	/// </summary>
	public float FloorAbsoluteValue(float input)
	{
		float returnValue = 0;
		if (Mathf.Abs(input) > inputFloor)
		{
			returnValue = input;
		}
		return returnValue;
	}

	public void CreateBreadcrumb()
	{
	}


	/// <summary>
	/// Coroutines cannot start on an inactive GameObject, so the reset is skipped in that case.
	/// </summary>
	public void ResetAnimator()
	{
		if (gameObject.activeInHierarchy)
		{
			StartCoroutine(AnimatorPowerCycle());
		}
	}

	/// <summary>
	/// Switches the Animator to unscaled time so it runs even at time scale 0. At end of frame it
	/// jumps to Normal and evaluates it with Update(0), then waits one frame plus 0.25 real seconds
	/// before restoring the saved update mode.
	/// </summary>
	IEnumerator AnimatorPowerCycle()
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
			myAnimator.Play(a_normal);
			myAnimator.Update(0);
		}

		yield return null;

		yield return new WaitForSecondsRealtime(rollTransitionTime);

		if (myAnimator != null)
		{
			myAnimator.updateMode = tempMode;
		}


	}

	/// <summary>
	/// The flag stops a second call from saving the already-cleared constraints over the real ones.
	/// The flag is set even when the references are missing and nothing is frozen.
	/// </summary>
	public void BeginTimelineControl()
	{
		if (!underTimelineControl)
		{
			if (myPlayerMovement != null && myPlayerMovement.myCol != null && myRigidBody != null)
			{
				myRigidBody.useGravity = false;
				myRigidBody.isKinematic = true;
				myRigidBody.velocity = Vector3.zero;
				myRigidBody.angularVelocity = Vector3.zero;
				myRigidBody.Sleep();
				previousConstraints = myRigidBody.constraints;
				myRigidBody.constraints = RigidbodyConstraints.None;
				myPlayerMovement.myCol.enabled = false;
			}
			underTimelineControl = true;
		}
	}

	/// <summary>
	/// Undoes BeginTimelineControl: gravity and physics are turned back on, the saved constraints
	/// are restored and the collider is re-enabled.
	/// </summary>
	public void EndTimelineControl()
	{
		if (underTimelineControl)
		{
			if (myPlayerMovement != null && myPlayerMovement.myCol != null && myRigidBody != null)
			{
				myRigidBody.useGravity = true;
				myRigidBody.isKinematic = false;
				myRigidBody.constraints = this.previousConstraints;
				myPlayerMovement.myCol.enabled = true;
			}
			underTimelineControl = false;
		}
	}

	/// <summary>
	/// _ARM holds the requested root-motion state, and _ARMDirty marks that it still has to be
	/// pushed to the Animator in OnAnimatorMove.
	/// </summary>
	private bool _ARMDirty = false, _ARM = false;
	public bool applyRootMotion
	{
		set
		{
			_ARMDirty = true;
			_ARM = value;
		}
		get
		{
			return _ARM;
		}
	}

	/// <summary>
	/// When true, the body is not moved by builtin root motion, but the applyRootMotion flag is
	/// still forwarded.
	/// </summary>
	public bool ignoreBuiltinRootMotion = false;

	List<string> requestedTriggers = null;
	Dictionary<string, bool> requestedBools = null;

	/// <summary>
	/// Null or empty names are ignored; duplicates stay in the list, and each one fires when the
	/// queue is flushed.
	/// </summary>
	public void SetTrigger(string newTrigger)
	{
		if (!string.IsNullOrEmpty(newTrigger))
		{
			if (requestedTriggers == null)
			{
				requestedTriggers = new List<string>();
			}
			requestedTriggers.Add(newTrigger);
		}
	}

	/// <summary>
	/// Requests are keyed by name, so the last value set before the flush wins.
	/// </summary>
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
	/// Defining OnAnimatorMove stops Unity from applying root motion itself, so it is applied here
	/// using the current _ARM. Next, the pending flag is pushed to the Animator, then queued bools
	/// are applied before queued triggers, and both queues are cleared.
	/// </summary>
	public void OnAnimatorMove()
	{

		if (myAnimator != null)
		{
			if (_ARM && !ignoreBuiltinRootMotion)
			{
				myAnimator.ApplyBuiltinRootMotion();
			}
			if (_ARMDirty)
			{
				_ARMDirty = false;
				myAnimator.applyRootMotion = _ARM;
			}

			if (requestedBools == null)
			{
				requestedBools = new Dictionary<string, bool>();
			}
			if (requestedBools.Count > 0)
			{
				foreach(string key in requestedBools.Keys)
				{
					myAnimator.SetBool(key, requestedBools[key]);
				}
				requestedBools.Clear();
			}

			if (requestedTriggers == null)
			{
				requestedTriggers = new List<string>();
			}
			if (requestedTriggers.Count > 0)
			{
				for(int i = 0; i < requestedTriggers.Count; i++)
				{
					myAnimator.SetTrigger(requestedTriggers[i]);
				}
				requestedTriggers.Clear();
			}
		}
	}

	/// <summary>
	/// Editor context-menu entry that requests root motion off through the queued setter.
	/// </summary>
	[ContextMenu("Disable Root Motion")]
	void debugRootMotionChange()
	{
		applyRootMotion = false;
	}
}

/*
 * Keeps a loot bag's Animator in step with the rat carrying it. Calls such as StartLooting
 * cross-fade the bag into a named state at a time offset. StartWalk turns on updateForwardValue,
 * so LateUpdate copies the rat's Forward speed and walk phase into the bag every frame, and
 * OnAnimatorIK pins the rat's right hand to BagNeck. FadeInIK and FadeOutIK ease that hand weight
 * over about one second along ikTransitionCurve, passing each value to OnAnimatorIK through
 * updateIKValue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RatLootbagAnimationSyncing : MonoBehaviour
{
	public bool debug;

	private string lootingName = "Rat_Loot";
	private string stashingName = "Rat_Stash_Loot";
	private string captureName = "Rat_Capture_Mouse";

	private string walkName = "Loot Blend Tree";
	private string stashName = "Stow_Sack";
	private string grabBagName = "Get_Sack";

	private string hideTrigger = "Hide";

	private string forwardName = "Forward";
	private string walkingNormalTime = "WalkNTime";

	public Animator ratAnimator;
	public Animator lootBagAnimator;

	/// <summary>
	/// While true, LateUpdate copies the walk parameters and the hand is pinned to the bag. Within
	/// this class only StartWalk sets it true.
	/// </summary>
	public bool updateForwardValue = false;

	float ikTransitionTimeLeft = 0f;
	public float ikAmount = 0f;
	/// <summary>
	/// Set by the fade coroutines and cleared by OnAnimatorIK once it has applied ikAmount.
	/// </summary>
	bool updateIKValue = false;

	public AnimationCurve ikTransitionCurve;
	Coroutine ikTransition;

	public Transform BagNeck;

	#region Triggered from Rat AI

	// start normal loot. don't enable walking
	public void StartLooting(float currentTime = 0f)
	{
		if (debug) Debug.Log("StartLooting", this);

		if (lootBagAnimator != null)
		{
			// currentTime is a fixed-time offset into the bag state, the normalizedTime times
			// length that RatLootbagAnimationTriggers sends.
			lootBagAnimator.CrossFadeInFixedTime(lootingName, 0.25f, 0, currentTime);
			ToggleWalking(false);
		}
	}

	public void StartStashing(float currentTime = 0f)
	{
		if (debug) Debug.Log("StartStashing", this);

		if (lootBagAnimator != null)
		{
			lootBagAnimator.CrossFadeInFixedTime(stashingName, 0.25f, 0, currentTime);
			ToggleWalking(false);
		}
	}

	public void StartCapturing(float currentTime = 0f)
	{
		if (debug) Debug.Log("StartCapturing", this);

		if (lootBagAnimator != null)
		{
			lootBagAnimator.CrossFadeInFixedTime(captureName, 0.25f, 0, currentTime);
			ToggleWalking(false);
		}
	}

	public void StartWalk(float currentTime = 0f)
	{
		if (debug) Debug.Log("StartWalk", this);

		if (lootBagAnimator != null)
		{
			// The argument is overwritten with the bag's own position. For example, normalizedTime
			// 1.5 on a 2 second clip gives an offset of 3 seconds.
			currentTime = lootBagAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime * lootBagAnimator.GetCurrentAnimatorStateInfo(0).length;
			lootBagAnimator.CrossFadeInFixedTime(walkName, 0.25f, 0, currentTime);

			// Without a rat animator to read from, updateForwardValue keeps its earlier value.
			if (ratAnimator != null)
			{
				ToggleWalking(true);
			}
		}
	}

	public void ToggleWalking(bool newValue)
	{
		updateForwardValue = newValue;
	}

	public IEnumerator FadeInIK()
	{
		if (ratAnimator != null)
		{
			ikTransitionTimeLeft = 1f;
			// The curve is sampled from 0 toward 1 as the roughly one second runs out. Evaluate(1)
			// is then set exactly, so the end weight doesn't depend on frame timing.
			while (ikTransitionTimeLeft > 0f)
			{
				yield return new WaitForEndOfFrame();
				ikAmount = ikTransitionCurve.Evaluate(1f - ikTransitionTimeLeft);
				ikTransitionTimeLeft -= Time.deltaTime;
				updateIKValue = true;
				yield return null;
			}

			ikAmount = ikTransitionCurve.Evaluate(1f);
			updateIKValue = true;
		}
		else
		{
			yield return null;
		}
	}

	public IEnumerator FadeOutIK()
	{
		if (ratAnimator != null)
		{
			ikTransitionTimeLeft = 1f;
			while (ikTransitionTimeLeft > 0f)
			{
				yield return new WaitForEndOfFrame();
				// Samples the curve backwards from 1 toward 0, then forces 0 so the hand ends
				// fully released.
				ikAmount = ikTransitionCurve.Evaluate(ikTransitionTimeLeft);
				ikTransitionTimeLeft -= Time.deltaTime;
				updateIKValue = true;
				yield return null;
			}

			ikAmount = 0f;
			updateIKValue = true;
		}
		else
		{
			yield return null;
		}
	}

	public void StartStashBag(float currentTime = 0f)
	{
		if (debug) Debug.Log("StartStashBag", this);

		if (lootBagAnimator != null)
		{
			lootBagAnimator.CrossFadeInFixedTime(stashName, 0.25f, 0, currentTime);
			ToggleWalking(false);
		}
	}

	public void StartGrabBag(float currentTime = 0f)
	{
		if (debug) Debug.Log("StartGrabBag", this);

		if (lootBagAnimator != null)
		{
			lootBagAnimator.CrossFadeInFixedTime(grabBagName, 0.25f, 0, currentTime);
			ToggleWalking(false);
		}
	}

	public void TriggerHide()
	{
		if (debug) Debug.Log("TriggerHide", this);

		if (lootBagAnimator != null)
		{
			lootBagAnimator.SetTrigger(hideTrigger);
			ToggleWalking(false);
		}
	}

	#endregion

	// moved to late update so that the ratAnimator's forward will have been updated prior to reading it
	public void LateUpdate()
	{
		if (updateForwardValue)
		{
			if (lootBagAnimator != null && ratAnimator != null)
			{
				lootBagAnimator.SetFloat(forwardName, ratAnimator.GetFloat(forwardName));
				// Mathf.Repeat keeps only the fraction of the rat's looping time, so 3.4 becomes
				// 0.4 and the bag's walk cycle matches the current loop.
				lootBagAnimator.SetFloat(walkingNormalTime, Mathf.Repeat(ratAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime, 1f));
			}
			else
			{
				// If either animator is missing, syncing is switched off, which also stops the
				// hand pinning.
				ToggleWalking(false);
			}
		}
	}

	// While walking, the right hand is locked to the bag neck
	public void OnAnimatorIK()
	{
		// ikFading records whether a fade posted a weight this frame. If so, the fixed 1 or 0
		// weights below are skipped so they don't override the fade.
		bool ikFading = updateIKValue;
		if (updateIKValue)
		{
			updateIKValue = false;
			if (ratAnimator != null && BagNeck != null)
			{
				ratAnimator.SetIKPositionWeight(AvatarIKGoal.RightHand, ikAmount);
			}
		}

		if (updateForwardValue)
		{
			if (ratAnimator != null && BagNeck != null)
			{
				if (!ikFading) ratAnimator.SetIKPositionWeight(AvatarIKGoal.RightHand, 1f);
				ratAnimator.SetIKPosition(AvatarIKGoal.RightHand, BagNeck.position);
			}
		}
		else if (ratAnimator != null && !ikFading)
		{
			// The rat is neither walking nor fading, so the hand weight drops to 0 and lets go of
			// the bag neck.
			ratAnimator.SetIKPositionWeight(AvatarIKGoal.RightHand, 0f);
		}
	}
}

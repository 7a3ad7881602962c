using UnityEngine;
using UnityEngine.AI;

public class RatArcherAnimation : RatAnimation
{
	public GameObject myArrow;
	public Transform ikTarget;

	Rat_Archer_AI archer;

	bool drawDown;

	#region Animation Params

	protected const string a_movement = "Grounded";
	protected const string a_bow_idle = "Rat_Bow_Idle";
	protected const string a_bow_draw = "Rat_Bow_Draw";
	protected const string a_bow_fire = "Rat_Bow_Fire";

	float ikWeight;

    #endregion

    #region Startup

	// OnEnable is used because the character layer may not have been initialized when the Start call is invoked.
	private void OnEnable()
	{
		// The exact type must match, so subclasses are not picked up. With archer null, the bow
		// events and IK do nothing.
		if (myAI != null && myAI.GetType() == typeof(Rat_Archer_AI))
		{
			archer = (Rat_Archer_AI)myAI;
		}
	}

    #endregion

    #region Bow Draw / Release

    /// <summary>
    /// Triggers animation. 
    /// </summary>
    public void DrawBow()
    {
		if (myAnimator != null)
		{
			myAnimator.CrossFadeInFixedTime(a_bow_draw, 0.25f);
		}
    }

	/// <summary>
	/// Triggers animation.
	/// </summary>
	public void FireBow()
	{
		if (myAnimator != null)
		{
			myAnimator.CrossFadeInFixedTime(a_bow_fire, 0.25f);
		}
	}

	/// <summary>
	/// Returns to the movement animation and clears the bow IK.
	/// </summary>
	public void PlayMovement()
	{
		// drawDown and ikWeight are reset so the next draw starts from a weight of zero.
		myAnimator.CrossFadeInFixedTime(a_movement, 0.25f);
		drawDown = false;
		ikWeight = 0f;
	}

	/// <summary>
    /// Animation event called by both animator and bow combat
    /// </summary>
	public void AnimatorFinishDrawBow()
	{
		if (archer != null)
		{
			archer.FinishDrawBow();
		}
	}

	/// <summary>
    /// Animation event for finish fire animation.
    /// Should return the AI state to it's previous, and supply the animation system with a drawdown message to match hand position of the creature to it's back.
    /// </summary>
	public void AnimatorFinishFireBow()
	{
		if (archer != null)
		{
			archer.FinishFireBow();
		}
	}

	public void AnimatorReleaseArrow()
	{
		if(archer != null)
		{
			archer.ReleaseArrow();
		}

		if(myArrow != null)
		{
			myArrow.SetActive(false);
		}

		// This makes OnAnimatorIK lower the left hand weight while firingBow stays true.
		drawDown = true;
	}

	public void AnimatorDrawArrow()
	{
		if(myArrow != null)
		{
			myArrow.SetActive(true);
		}
	}

	/// <summary>
	/// Called by device after above methods. They provide an order which determines whether the IK target is placed on the bow or on the back.
	/// </summary>
	/// <param name="layerIndex"></param>
	private void OnAnimatorIK(int layerIndex)
	{
		if (archer != null && ikTarget != null)
		{
			// The position is set on every pass; only the weight decides how far the hand follows.
			myAnimator.SetIKPosition(AvatarIKGoal.LeftHand, ikTarget.position);

			if (archer.aimingBow)
			{
				// Example: timeToAim 2 and bowTimer 0.5 give a weight of 0.75.
				ikWeight = 1f - (archer.bowTimer / archer.timeToAim);
				myAnimator.SetIKPositionWeight(AvatarIKGoal.LeftHand, ikWeight);
			}
			else if (archer.firingBow)
			{
				myAnimator.SetIKPositionWeight(AvatarIKGoal.LeftHand, ikWeight);

				if (drawDown)
				{
					if (ikWeight > 0f)
					{
						// The step is per IK pass, not per second, so fade speed depends on frame
						// rate. A weight of 1 takes about 100 passes.
						ikWeight -= .01f;
					}
					else
					{
						drawDown = false;
						ikWeight = 0f;
					}
				}
			}
			else if (ikWeight > 0f)
			{
				// Outside aiming and firing the fade is twice as fast, about 50 passes from 1.
				ikWeight -= .02f;
				myAnimator.SetIKPositionWeight(AvatarIKGoal.LeftHand, ikWeight);
			}

		}

	}

	#endregion
}

/*
 * A timer-driven state machine base for AI. Each frame Update counts timeToThink down; when it
 * reaches zero, or on every frame while forceThink is set, it calls Think and refills the timer
 * from thinkHowOften. It then runs the virtual method that matches myState. Subclasses override
 * Think to pick the state and override the per-state methods to act. Here Think always picks
 * Wander and every state method is empty.
 */
using UnityEngine;

public class BaseAI : MonoBehaviour
{
	public bool debug;
	public BaseAI.AIStates myState;
	public BaseAI.AIStatus myStatus;
	public float thinkHowOften = 5f;
	public bool forceThink;
	private float timeToThink;

	public virtual void Start()
	{
		// The timer starts full, so the first Think comes about thinkHowOften seconds after Start
		// rather than on the first frame.
		this.timeToThink = this.thinkHowOften;
	}

	private void Update()
	{
		if (this.debug)
		{
			Debug.Log("BaseAI current state: " + this.myState, this);
		}
		// While forceThink is true, Think runs every frame and the countdown never advances.
		if (this.timeToThink <= 0f || this.forceThink)
		{
			this.Think();
			this.timeToThink = this.thinkHowOften;
		}
		else
		{
			this.timeToThink -= Time.deltaTime;
		}
		// Dispatch comes after Think, so a state chosen this frame is acted on in the same frame.
		switch (this.myState)
		{
		case BaseAI.AIStates.None:
			break;
		case BaseAI.AIStates.Wander:
			this.Wander();
			break;
		case BaseAI.AIStates.Search:
			this.Search();
			break;
		case BaseAI.AIStates.FollowTrail:
			this.FollowTrail();
			break;
		case BaseAI.AIStates.FollowScent:
			this.FollowScent();
			break;
		case BaseAI.AIStates.Patrol:
			this.Patrol();
			break;
		case BaseAI.AIStates.ChasingFightTarget:
			this.ChaseFightTarget();
			break;
		case BaseAI.AIStates.Fighting:
			this.Fighting();
			break;
		}
	}

	protected virtual void Think()
	{
		this.myState = BaseAI.AIStates.Wander;
	}

	protected virtual void Wander()
	{
	}

	protected virtual void Patrol()
	{
	}

	protected virtual void Search()
	{
	}

	protected virtual void FollowTrail()
	{
	}

	protected virtual void FollowScent()
	{
	}

	protected virtual void ChaseFightTarget()
	{
	}

	protected virtual void Fighting()
	{
	}

	public enum AIStates
	{
		None,
		Wander,
		Search,
		FollowTrail,
		FollowScent,
		Patrol,
		ChasingFightTarget,
		Fighting
	}

	public enum AIStatus
	{
		None,
		Angry
	}
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Patrol AI.
/// </summary>
public class Rat_AI_Patrol : Rat_AI {
	
	//=== Patrol ===//
	/// <summary>
	/// The current patrol point.
	/// </summary>
	public int currentPatrolPoint;
	/// <summary>
	/// The patrol targets.
	/// </summary>
	public List<AITarget> patrolTargets;

	// Update is called once per frame
	protected override void Update () {
        base.Update();
        if(m_Animator != null)
        {
            // update the animator parameters
            move = myNavMeshAgent.velocity;
            // The velocity is clamped to unit length so the animator gets a 0..1 speed.
            if (move.magnitude > 1f)
            {
                move.Normalize();
            }
            move = transform.InverseTransformDirection(move);
            move = Vector3.ProjectOnPlane(move, m_GroundNormal);
            // Gives -1..1: local (1,0,0) gives atan2(1,0)/π = 0.5, a quarter turn right.
            m_TurnAmount = Mathf.Atan2(move.x, move.z) / Mathf.PI;

            // Dead zone so tiny heading noise doesn't twitch the turn blend.
            if (Mathf.Abs(m_TurnAmount) < 0.01f)
            {
                m_TurnAmount = 0;
            }

            // A zero modifier counts as 1 so forward speed isn't zeroed.
            if (m_TerrainSpeedModifier == 0f)
            {
                m_TerrainSpeedModifier = 1f;
            }

            m_ForwardAmount = move.z * m_TerrainSpeedModifier;
            UpdateAnimator(move);
        }
	}

	/// <summary>
	/// Update the AI state.
	/// </summary>
	protected override AIEnum.AIState UpdateAIState()
	{
		// patrol
		return AIEnum.AIState.patrol;
	}

	/// <summary>
	/// Sets the behaviours.
	/// </summary>
	protected override void SetBehaviours()
	{
		if(myState == AIEnum.AIState.patrol)
		{
			// The order matters: ChooseBehaviour acts only on the first entry, so the waypoint is
			// picked before travel.
			myBehaviours.Add(AIEnum.AIBehaviours.choosePatrolWaypoint);
			myBehaviours.Add(AIEnum.AIBehaviours.travelToTarget);
		}
	}

	/// <summary>
	/// Chooses the behaviour.
	/// </summary>
	protected override void ChooseBehaviour(){
		if(myBehaviours.Count > 0)
		{
			SetAIStatus(myBehaviours[0]);
			Act(myBehaviours[0]);
		}
		
	}

	/// <summary>
	/// Act the specified behaviour.
	/// </summary>
	/// <param name="behaviour">Behaviour.</param>
	protected override void Act(AIEnum.AIBehaviours behaviour){
		
		switch(behaviour)
		{
		case AIEnum.AIBehaviours.travelToTarget:
			TravelToTarget();
			break;
		case AIEnum.AIBehaviours.choosePatrolWaypoint:
			ChoosePatrolWaypoint();
			break;
		default:
			base.Act(behaviour);
			break;
		}
	}

	/// <summary>
	/// Chooses the patrol waypoint.
	/// </summary>
	protected virtual void ChoosePatrolWaypoint()
	{
		if(patrolTargets.Count > 0)
		{
			// Incremented before use, so starting at 0 the first stop is index 1. With 3 points, 2
			// wraps to 0.
			currentPatrolPoint++;
			currentPatrolPoint = currentPatrolPoint%patrolTargets.Count;
			currentTarget = patrolTargets[currentPatrolPoint];
			
			if(myNavMeshAgent != null)
			{
				SetNavMeshAgentDestination(currentTarget.transform.position);
			}

			if(myAnimator != null)
			{
				myAnimator.speed = 1f;
			}

			// With no patrol targets the behaviour is never removed, so it is retried each time it
			// is chosen.
			RemoveCurrentBehaviour();
		}
	}
}

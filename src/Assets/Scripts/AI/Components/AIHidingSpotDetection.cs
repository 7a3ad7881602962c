/*
 * Collects Hide-type AI targets whose colliders enter this object's trigger and drops them when
 * they leave. It then answers whether any of them is free and which free one is nearest by navmesh
 * path length from a given agent. Each public method creates the list if it is still null, so
 * calls made before Start do not fail.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class AIHidingSpotDetection : MonoBehaviour
{
	private List<AITarget> myHidingSpots;


	private void Start()
	{
		myHidingSpots = new List<AITarget>();
	}

	public bool HasUnoccupiedHidingSpots()
	{
		if (myHidingSpots == null)
			myHidingSpots = new List<AITarget>();

		foreach (AITarget thisTarget in myHidingSpots)
		{
			if (!thisTarget.occupied)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Returns null when no free spot lies within maxDistance. For example, free spots at path
	/// lengths 12 and 7 with maxDistance 10 give the 7 one, while maxDistance 5 gives null.
	/// Unreachable spots measure as infinity, so they never qualify when maxDistance is finite.
	/// </summary>
	public AITarget GetClosestUnoccupiedHidingSpot(NavMeshAgent agent, float maxDistance)
	{
		if (myHidingSpots == null)
			myHidingSpots = new List<AITarget>();

		AITarget shortestTarget = null;
		float shortestDistance = Mathf.Infinity;
		float tempPathLength = 0f;
		foreach (AITarget thisTarget in myHidingSpots)
		{
			if (!thisTarget.occupied)
			{
				tempPathLength = GetPathLengthToPosition(thisTarget.transform.position, agent);
				if (tempPathLength <= maxDistance && tempPathLength < shortestDistance)
				{
					shortestTarget = thisTarget;
					shortestDistance = tempPathLength;
				}
			}
		}
		return shortestTarget;
	}

	/// <summary>
	/// Sums the straight segments between successive path corners: corners (0,0,0), (3,0,0) and
	/// (3,0,4) give 3 + 4 = 7. A path with fewer than two corners measures 0, and partial or
	/// invalid paths return infinity.
	/// </summary>
	private float GetPathLengthToPosition(Vector3 targetPosition, NavMeshAgent agent)
	{
		NavMeshPath path = new NavMeshPath();
		NavMesh.CalculatePath(agent.transform.position, targetPosition, agent.areaMask, path);

		if (path.status == NavMeshPathStatus.PathComplete)
		{
			if (path.corners.Length < 2)
				return 0f;

			Vector3 previousCornerPosition = path.corners[0];
			float pathLength = 0f;
			Vector3 pathCornerPosition;
			for (int i = 1; i < path.corners.Length; i++)
			{
				pathCornerPosition = path.corners[i];
				pathLength += Vector3.Distance(previousCornerPosition, pathCornerPosition);
				previousCornerPosition = pathCornerPosition;
			}
			return pathLength;
		}
		return Mathf.Infinity;
	}

	private void OnTriggerEnter(Collider other)
	{
		AITarget tempTarget = other.GetComponent(typeof(AITarget)) as AITarget;
		if (tempTarget != null && tempTarget.myType == AITargetManager.AITargetType.Hide)
		{
			if (myHidingSpots == null)
				myHidingSpots = new List<AITarget>();
			if (!myHidingSpots.Contains(tempTarget))
				myHidingSpots.Add(tempTarget);
		}
	}

	private void OnTriggerExit(Collider other)
	{
		AITarget tempTarget = other.GetComponent(typeof(AITarget)) as AITarget;
		if (tempTarget != null && tempTarget.myType == AITargetManager.AITargetType.Hide)
		{
			if (myHidingSpots == null)
				myHidingSpots = new List<AITarget>();
			if (myHidingSpots.Contains(tempTarget))
				myHidingSpots.Remove(tempTarget);
		}
	}
}

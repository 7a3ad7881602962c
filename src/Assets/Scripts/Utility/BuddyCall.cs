/*
 * Pulls refugees toward this spot and makes sure one of them is headed to waypointPosition.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class BuddyCall : Activatable
{
	public RefugeeWaypoint waypointPosition;
	public List<Transform> refugeeWarpPoints;

	protected override void VirtualActivate()
	{
		CheckRefugeeStatus();

		if (debug) Debug.Log("Activatable.VirtualActivate()", this);
	}

	/// <summary>
	/// Refugee i pairs with warp point i, up to the shorter of the two lists. A refugee farther
	/// from this object than its warp point is teleported onto that point. If none of the paired
	/// refugees already has a path ending at the waypoint, the manager is asked to add it.
	/// </summary>
	private void CheckRefugeeStatus()
	{
		Refugee[] refs = Singleton<RefugeeManager>.instance.refugees.ToArray();
		if (refs != null)
		{
			if (refs.Length > 0)
			{
				bool takenPointer = false;
				for (int i = 0; i < Mathf.Min(refs.Length, refugeeWarpPoints.Count); i++)
				{
					if (Vector3.Distance(refs[i].transform.position, transform.position) > Vector3.Distance(refugeeWarpPoints[i].position, transform.position))
					{
						refs[i].myNavMeshAgent.Warp(refugeeWarpPoints[i].position);
					}

					if (refs[i].myNavMeshAgent.pathEndPosition == waypointPosition.transform.position)
					{
						takenPointer = true;
					}
				}

				if (!takenPointer)
				{
					Singleton<RefugeeManager>.instance.AddNewWaypoint(waypointPosition.transform.position, waypointPosition.myWaypointType);
				}
			}
		}
	}
}

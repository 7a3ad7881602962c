/*
 * Keeps track of the player and a refugee inside this object's trigger. When both are present on
 * activation, it swaps objectToHide for objectToShow and blanks the refugee's state. When only the
 * player is present, it sends a refugee toward one of two waypoints.
 */
using Cinemachine;
using UnityEngine;

public class BuddyActivatable : Activatable
{
	public PlayerCharacter playerFound;
	public Refugee refugeeFound;

	public GameObject objectToHide;
	public GameObject objectToShow;

	public RefugeeWaypoint leftPosition;
	public RefugeeWaypoint rightPosition;

	protected override void VirtualActivate()
	{
		if (playerFound && refugeeFound && objectToHide)
		{
			objectToHide.SetActive(false);
			if (objectToShow)
			{
				objectToShow.SetActive(true);
			}
			refugeeFound.SetBlankState();
		}
		else if (playerFound && objectToHide)
		{
			CheckRefugeeStatus();
		}

		if (debug) Debug.Log("Activatable.VirtualActivate()", this);

	}

	/// <summary>
	/// Picks the waypoint farther from the player, and ties go to rightPosition; e.g. left 5 m and
	/// right 3 m picks left. If no tagged refugee's path ends there under Unity's approximate
	/// Vector3 equality, the first refugee found is forced to it.
	/// </summary>
	private void CheckRefugeeStatus()
	{
		GameObject[] refs = GameObject.FindGameObjectsWithTag("Refugee");
		if (refs != null)
		{
			if (refs.Length > 0)
			{
				float leftDistance = Vector3.Distance(leftPosition.transform.position, playerFound.transform.position);
				float rightDistance = Vector3.Distance(rightPosition.transform.position, playerFound.transform.position);
				RefugeeWaypoint desiredPointer = rightPosition;
				if (leftDistance > rightDistance)
				{
					desiredPointer = leftPosition;
				}

				bool takenPointer = false;
				foreach (GameObject refUnit in refs)
				{
					if (refUnit.GetComponent<Refugee>().myNavMeshAgent.pathEndPosition == desiredPointer.transform.position)
					{
						takenPointer = true;
					}
				}

				if (!takenPointer)
				{
					refs[0].GetComponent<Refugee>().ForceWaypoint(desiredPointer);
				}
			}
		}
	}

	/// <summary>
	/// Only the latest object to enter with each tag is kept, and any exit with that tag clears it.
	/// </summary>
	void OnTriggerEnter(Collider other)
	{
		if(other.tag == "Player")
		{
			playerFound = other.gameObject.GetComponent<PlayerCharacter>();
		}

		if(other.tag == "Refugee")
		{
			refugeeFound = other.gameObject.GetComponent<Refugee>();
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (other.tag == "Player")
		{
			playerFound = null;
		}

		if (other.tag == "Refugee")
		{
			refugeeFound = null;
		}
	}
}

/*
 * Keeps the registry of enabled Patrol components and reports which patrol owns the waypoint
 * nearest a position. Patrols add themselves on enable and remove themselves on disable. Every
 * lookup first purges null entries from the list.
 */
using SomaExtensions;
using System.Collections.Generic;
using UnityEngine;

public class PatrolManager : Singleton<PatrolManager>
{
    [SerializeField] private List<Patrol> myPatrols;

    public bool debug;

    protected PatrolManager()
    {
    }

    /// <summary>
    /// Checks every waypoint of every patrol. Returns null when there are no patrols or no
    /// waypoints, and on a tie keeps the patrol found first.
    /// </summary>
    public Patrol GetNearestPatrol(Vector3 location)
    {
        if (debug)
        {
            Debug.Log("Location: " + location);
        }
        CleanPatrolList();

        Patrol result = null;
        float smallestDist = -1;

        if (myPatrols != null)
        {
            foreach (Patrol patrol in myPatrols)
            {
                foreach(Transform waypoint in patrol.myWaypoints)
                {
                    if (debug)
                    {
                        Debug.Log("Distance from " + waypoint.name + ": " + Vector3.Distance(waypoint.position, location));
                    }

                    // -1 is the "no distance yet" marker, so the first waypoint always wins
                    // initially.
                    if (Vector3.Distance(waypoint.position, location) < smallestDist || smallestDist == -1)
                    {
                        smallestDist = Vector3.Distance(waypoint.position, location);
                        result = patrol;
                    }
                }
            }
        }

        return result;
    }

    public void AddPatrol(Patrol newPatrol)
    {
        // Does nothing when the list itself is null; duplicates are ignored.
        if (newPatrol != null && myPatrols != null && !myPatrols.Contains(newPatrol))
        {
            myPatrols.Add(newPatrol);
        }
    }

    public void RemovePatrol(Patrol patrolToRemove)
    {
        if (patrolToRemove != null && myPatrols != null && myPatrols.Contains(patrolToRemove))
        {
            myPatrols.Remove(patrolToRemove);
        }
    }

    void CleanPatrolList()
    {
        if (myPatrols != null)
        {
            // Remove deletes one null per call, so the loop repeats until none remain.
            while(myPatrols.Contains(null))
            {
                myPatrols.Remove(null);
            }
        }
    }
}

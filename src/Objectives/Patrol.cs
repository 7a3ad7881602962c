/*
 * Holds a patrol's waypoints, registers with PatrolManager while enabled, and finds the waypoint
 * nearest a given point.
 */
using System.Collections.Generic;
using UnityEngine;

public class Patrol : MonoBehaviour
{
    public List<Transform> myWaypoints;

    void OnEnable()
    {
        PatrolManager.instance.AddPatrol(this);
    }

    void OnDisable()
    {
        // Skips removal while the manager instance is null.
        if (PatrolManager.instance != null)
        {
            PatrolManager.instance.RemovePatrol(this);
        }
    }

    public int GetNearestWaypointIndex(Vector3 location)
    {
        // Returns -1 for an empty list. A distance of -1 marks "none found yet", and ties keep the
        // earlier waypoint.
        int result = -1;
        float smallestDist = -1;

        foreach(Transform waypoint in myWaypoints)
        {
            if (Vector3.Distance(waypoint.position, location) < smallestDist || smallestDist == -1)
            {
                smallestDist = Vector3.Distance(waypoint.position, location);
                // IndexOf returns the first occurrence, so a transform listed twice reports its
                // first index.
                result = myWaypoints.IndexOf(waypoint);
            }
        }

        return result;
    }
}

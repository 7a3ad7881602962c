/*
 * Marks a patrol waypoint, giving its type and an optional item at that spot.
 */
using UnityEngine;

public class RefugeeWaypoint : MonoBehaviour {

    public RefugeeManager.WaypointType myWaypointType = RefugeeManager.WaypointType.none;
    public Item itemAtWaypoint;
}

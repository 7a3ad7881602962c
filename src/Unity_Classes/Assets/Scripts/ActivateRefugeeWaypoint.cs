/*
 * When activated, registers its assigned waypoint with the shared RefugeeManager, logging the call
 * first if debug is set.
 */
using UnityEngine;

public class ActivateRefugeeWaypoint : Activatable
{
    public RefugeeWaypoint myRefugeeWaypoint;


    protected override void VirtualActivate()
    {
        if (debug)
        {
            Debug.Log("Activatable.Activate()", this);
        }
        Singleton<RefugeeManager>.instance.AddExistingWaypoint(myRefugeeWaypoint);
    }
}

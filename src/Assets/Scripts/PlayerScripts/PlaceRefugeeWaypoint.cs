/*
 * Adds a refugee waypoint of the current type when the ability fires. While the spyglass is
 * active, the waypoint goes at the surface under its screen centre; otherwise it goes at the
 * player's position.
 */
using UnityEngine;

public class PlaceRefugeeWaypoint : PlayerAbility
{
    public RefugeeManager.WaypointType myWaypointType;
    public Wayglass mySpyglass;
    public LayerMask spyglassRaycastLayerMask;

    protected override void UseAbility()
    {
        if (debug)
        {
            Debug.Log("PlaceRefugeeWaypoint.UseAbility()");
        }
        if (mySpyglass != null && mySpyglass.wayglassActive == true && mySpyglass.myCamera != null)
        {
            Ray ray = mySpyglass.myCamera.ScreenPointToRay(new Vector3(Screen.width/2, Screen.height/2, 0));
            RaycastHit hit;
            // Casts up to 100 units and ignores triggers; if nothing is hit, no waypoint is added.
            if (Physics.Raycast(ray, out hit, 100, spyglassRaycastLayerMask, QueryTriggerInteraction.Ignore))
            {
                if (debug)
                {
                    Debug.Log("Raycast hit, making waypoint");
                    Debug.DrawLine(ray.origin, hit.point, Color.yellow, 5);
                }
                Singleton<RefugeeManager>.instance.AddNewWaypoint(hit.point, myWaypointType);
            }
        }
        else
        {
            Singleton<RefugeeManager>.instance.AddNewWaypoint(transform.position, myWaypointType);
        }
    }

    public void ChangeWaypointType(RefugeeManager.WaypointType newType)
    {
        myWaypointType = newType;
    }
}

/*
 * Moves each listed object to a point offset from locationToSet and sets its local rotation, then
 * applies the base active-state change and sound.
 */
using UnityEngine;

public class SetObjectActiveStatusAndLocation : SetObjectActiveStatus
{
    public Transform locationToSet;
    public Vector3 offset;
    public Vector3 rotation;

    protected override void VirtualActivate()
    {
        if ( debug )
        	Debug.Log ("SetObjectActiveStatusAndLocation.Activate()", this);
            
        foreach (GameObject go in myGameObjects)
        {
            if (go != null)
            {
                // The offset is added in world space; locationToSet must be assigned.
                go.transform.position = locationToSet.position + offset;
                go.transform.localEulerAngles = rotation;
            }
            else if (debug)
            {
                Debug.LogWarning("SetObjectActiveStatusAndLocation encountered a null entry in it's object list!", this);
            }
        }
            
        // Called last, so objects are already in place when they become active.
        base.VirtualActivate();
    }
}

/*
 * On activation, asks the assigned door to open, passing this GameObject.
 */
using UnityEngine;

public class OpenDoor : Activatable
{
    public DoorControl theDoor;

    protected override void VirtualActivate()
    {
        if (debug)
        {
            Debug.Log("OpenDoor.VirtualActivate()", this);
        }
        theDoor.ExternalDoorOpen(gameObject);
    }
}

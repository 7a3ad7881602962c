/*
 * Changes a door's locked and opened state on activation, each by its own rule: leave as is, set,
 * clear or Toggle. The lock rule applies only when the door is a LockableDoor. It runs before the
 * open rule, so one activation can unlock a door and then open it.
 */
using UnityEngine;

public class SetDoorStateActivatable : Activatable
{
    public enum DoorOpenedStateChange
    {
        LeaveAsIs,
        Open,
        Close,
        Toggle
    }

    public enum DoorLockedStateChange
    {
        LeaveAsIs,
        Lock,
        Unlock,
        Toggle
    }

    public Door myDoor;

    /// <summary>
    /// Used only by the Open calls; Close takes no direction.
    /// </summary>
    [Tooltip("When opening the door, open in it's 'negative' direction.")]
    public bool openInverted = false;

    public DoorOpenedStateChange openedStateChange;
    public DoorLockedStateChange lockedStateChange;

    protected override void VirtualActivate()
    {
        if ( debug )
        	Debug.Log ("SetDoorStateActivatable.VirtualActivate()", this);
            
        if (myDoor != null)
        {
            LockableDoor ld = myDoor as LockableDoor;
            // For a plain Door the cast gives null and the lock setting is ignored.
            if ( ld != null )
            {
                switch (lockedStateChange)
                {
                    case DoorLockedStateChange.Lock:
                        ld.Lock();
                        break;
                    case DoorLockedStateChange.Unlock:
                        ld.Unlock();
                        break;
                    case DoorLockedStateChange.Toggle:
                        // Toggle reads the current locked flag and calls the opposite method.
                        if (ld.locked)
                        {
                            ld.Unlock();
                        }
                        else
                        {
                            ld.Lock();
                        }
                        break;
                }
            }

            switch (openedStateChange)
            {
                case DoorOpenedStateChange.Open:
                    myDoor.Open(openInverted);
                    break;
                case DoorOpenedStateChange.Close:
                    myDoor.Close();
                    break;
                case DoorOpenedStateChange.Toggle:
                    // E.g. an open door is closed, and a closed one opens in the direction set by
                    // openInverted.
                    if (myDoor.open)
                    {
                        myDoor.Close();
                    }
                    else
                    {
                        myDoor.Open(openInverted);
                    }
                    break;
            }
        }
    }
}

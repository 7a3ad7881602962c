/*
 * Player-facing control for a Door that opens, closes, locks and unlocks it, using level flags as
 * keys. Interacted_Generic closes an open door, relocking a LockableDoor when this is the lockable
 * side and the keys are held. On a closed door it unlocks first when possible and then opens, or
 * only toggles the lock on a secondary interaction. Each non-closing interaction can then start an
 * Ink story. ExternalDoorOpen and ExternalDoorClose let other code run the same path as a primary
 * interaction.
 */
using System.Collections.Generic;
using UnityEngine;

public class DoorControl : Interactable
{
    [Header("Ink Info")]
    public string chapter = "";
    public string paragraph = "";

    [Space(10)]
    public Door myDoor;
    public bool lockableSide;
    public bool invertOpenDirection;
    public List<FlagRequierment> keyFlags;
    private bool hasKey;

    public void ExternalDoorOpen(GameObject callerObject)
    {
        // Does nothing on a door already open, and a LockableDoor must also be unlocked, so a
        // locked door stays shut here even when the keys are held.
        if(!myDoor.open)
        {
            if (myDoor is LockableDoor)
            {
                LockableDoor lockable = myDoor as LockableDoor;

                if(lockable != null && !lockable.locked)
                {
                    this.Interacted_Generic(callerObject, false);
                }
            }
            else
            {
                this.Interacted_Generic(callerObject, false);
            }
        }
    }

    public void ExternalDoorClose(GameObject callerObject)
    {
        if(myDoor.open)
            this.Interacted_Generic(callerObject, false);
    }

    protected override void Interacted_Generic(GameObject callerObject, bool secondaryInteract)
    {
        if (myDoor != null)
        {
            if(myDoor.open)
            {
                myDoor.Close();

                // Lock Door on close if not already locked
                if(lockableSide && myDoor is LockableDoor)
                {
                    LockableDoor lockable = myDoor as LockableDoor;
                    if(CanUnlock() && !lockable.locked)
                    {
                        lockable.Lock();
                    }
                }
            }
            else
            {
                // Is the Door lockable? Can we pick the lock?
                if (lockableSide && myDoor is LockableDoor)
                {
                    LockableDoor lockable = myDoor as LockableDoor;
                    if (lockable != null)
                    {
                        bool canUnlock = this.CanUnlock();
                        // With the keys, a secondary interaction only toggles the lock and does
                        // not open the door.
                        if (canUnlock && secondaryInteract == true) // Lock on secondary interact
                        {
                            lockable.ToggleLock();
                        }
                        else
                        {
                            if (canUnlock && lockable.locked)
                            {
                                lockable.Unlock();
                            }

                            // Called whether or not the door is still locked; what happens then
                            // depends on LockableDoor.
                            lockable.Open(invertOpenDirection);
                        }
                    }

                }
                else
                {
                    // Regular Door
                    myDoor.Open(invertOpenDirection);
                }

                // Lets play some story
                if(chapter != "" && paragraph != "")
                {
                    // Runs after every non-closing interaction, a lock toggle included, when both
                    // chapter and paragraph are set.
                    Singleton<DialogManager>.instance.StartStory(chapter, paragraph, this.transform);
                }
            }
        }
    }

    public bool CanUnlock()
    {
        bool hasKey = true;

        // Every flag in keyFlags must read true; an empty list needs no key and returns true.
        for (int i = 0; i < keyFlags.Count; i++)
        {
            if (Singleton<LevelManager>.instance.GetLevelFlagAsBool(keyFlags[i].key) == false)
            {
                hasKey = false;
                break;
            }
        }
        return hasKey;
    }
}

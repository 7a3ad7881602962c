/*
 * Trap variant whose firing deactivates every tracked rat's GameObject and flips each listed
 * object's active state, with no base animation; unreadying is ignored.
 */
using UnityEngine;
using System.Collections.Generic;

public class RatTrap_CatacombsFall : RatTrap
{
    public List<GameObject> toggleObjects;

    protected override void VirtualTrigger()
    {
        if (debug)
            Debug.Log("RatTrap_CatacombsFall.VirtualTrigger()");
        foreach (Rat_AI rat in currentRats)
        {
            rat.gameObject.SetActive(false);
        }
        foreach (GameObject go in toggleObjects)
        {
            go.SetActive(!go.activeSelf);
        }
    }

    public override void UnreadyTrap()
    {
        return;
    }
}

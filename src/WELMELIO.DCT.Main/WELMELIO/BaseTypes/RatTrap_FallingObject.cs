/*
 * Trap variant that plays the base animation, incapacitates every tracked rat and calls
 * GetStunned(5) on a present scumsnout; unreadying is ignored.
 */
using UnityEngine;

public class RatTrap_FallingObject : RatTrap
{
    protected override void VirtualTrigger()
    {
        if (debug)
            Debug.Log("RatTrap_CatacombsFall.VirtualTrigger()");
        base.VirtualTrigger();
        foreach (Rat_AI rat in currentRats)
        {
            rat.Incapacitate();
        }
        if (scumsnout != null)
            scumsnout.GetStunned(5);
    }

    public override void UnreadyTrap()
    {
        return;
    }
}

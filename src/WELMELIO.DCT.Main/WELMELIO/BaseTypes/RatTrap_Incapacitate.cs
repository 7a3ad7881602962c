/*
 * Trap variant that only incapacitates tracked rats, with no animation or scumsnout effect;
 * unreadying is ignored.
 */
using UnityEngine;

public class RatTrap_Incapacitate : RatTrap
{
    protected override void VirtualTrigger()
    {
        if (debug)
            Debug.Log("RatTrap_Incapacitate.VirtualTrigger()");
        foreach (Rat_AI rat in currentRats)
        {
            rat.Incapacitate();
        }
    }

    public override void UnreadyTrap()
    {
        return;
    }
}

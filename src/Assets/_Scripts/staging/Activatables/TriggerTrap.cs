/*
 * Springs a linked rat trap on activation; nothing happens when no trap is set.
 */
using UnityEngine;

public class TriggerTrap : Activatable
{
    public RatTrap myTrap;


    protected override void VirtualActivate()
    {
        if (debug)
            Debug.Log("TriggerTrap.Activate()", this);

        if (myTrap != null)
        {
            myTrap.Trigger();
        }
    }
}

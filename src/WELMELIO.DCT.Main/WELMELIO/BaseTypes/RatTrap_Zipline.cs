/*
 * Trap variant that animates, incapacitates tracked rats and stuns a present scumsnout, and puts
 * its Cinemachine dolly cart back at path position 0 each time the component is enabled;
 * unreadying is ignored.
 */
using UnityEngine;
using Cinemachine;

public class RatTrap_Zipline : RatTrap
{
    public CinemachineDollyCart myCart;

    void OnEnable()
    {
        if (myCart != null)
        {
            myCart.m_Position = 0;
        }
    }

    protected override void VirtualTrigger()
    {
        if (debug)
            Debug.Log("RatTrap_Zipline.VirtualTrigger()");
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

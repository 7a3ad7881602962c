/*
 * Passes activation on to a linked stone button as a press, and does nothing when no button is
 * set.
 */
using UnityEngine;

public class StoneButtonActivatable : Activatable
{
    public StoneButton myStoneButton;

    protected override void VirtualActivate()
    {
        if (debug)
            Debug.Log("StoneButtonActivator.VirtualActivate()", this);

        if(myStoneButton != null)
        {
            myStoneButton.PressedStone();
        }
    }
}

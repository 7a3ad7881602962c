/*
 * Resets the whole stone puzzle on activation, reaching the puzzle manager through the linked
 * stone button instead of pressing the button.
 */
using UnityEngine;

public class StoneButtonPuzzleResetActivatable : Activatable
{
    public StoneButton myStoneButton;

    protected override void VirtualActivate()
    {
        if (debug)
            Debug.Log("StoneButtonActivator.VirtualActivate()", this);

        if (myStoneButton != null)
        {
            myStoneButton.myPuzzleManager.ResetStonePuzzle();
        }
    }
}

/*
 * Asks a linked UI hider to show its UI again when activated, and does nothing with no hider set.
 */
using UnityEngine;

public class ShowUIElements : Activatable
{
    [SerializeField] HideUIElements hideUI;

    protected override void VirtualActivate()
    {
        base.VirtualActivate();

        if (hideUI != null)
            hideUI.ShowUI();
    }
}

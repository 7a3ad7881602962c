/*
 * Hides the listed UI types through the UI manager when activated and shows them again through
 * ShowUI, passing this component in both calls.
 */
using UnityEngine;

public class HideUIElements : Activatable
{
    public UIManager.UIType[] uIToHide;

    protected override void VirtualActivate()
    {
        base.VirtualActivate();

        UIManager.instance.HideUITypes(this, uIToHide);
    }

    public void ShowUI()
    {
        UIManager.instance.ShowUITypes(this, uIToHide);
    }
}

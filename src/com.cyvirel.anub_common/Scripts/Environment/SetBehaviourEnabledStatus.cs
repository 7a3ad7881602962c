/*
 * On activation, sets the assigned Behaviour's enabled flag to enableSet after the base activation
 * runs.
 */
using UnityEngine;

public class SetBehaviourEnabledStatus : Activatable
{
    public bool enableSet;
    public Behaviour script;

    protected override void VirtualActivate()
    {
        base.VirtualActivate();
        if (script != null)
        {
            script.enabled = enableSet;
        }
    }
}

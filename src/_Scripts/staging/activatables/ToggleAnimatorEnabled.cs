/*
 * Flips whether an animator component is enabled on each activation, if one is set.
 */
using UnityEngine;

public class ToggleAnimatorEnabled : Activatable
{
    public Animator script;

    protected override void VirtualActivate()
    {
        base.VirtualActivate();

        if (script != null)
        {
            script.enabled = !script.enabled;
        }
    }
}

/*
 * On activation, applies a temporary or permanent scent override, made up of a type, a freshness
 * and a duration, to either a scent object assigned in the inspector or the player's scent object.
 */
using UnityEngine;

public class OverrideScentActivatable : Activatable
{
    public ScentManager.ScentObjectType overrideType;
    public ScentManager.ScentObjectFreshness overrideFreshness;

    [Tooltip("The duration of the scent override, in seconds.\nFor positive values, the scent will revert after the time has passed.\nFor a value of 0, the scent will revert immediately.\nFor negative values, the scent will not revert until another scent override causes it to.")]
    public float overrideDuration;

    public ScentObject scentObject;
    public bool usePlayerScentObject;

    protected override void VirtualActivate()
    {
        base.VirtualActivate();

        // The player's scent object is fetched on each activation and stored in scentObject,
        // overwriting any reference set in the inspector.
        if (usePlayerScentObject)
        {
            scentObject = PlayerManager.instance.playerMovement.myScentObject;
        }

        // A null target, whether unassigned or because the player has none, makes activation do
        // nothing.
        if (scentObject != null)
        {
            scentObject.OverrideScentType(overrideType, overrideFreshness, overrideDuration);
        }
    }
}

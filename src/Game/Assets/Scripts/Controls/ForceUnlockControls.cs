/*
 * On activation, passes the configured control types to the control manager's force-enable call,
 * which receives no owner, unlike the enable and disable calls in LockControls that pass the
 * component itself.
 */
using UnityEngine;

public class ForceUnlockControls : Activatable
{
    public ControlManager.ControlType[] controlsToUnlock;
    
    protected override void VirtualActivate()
    {
        base.VirtualActivate();
        
        // Runs after the base activation logic, so anything the base class does on activation
        // happens before the controls are unlocked.
        ControlManager.instance.ForceEnablePlayerControls(controlsToUnlock);
    }

    /// <summary>
    /// Editor-only helper that replaces the array with the nine listed types, discarding any
    /// entries set by hand.
    /// </summary>
    [ContextMenu("Set To Unlock All")]
    public void SetToUnLockAll()
    {
        controlsToUnlock = new ControlManager.ControlType[] {
            ControlManager.ControlType.Movement,
            ControlManager.ControlType.Camera,
            ControlManager.ControlType.Interaction,
            ControlManager.ControlType.Mobility,
            ControlManager.ControlType.Tools,
            ControlManager.ControlType.Notebook,
            ControlManager.ControlType.Grouping,
            ControlManager.ControlType.Lantern,
            ControlManager.ControlType.ActiveSense
        };
    }
}

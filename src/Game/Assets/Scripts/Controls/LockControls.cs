/*
 * Locks the configured control types through the control manager when activated and releases them
 * when Unlock is called. Both calls pass this component as the first argument, so the lock and the
 * release are made under the same owner.
 */
using UnityEngine;

public class LockControls : Activatable
{
    public ControlManager.ControlType[] controlsToLock;
    
    protected override void VirtualActivate()
    {
        base.VirtualActivate();
        
        ControlManager.instance.DisablePlayerControls(this, controlsToLock);
    }

    /// <summary>
    /// Releases whatever the array holds at call time; if the array was edited after locking, a
    /// different set is passed than the one that was locked.
    /// </summary>
    public void Unlock()
    {
        ControlManager.instance.EnablePlayerControls(this, controlsToLock);
    }

    /// <summary>
    /// Editor context-menu helper that overwrites the lock list with the nine listed control types.
    /// </summary>
    [ContextMenu("Set To Lock All")]
    public void SetToLockAll()
    {
        controlsToLock = new ControlManager.ControlType[] { 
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

/*
 * Locks the inherited control list, waits timeToHold seconds, then releases it, all inside one
 * coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LockControlsForTime : LockControls
{
    public float timeToHold;

    /// <summary>
    /// Skips base.VirtualActivate, so the parent's immediate, open-ended lock never runs and the
    /// timed coroutine alone does the locking.
    /// </summary>
    protected override void VirtualActivate()
    {
        if (debug)
        {
            Debug.Log("LockControlsForTime.VirtualActivate()", this);
        }

        StartCoroutine(HoldControls());
    }

    public IEnumerator HoldControls()
    {
        ControlManager.instance.DisablePlayerControls(this, controlsToLock);
        // If this GameObject is deactivated during the wait, Unity stops the coroutine and the
        // enable call below never runs.
        yield return new WaitForSeconds(timeToHold);
        ControlManager.instance.EnablePlayerControls(this, controlsToLock);
    }
}

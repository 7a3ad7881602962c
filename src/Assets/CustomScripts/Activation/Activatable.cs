/*
 * Base class for components that fire an action on request, optionally after a delay. Activate
 * starts a coroutine that waits `delay` seconds (skipped when zero or negative), then optionally
 * waits for the end of the frame, then calls VirtualActivate, which subclasses override to do
 * their work. While enabled, the component listens for the checkpoint-reset event and stops all
 * its coroutines, so a delayed activation still waiting at that moment never fires.
 */
using System.Collections;
using UnityEngine;

public class Activatable : MonoBehaviour
{
    public bool debug;
    public bool waitForEndOfFrame;
    public float delay;

    /// <summary>
    /// Subclasses that override OnEnable or OnDisable must call these base versions to keep the
    /// checkpoint-reset cancellation.
    /// </summary>
    protected virtual void OnEnable()
    {
        SaveManager.checkPointResetStarted += SaveManager_checkPointResetStarted;
    }

    protected virtual void OnDisable()
    {
        SaveManager.checkPointResetStarted -= SaveManager_checkPointResetStarted;
    }

    private void SaveManager_checkPointResetStarted()
    {
        StopAllCoroutines();
    }

    [ContextMenu("Activate")]
    public virtual void Activate()
    {
        if (debug)
        {
            Debug.Log(this.GetType().ToString()+".Activate()", this);
        }
        // Unity cannot run a coroutine on an inactive object, so the request is dropped with a
        // warning rather than started.
        if (this.gameObject.activeInHierarchy)
        {
            StartCoroutine(ActivateAfterDelay(delay));
        }
        else
        {
            Debug.LogWarning("An activatable was told to activate, but it is on an inactive gameobject ("+ gameObject.name+"), so it will not activate.", this);
        }
        
    }

    protected IEnumerator ActivateAfterDelay(float delay)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }
        if (waitForEndOfFrame)
        {
            yield return new WaitForEndOfFrame();
        }
        VirtualActivate();
    }

    protected virtual void VirtualActivate()
    {
        if (debug)
        {
            Debug.Log(this.GetType().ToString()+".VirtualActivate()", this);
        }
    }
}

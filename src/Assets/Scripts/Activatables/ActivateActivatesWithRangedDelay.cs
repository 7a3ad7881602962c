/*
 * Waits a random delay between minDelay and maxDelay before activating onFinishActivatables. If a
 * checkpoint reset happens while that wait is still pending, it starts the wait again with a
 * shorter delay. activating marks a pending wait: Activate sets it and ActivateMyActivatables
 * clears it.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActivateActivatesWithRangedDelay : Activatable
{
    public float minDelay;
    public float maxDelay;

    public bool rectivateAftercheckpoint = true;

    protected int activationTrys = 1;

    protected bool activating;

    public List<Activatable> onFinishActivatables;

    protected override void OnEnable()
    {
        SaveManager.checkPointReset += SaveManager_checkPointReset;
    }

    protected override void OnDisable()
    {
        SaveManager.checkPointReset -= SaveManager_checkPointReset;
    }

    private void SaveManager_checkPointReset()
    {
        // Each retry divides a fresh random delay by the try count; e.g. a 3 s roll gives 1.5 s
        // after the first reset and 1 s after the second.
        if(rectivateAftercheckpoint && activating)
        {
            activationTrys ++;
            float delayTime = Random.Range(minDelay, maxDelay) / activationTrys;
            StartCoroutine(ActivateAfterDelay(delayTime));
        }
    }

    void Start()
    {
        // Swaps the bounds if they were entered in reverse, so minDelay is never above maxDelay.
        if(minDelay > maxDelay)
        {
            float temp = minDelay;
            minDelay = maxDelay;
            maxDelay = temp;
        }
    }

    public override void Activate()
    {
        if(debug)
            Debug.Log(this.GetType().ToString() + ".Activate()", this);
        if(gameObject.activeInHierarchy)
        {
            // A fresh activation restarts the retry count at 1, so earlier resets no longer
            // shorten the delay.
            activationTrys = 1;
            activating = true;
            float delayTime = Random.Range(minDelay, maxDelay);
            StartCoroutine(ActivateAfterDelay(delayTime));
        }
        else
        {
            Debug.LogWarning("An activatable was told to activate, but it is on an inactive gameobject (" + gameObject.name +"), so it will not activate.", this);
        }
    }

    protected override void VirtualActivate()
    {
        ActivateMyActivatables();

        if(debug)
            Debug.Log(this.GetType().ToString() + ".VirtualActivate()", this);
    }

    protected void ActivateMyActivatables()
    {
        activating = false;
        foreach(Activatable script in onFinishActivatables)
        {
            if(null != script)
            {
                script.Activate();
            }
        }
    }
}

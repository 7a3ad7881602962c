/*
 * When activated, asks RumbleManager to queue a controller rumble with the configured low and high
 * frequency strengths (0 to 1), duration and priority.
 */
using UnityEngine;

public class ActivateRumble : Activatable
{
    [Range(0,1)]
    public float lowFreq;
    [Range(0,1)]
    public float highFreq;
    public float duration;
    public int priority;

    protected override void VirtualActivate()
    {
        if (debug)
        {
            Debug.Log("ActivateRumble.VirtualActivate()", this);
        }
        RumbleManager.instance.AddRumbleEvent(lowFreq, highFreq, duration, priority);
    }
}

/*
 * Keeps a list of rats currently inside its trigger and, on activation, incapacitates each one
 * after setting its delay to deathDelay.
 */
using System.Collections.Generic;
using UnityEngine;

public class KillRatAIInTrigger : Activatable
{
    public List<Rat_AI> ratsPresent;
    public float deathDelay;
    public AITarget delayKillTarget;

    /// <summary>
    /// The list is created on first contact; a rat whose several colliders enter separately is
    /// added once per collider.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if (ratsPresent == null)
        {
            ratsPresent = new List<Rat_AI>();
        }

        Rat_AI rat_AI = other.gameObject.GetComponent<Rat_AI>();
        if (rat_AI != null)
        {
            ratsPresent.Add(rat_AI);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (ratsPresent == null)
        {
            ratsPresent = new List<Rat_AI>();
        }

        Rat_AI rat_AI = other.gameObject.GetComponent<Rat_AI>();
        // Removes every matching entry, so a single exit also clears duplicates. Because Unity
        // treats destroyed objects as equal to null, entries for destroyed rats are removed when
        // rat_AI is null.
        for (int i = ratsPresent.Count - 1; i >= 0; i--)
        {
            if (ratsPresent[i] == rat_AI)
            {
                ratsPresent.RemoveAt(i);
            }
        }
    }

    protected override void VirtualActivate()
    {
        if (debug)
        {
            Debug.Log(this.GetType().ToString() + ".VirtualActivate()", this);
        }

        foreach (Rat_AI ratAI in ratsPresent)
        {
            // The delay is set before Incapacitate so that call sees the new value.
            ratAI.incapDelayTime = deathDelay;
            ratAI.Incapacitate();
        }
    }
}

/*
 * Keeps a list of the rats currently inside its trigger volume and deactivates every listed rat
 * when activated.
 */
using System.Collections.Generic;
using UnityEngine;

public class Snowdrift : Activatable
{
    public List<Rat_AI> currentRats;

    protected override void VirtualActivate()
    {
        if (debug)
            Debug.Log("Snowdrift.Activate()", this);

        foreach (var rat in currentRats)
        {
            rat.gameObject.SetActive(false);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        Rat_AI rat = other.GetComponent(typeof(Rat_AI)) as Rat_AI;

        if (rat != null)
        {
            // The Contains check keeps a rat that enters through several colliders in the list
            // only once.
            if (!currentRats.Contains(rat))
                currentRats.Add(rat);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        Rat_AI rat = other.GetComponent(typeof(Rat_AI)) as Rat_AI;

        if (rat != null)
        {
            // A rat leaving is removed only if it was listed, so exits from unknown rats are
            // ignored.
            if (currentRats.Contains(rat))
                currentRats.Remove(rat);
        }
    }
}

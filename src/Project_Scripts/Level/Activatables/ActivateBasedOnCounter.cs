/*
 * Counts activations down on each call. Every call that leaves the counter at zero or above runs
 * activatablesPerActivation, and the call that lands exactly on zero also runs activatablesAtZero.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActivateBasedOnCounter : Activatable
{
    public int activations;
    [Tooltip("These will activate every time Activate is called.")]
    public List<Activatable> activatablesPerActivation;
    [Tooltip("These will activate when activations reaches zero.")]
    public List<Activatable> activatablesAtZero;

    protected override void OnEnable()
    {
        //get activatables
        if(activatablesPerActivation == null)
        {
            activatablesPerActivation = new List<Activatable>();
        }
        if(activatablesAtZero == null)
        {
            activatablesAtZero = new List<Activatable>();
        }
    }

    protected override void VirtualActivate()
    {
        // Decrementing first means a start of 3 fires the per-activation list on three calls, with
        // the counter at 2, 1 and 0. The at-zero list fires on the third call, and nothing fires
        // after that because the counter goes negative.
        activations--;
        //decrement per activate activatables
        if (activations >= 0)
        {
            foreach (Activatable a in activatablesPerActivation)
            {
                if (a != null)
                {
                    a.Activate();
                }
            }
        }
        //decrement at zero activatables
        if (activations == 0)
        {
            foreach (Activatable a in activatablesAtZero)
            {
                if (a != null)
                {
                    a.Activate();
                }
            }
        }

    }

}

/*
 * Relays each activation to every non-null activatable in activates, in list order; null entries
 * are skipped rather than failing.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActivateActivates : Activatable
{
    public List<Activatable> activates;

    protected override void VirtualActivate()
    {
        if(debug)
            Debug.Log("ActivateActivates.VirtualActivate()");
        foreach(Activatable script in activates)
        {
            if(null != script)
            {
                if(debug)
                    Debug.Log("ActivateActivates is activating the activatable " + script.name);
                script.Activate();
            }
        }
    }
}

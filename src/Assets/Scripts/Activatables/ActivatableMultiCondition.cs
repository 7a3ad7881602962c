/*
 * Counts activations and forwards to every listed activatable once the count reaches
 * activationsRequired. With requireExactActivations set it fires only on that exact activation,
 * e.g. only the 3rd of a required 3; otherwise it fires on the 3rd and every one after.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActivatableMultiCondition : Activatable
{
    public int activationsRequired = 1;
    public int activations;

    public bool requireExactActivations;

    public List<Activatable> activatables;

    private void Start() 
    {
        activations = 0;
    }

    protected override void VirtualActivate()
    {
        activations++;
        if(requireExactActivations? activations == activationsRequired : activations >= activationsRequired)
        {
            for(int i = 0; i < activatables.Count; i++)
            {
                activatables[i].Activate();
            }
        }
    }
}

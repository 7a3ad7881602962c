/*
 * On activation, incapacitates the assigned rat if one is set.
 */
using UnityEngine;

public class KillRatAI : Activatable
{
    public Rat_AI rat_ai;

    protected override void VirtualActivate()
    {
        if (debug)
        {
            Debug.Log("KillRatAI.VirtualActivate()", this);
        }

        if (rat_ai != null)
        {
            rat_ai.Incapacitate();
        }
    }
}

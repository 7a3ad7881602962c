/*
 * On activation, tells the lighthouse chase AI to run ResetBehaviour, and does nothing if no AI is
 * assigned.
 */
using UnityEngine;

public class ScumsnoutChaseResetBehaviour : Activatable
{
    public Scumsnout_AI_LighthouseChase scumsnout;

    protected override void VirtualActivate()
    {
        if (debug)
            Debug.Log("ScumsnoutReset.VirtualActivate()", this);
            
        if (scumsnout != null)
        {
            scumsnout.ResetBehaviour();
        }
    }
}

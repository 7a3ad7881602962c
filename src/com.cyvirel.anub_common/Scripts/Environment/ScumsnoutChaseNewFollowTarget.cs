/*
 * On activation, hands the chase AI a new alternate follow target; newFollowTarget is assigned as
 * it is, even when unset.
 */
using UnityEngine;

public class ScumsnoutChaseNewFollowTarget : Activatable
{
    public Scumsnout_AI_LighthouseChase scumsnout;
    public Transform newFollowTarget;

    protected override void VirtualActivate()
    {
        if (debug)
            Debug.Log("ScumsnoutChaseNewFollowTarget.VirtualActivate()", this);
            
        if (scumsnout != null)
        {
            scumsnout.alternateFollowTarget = newFollowTarget;
        }
    }
}

/*
 * Base for components that fire a list of activatables when a trigger condition holds.
 * TryActivateActivatables checks CanActivate, which needs remaining uses and every required level
 * flag to be met. It then activates the non-null entries and spends one use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class Activator : MonoBehaviour
{
    public bool debug = false;

    [FormerlySerializedAs("numTriggers")]
    public int numActivates = -1;
	
	public List<FlagRequierment> requiredFlags;
	
	public List<Activatable> myActivatables;
	
	[ContextMenu("Try Activate Activatables")]
    public virtual bool TryActivateActivatables()
    {
        if (debug) Debug.Log("Activator.TryActivateActivatables()", this);

        if (CanActivate())
        {
            ActivateActivatables();
            return true;
        }
        return false;
    }

    protected virtual bool CanActivate()
    {
        if(numActivates == 0)
        {
            return false;
        }
        foreach(FlagRequierment flag in requiredFlags)
        {
            if (!Singleton<LevelManager>.instance
								        .EvaluateLevelFlagRequirement(flag))
            {
                return false;
            }
        }
        return true;
    }
   
    [ContextMenu("Activate Activatables")]
    protected virtual void ActivateActivatables()
    {
        if (debug) Debug.Log("Activator.ActivateActivatables()", this);

        foreach (Activatable activatable in myActivatables)
        {
            if(activatable != null)
            {
                activatable.Activate();
            }
        }

        if (numActivates > 0)
        {
            numActivates--;
        }
    }
}

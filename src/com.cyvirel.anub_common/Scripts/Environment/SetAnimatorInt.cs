/*
 * On activation, writes newValue to the Animator integer parameter named valueName, and skips the
 * write when no Animator is assigned.
 */
using UnityEngine;

public class SetAnimatorInt : Activatable
{
    public Animator myAnimator;
    public string valueName;
    public int newValue;

    protected override void VirtualActivate()
    {
        if (debug)
            Debug.Log("ToggleActiveObjects.Activate()", this);
            
        if (myAnimator != null)
        {
            myAnimator.SetInteger(valueName, newValue);
        }
    }
}

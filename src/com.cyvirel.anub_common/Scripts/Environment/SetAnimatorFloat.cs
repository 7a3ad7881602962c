/*
 * On activation, writes newValue to the Animator float parameter named valueName, and skips the
 * write when no Animator is assigned.
 */
using UnityEngine;

public class SetAnimatorFloat : Activatable
{
    public Animator myAnimator;
    public string valueName;
    public float newValue;

    protected override void VirtualActivate()
    {
        if (debug)
            Debug.Log("ToggleActiveObjects.Activate()", this);
            
        if (myAnimator != null)
        {
            myAnimator.SetFloat(valueName, newValue);
        }
    }
}

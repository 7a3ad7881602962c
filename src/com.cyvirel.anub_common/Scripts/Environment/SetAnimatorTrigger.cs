/*
 * On activation, fires the Animator trigger named valueName, and does nothing when no Animator is
 * assigned.
 */
using UnityEngine;

public class SetAnimatorTrigger : Activatable
{
    public Animator myAnimator;
    public string valueName;

    protected override void VirtualActivate()
    {
        if (debug)
            Debug.Log("ToggleActiveObjects.Activate()", this);
            
        if (myAnimator != null)
        {
            myAnimator.SetTrigger(valueName);
        }
    }
}

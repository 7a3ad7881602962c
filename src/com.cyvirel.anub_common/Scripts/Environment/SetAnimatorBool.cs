/*
 * Sets a named bool parameter on an Animator when activated.
 */
using UnityEngine;

public class SetAnimatorBool : Activatable
{
    public Animator myAnimator;
    public string valueName;
    public bool newValue;

    public void ActivateWithValue(bool overrideValue)
    {
        // The override is stored, so later plain activations reuse it.
        newValue = overrideValue;
        Activate();
    }

    protected override void VirtualActivate()
    {
        if (debug)
            Debug.Log("ToggleActiveObjects.Activate()", this);
            
        if (myAnimator != null)
        {
            myAnimator.SetBool(valueName, newValue);
        }
    }
}

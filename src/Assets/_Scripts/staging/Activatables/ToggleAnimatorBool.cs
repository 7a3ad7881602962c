/*
 * Flips a named bool parameter on an animator each time it is activated, so two activations return
 * it to its starting value.
 */
using UnityEngine;

public class ToggleAnimatorBool : Activatable
{
    public Animator myAnimator;
    public string valueName;

    protected override void VirtualActivate()
    {
        if (debug)
            Debug.Log("ToggleActiveObjects.Activate()", this);

        if (myAnimator != null)
        {
            bool value = !myAnimator.GetBool(valueName);
            myAnimator.SetBool(valueName, value);
        }
    }
}

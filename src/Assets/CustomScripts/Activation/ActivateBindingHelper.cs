/*
 * When activated, hands the object that last used the referenced Interactable to a
 * TimelineBindingHelper, logging warnings for whichever reference is missing.
 */
using UnityEngine;

public class ActivateBindingHelper : Activatable
{
    public Interactable myInteractable;
    public TimelineBindingHelper myBindingHelper;
    protected override void VirtualActivate()
    {
        base.VirtualActivate();
        if (myBindingHelper != null)
        {
            if (myInteractable != null)
            {
                // `lastCaller` is read at the moment of activation, so any delay configured on
                // this component lets a later caller replace it.
                myBindingHelper.ReceiveObjectForBinding(myInteractable.lastCaller);
            }
            else
            {
                Debug.LogWarning("No Activator or Interactable assigned to this ActivateBindingHelper", this);
            }
        }
        else
        {
            Debug.LogWarning("No BindingHelper assigned to this ActivateBindingHelper", this);
            if (myInteractable == null)
            {
                Debug.LogWarning("No Activator or Interactable assigned to this ActivateBindingHelper", this);
            }
        }
    }
}

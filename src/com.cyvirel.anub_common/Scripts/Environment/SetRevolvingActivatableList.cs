/*
 * On activation, moves a revolving activatable list either one step on or to a chosen index.
 */
using UnityEngine;

public class SetRevolvingActivatableList : Activatable
{
    [Tooltip("This will move the revolving list by one from where it is")]
    public bool revolveToNext;
    [Tooltip("This will set the revolving list to this index")]
    public int revolveToSpecific;
    public RevolvingActivatableList myRevolvingList;

    protected override void VirtualActivate()
    {
        base.VirtualActivate();

        if (myRevolvingList != null)
        {
            // revolveToNext takes priority, and revolveToSpecific is ignored while it is set.
            if (revolveToNext)
            {
                myRevolvingList.Revolve();
            }
            else
            {
                myRevolvingList.Revolve(revolveToSpecific);
            }
        }
    }
}

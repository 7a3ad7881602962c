/*
 * Forwards its two public calls, under the same names, to the assigned
 * ActivateTimelineWithActivatable, and does nothing for either call when that reference is
 * unassigned.
 */
using UnityEngine;

public class RelayAnimationEvents : MonoBehaviour
{
    public ActivateTimelineWithActivatable myActivateAnimatedActivatable;
    public void ActivateMyActivatables()
	{
        if(myActivateAnimatedActivatable != null)
		{
            myActivateAnimatedActivatable.ActivateMyActivatables();
		}
	}
    public void EndInteraction()
    {
        if (myActivateAnimatedActivatable != null)
        {
            myActivateAnimatedActivatable.EndInteraction();
        }
    }
}

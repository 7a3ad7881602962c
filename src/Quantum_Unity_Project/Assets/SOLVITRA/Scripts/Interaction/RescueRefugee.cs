/*
 * Tells the refugee manager to mark the refugee with the configured ID as rescued on activation.
 */
using UnityEngine;

public class RescueRefugee : Activatable
{
    public RefugeeManager.RefugeeID myRefugeeID;

    protected override void VirtualActivate()
    {
        if (debug)
        {
            Debug.Log("RescueRefugee.Activate()", this);
        }
        Singleton<RefugeeManager>.instance.RescueRefugee(myRefugeeID);

    }
}

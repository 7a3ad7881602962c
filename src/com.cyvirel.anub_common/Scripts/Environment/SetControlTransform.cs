/*
 * On activation, gives the player controller myNewGameObject as its forward reference, after the
 * base activation runs.
 */
using UnityEngine;

public class SetControlTransform : Activatable
{
    public GameObject myNewGameObject;
    public PlayerCharacterController myPC;

    protected override void VirtualActivate()
    {
        base.VirtualActivate();

        if (myPC != null)
        {
            myPC.myForwardTransfom = myNewGameObject;
        }
    }
}

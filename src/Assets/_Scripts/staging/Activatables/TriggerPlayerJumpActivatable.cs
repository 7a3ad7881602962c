/*
 * Starts a player jump with the given force on activation. When no movement component is assigned,
 * the player manager's current one is fetched and kept for later activations.
 */
using UnityEngine;

public class TriggerPlayerJumpActivatable : Activatable
{
    public PlayerMovement_Base myPlayerMovement;
    public float jumpForce;

    protected override void VirtualActivate()
    {
        if (debug)
            Debug.Log("TriggerPlayerJumpActivatable.VirtualActivate()", this);

        if(myPlayerMovement == null)
        {
            myPlayerMovement = Singleton<PlayerManager>.instance.playerMovement;
        }

        if(myPlayerMovement != null)
        {
            myPlayerMovement.PublicStartJump(jumpForce);
        }
    }
}

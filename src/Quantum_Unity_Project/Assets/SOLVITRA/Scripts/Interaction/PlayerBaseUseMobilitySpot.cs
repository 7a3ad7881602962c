/*
 * Makes the current player movement use the assigned mobility spot. The player movement is looked
 * up again on every activation, so a switched character is picked up.
 */
using UnityEngine;

public class PlayerBaseUseMobilitySpot : Activatable
{
    public MobilitySpot mobilitySpot;
    PlayerMovement_Base playerMovement;

    protected override void VirtualActivate()
    {
        if (debug)
        {
            Debug.Log("PlayerUseMobilitySpot.VirtualActivate()", this);
        }

        playerMovement = Singleton<PlayerManager>.instance.playerMovement;

        if (playerMovement)
        {
            playerMovement.ExternalMobilitySpotActivate(mobilitySpot);
        }
    }
}

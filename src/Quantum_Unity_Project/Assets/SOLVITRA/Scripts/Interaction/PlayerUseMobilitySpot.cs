/*
 * Has the player's MobilityAction component use the assigned mobility spot on activation.
 */
using UnityEngine;

public class PlayerUseMobilitySpot : Activatable
{
    public MobilitySpot mobilitySpot;
    MobilityAction mobilityAction;

    protected override void VirtualActivate()
    {
        if (debug)
        {
            Debug.Log("PlayerUseMobilitySpot.VirtualActivate()", this);
        }

        // No need to get the mobility action everytime
        if (mobilityAction == null)
        {
            // The lookup waits until the player manager is initialised with a valid player; until
            // then activation does nothing, and the next activation retries.
            if (Singleton<PlayerManager>.instance_Initialised && Singleton<PlayerManager>.instance.validPlayer)
            {
                mobilityAction = Singleton<PlayerManager>.instance.playerMovement.GetComponent(typeof(MobilityAction)) as MobilityAction;
            }
        }

        if (mobilityAction != null && mobilitySpot != null)
        {
            mobilityAction.PublicUseAbility(mobilitySpot);
        }
    }
}

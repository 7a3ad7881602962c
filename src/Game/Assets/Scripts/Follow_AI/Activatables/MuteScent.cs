/*
 * On activation, finds the player by tag and overrides its scent emitter to no scent for five
 * seconds, with an optional particle burst.
 */
using UnityEngine;

public class MuteScent : Activatable
{
    public ParticleSystem myPS;

    protected override void VirtualActivate()
    {
        if (debug)
        {
            Debug.Log("MuteScent.Activate()", this);
        }

        // The tag lookup runs on every activation, and nothing happens when no object tagged
        // Player exists.
        var playerGO = GameObject.FindGameObjectWithTag("Player");
        if (playerGO != null)
        {
            var playerScentTrigger = playerGO.GetComponentInChildren(typeof(PlayerScentEmitterTrigger)) as PlayerScentEmitterTrigger;
            if (playerScentTrigger != null)
            {
                // ScentObjectType.None with 5f sets the override to no scent for a five-second
                // duration.
                playerScentTrigger.OverrideScentType(ScentManager.ScentObjectType.None, 5f);

                if (myPS != null)
                {
                    // The burst of 100 particles plays only when the player's scent trigger was
                    // found.
                    myPS.Emit(100);
                }
            }
        }
    }
}

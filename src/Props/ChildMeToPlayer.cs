/*
 * Keeps this object parented to the current player movement object. It listens for the player-set
 * event while enabled and reparents through the inherited ChildMeToTarget whenever the player
 * changes.
 */
using UnityEngine;

public class ChildMeToPlayer : ChildMe
{
    public void OnEnable()
    {
        PlayerManager.playerCharacterSet += PlayerManager_playerCharacterSet;

        // The event may have fired before this subscription, so an already initialised player is
        // applied at once.
        if (PlayerManager.instance_Initialised == true)
        {
            PlayerManager_playerCharacterSet(PlayerManager.instance.playerCharacter, PlayerManager.instance.playerMovement);
        }
    }

    /// <summary>
    /// Left empty so the base Start does not parent to the inspector target.
    /// </summary>
    protected override void Start()
    {
    }

    private void PlayerManager_playerCharacterSet(PlayerManager.Character character, PlayerMovement_Base playerMovement)
    {
        if (playerMovement != null)
        {
            target = (playerMovement).transform;
        }
        else
        {
            // With no movement component, this object is unparented to the scene root.
            target = null;
        }

        ChildMeToTarget();
    }

    public void OnDisable()
    {
        PlayerManager.playerCharacterSet -= PlayerManager_playerCharacterSet;
    }
}

/*
 * Moves an object to a destination on activation and can also match its rotation. When the object
 * is the player, the target comes from the player manager and is kept current through the
 * manager's character-set event, because the player object can change.
 */
using UnityEngine;

public class TeleportObject : Activatable
{
    public GameObject objectToTeleport;
    public Transform teleportDestination;
    public bool objectIsPlayer;
    public bool matchRotation;

    /// <summary>
    /// Picks up a player that already exists at enable time; characters set later arrive through
    /// the subscribed event.
    /// </summary>
    protected override void OnEnable()
    {
        if (objectIsPlayer)
        {
            if (Singleton<PlayerManager>.instance_Initialised && Singleton<PlayerManager>.instance.validPlayer)
            {
                objectToTeleport = Singleton<PlayerManager>.instance.player;
            }

            PlayerManager.playerCharacterSet += PlayerManager_playerCharacterSet;
        }
    }

    private void PlayerManager_playerCharacterSet(PlayerManager.Character character, PlayerMovement_Base playerMovement)
    {
        // Replaces any earlier target with the newly set character's movement object.
        objectToTeleport = playerMovement.gameObject;
    }

    protected override void OnDisable()
    {
        if (objectIsPlayer)
        {
            PlayerManager.playerCharacterSet -= PlayerManager_playerCharacterSet;
        }
    }

    protected override void VirtualActivate()
    {
        if (debug)
            Debug.Log("TeleportObject.VirtualActivate()", this);

        // Last fallback for when neither the enable step nor the event supplied a player.
        if(objectIsPlayer && objectToTeleport == null)
        {
            if (Singleton<PlayerManager>.instance_Initialised && Singleton<PlayerManager>.instance.validPlayer)
            {
                objectToTeleport = Singleton<PlayerManager>.instance.player;
            }
        }

        if(objectToTeleport != null)
        {
            if (teleportDestination != null)
            {
                objectToTeleport.transform.position = teleportDestination.position;

                if (matchRotation)
                {
                    objectToTeleport.transform.rotation = teleportDestination.rotation;
                }
            }
            else
            {
                // With no destination assigned, this object's own transform is used as the
                // destination.
                objectToTeleport.transform.position = transform.position;

                if (matchRotation)
                {
                    objectToTeleport.transform.rotation = transform.rotation;
                }
            }
        }
    }
}

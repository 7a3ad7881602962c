/*
 * Moves a transform under a new parent on activation, keeping its world pose unless set to snap to
 * the parent's position or rotation. With updatePlayerTransform set, the target is the current
 * player movement transform, taken when enabled and again whenever the player character changes.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class ReparentTransform : Activatable
{
    public bool updatePlayerTransform = false;
    [FormerlySerializedAs("playerTransform")]
    public Transform transformToReparent;

    public Transform newParent;
    public bool centerOnTransform;
    public bool rotateToTransform;

    protected override void OnEnable()
    {
        if (updatePlayerTransform)
        {
            if (Singleton<PlayerManager>.instance_Initialised && Singleton<PlayerManager>.instance.validPlayer)
            {
                transformToReparent = Singleton<PlayerManager>.instance.playerMovement.transform;
                
            }
            // Subscribed only when updatePlayerTransform is set but removed in OnDisable either
            // way; removing a handler that was never added does nothing.
            PlayerManager.playerCharacterSet += PlayerManager_playerCharacterSet;
        }
    }

    private void PlayerManager_playerCharacterSet(PlayerManager.Character character, PlayerMovement_Base playerMovement)
    {
        if (updatePlayerTransform)
        {
            transformToReparent = playerMovement.transform;
        }
    }

    protected override void OnDisable()
    {
        PlayerManager.playerCharacterSet -= PlayerManager_playerCharacterSet;
    }

    protected override void VirtualActivate()
    {
        base.VirtualActivate();

        if (transformToReparent != null)
        {
            // Passing true keeps the world pose, and a null newParent moves the transform to the
            // scene root.
            transformToReparent.SetParent(newParent, true);

            if (centerOnTransform)
            {
                transformToReparent.position = newParent.position;
            }

            if (rotateToTransform)
            {
                transformToReparent.rotation = newParent.rotation;
            }
        }
    }
}

/*
 * Points a Cinemachine camera's Follow and/or LookAt at the player's transform each time
 * PlayerManager announces a character. On enable it also applies the current character straight
 * away if the manager already exists, which covers a character that was set before this component
 * was enabled.
 */
using UnityEngine;
using Cinemachine;
using Cinemachine.Utility;

public class CinemachineVCamAutoAssignPlayer : MonoBehaviour
{
    public CinemachineVirtualCameraBase cmCamera;
    public bool assignFollow;
    public bool assignLookAt;

    private void OnEnable()
    {
        PlayerManager.playerCharacterSet += PlayerManager_playerCharacterSet;
        if (Singleton<PlayerManager>.instance_Initialised)
        {
            PlayerManager_playerCharacterSet(Singleton<PlayerManager>.instance.playerCharacter, Singleton<PlayerManager>.instance.playerMovement);
        }
    }
    private void OnDisable()
    {
        PlayerManager.playerCharacterSet -= PlayerManager_playerCharacterSet;
    }

    private void PlayerManager_playerCharacterSet(PlayerManager.Character character, PlayerMovement_Base playerMovement)
    {
        if(cmCamera != null)
        {
            // Each flag works on its own, so Follow, LookAt, both or neither are assigned.
            if (assignFollow)
            {
                cmCamera.Follow = playerMovement.transform;
            }
            if (assignLookAt)
            {
                cmCamera.LookAt = playerMovement.transform;
            }
        }
    }
}

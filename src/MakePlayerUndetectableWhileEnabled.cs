/*
 * While enabled, hides the player and makes AI forget player targets. If no player exists yet, it
 * waits for the character-set event and does both then. On disable it unsubscribes and unhides the
 * player.
 */
using UnityEngine;

public class MakePlayerUndetectableWhileEnabled : MonoBehaviour
{
	private PlayerMovement_Base player;

	private void OnEnable()
	{
		// When the manager isn't initialised, a player cached from an earlier enable is reused.
		if(Singleton<PlayerManager>.instance_Initialised)
        {
			player = Singleton<PlayerManager>.instance.playerMovement;
        }
		if (player != null)
		{
			Singleton<AITargetManager>.instance.MakeAIForgetTargetsOfType(AITargetManager.AITargetType.Player);
			player.hidden = true;
		}
		else
		{
			PlayerManager.playerCharacterSet += PlayerManager_playerCharacterSet;
		}
	}

	private void OnDisable()
	{
		// Removing a handler that was never added does nothing, so this is fine whichever branch
		// OnEnable took.
		PlayerManager.playerCharacterSet -= PlayerManager_playerCharacterSet;
		if (player != null)
		{
			player.hidden = false;
		}
	}

	private void PlayerManager_playerCharacterSet(PlayerManager.Character character, PlayerMovement_Base playerMovement)
	{
		player = playerMovement;
		if (player != null)
		{
			Singleton<AITargetManager>.instance.MakeAIForgetTargetsOfType(AITargetManager.AITargetType.Player);
			player.hidden = true;
		}
	}
}

/*
 * In debug mode, keybinds Teleport0 to Teleport9 move a target object to the matching teleport
 * point. By default the target is the current player, and while enabled it follows PlayerManager's
 * character-set event.
 */
using System.Collections.Generic;
using UnityEngine;

public class DebugTeleport : MonoBehaviour
{
	public GameObject objectToTeleport;
	public bool autoAssignPlayerAsObject = true;

	public List<Transform> teleportPoints;

	public void OnEnable()
	{
		if (autoAssignPlayerAsObject)
		{
			if (Singleton<PlayerManager>.instance_Initialised && Singleton<PlayerManager>.instance.validPlayer)
			{
				objectToTeleport = Singleton<PlayerManager>.instance.player;
			}
			PlayerManager.playerCharacterSet += PlayerManager_playerCharacterSet;
		}
	}

	public void OnDisable()
	{
		if(autoAssignPlayerAsObject)
		{
			PlayerManager.playerCharacterSet -= PlayerManager_playerCharacterSet;
		}
	}

	private void PlayerManager_playerCharacterSet(PlayerManager.Character character, PlayerMovement_Base playerMovement)
	{
		objectToTeleport = playerMovement.gameObject;
    }

    private void Update()
	{
		if (Singleton<DebugMode>.instance.active)
		{
			// i runs 0 to 9, building action names "Teleport0" to "Teleport9", so key i maps to
			// teleportPoints[i].
			for (int i = 0; i < 10; i++)
			{
				if (Singleton<KeybindsManager>.instance.GetButtonDown("Teleport" + i.ToString()))
				{
					TeleportTo(i);
				}
			}
		}
	}

	private void TeleportTo(int idx)
	{
		if (objectToTeleport != null)
		{
			// The object is deactivated around the move; an index past the list's end or a null
			// point leaves it in place, but it is still switched off and on.
			objectToTeleport.SetActive(false);
			if (teleportPoints != null && idx < teleportPoints.Count && teleportPoints[idx] != null)
			{
				objectToTeleport.transform.position = teleportPoints[idx].position;
			}
			objectToTeleport.SetActive(true);
		}
	}
}

/*
 * Tries to fire the activatables when the player's collider enters this trigger while the player's
 * scent object currently has the type scentTriggerType.
 */
using UnityEngine;

public class PlayerScentObjectActivator : Activator
{
	public ScentManager.ScentObjectType scentTriggerType = ScentManager.ScentObjectType.Player_Character;

	private Collider playerCollider;
	private void OnTriggerEnter(Collider other)
	{
		// Looked up once, on the first entry after PlayerManager and its playerMovement exist,
		// then reused.
		if(playerCollider == null && Singleton<PlayerManager>.instance != null && Singleton<PlayerManager>.instance.playerMovement != null)
		{
			playerCollider = Singleton<PlayerManager>.instance.player.GetComponent<Collider>();
		}
		if(playerCollider != null && other == playerCollider && Singleton<PlayerManager>.instance.playerMovement.myScentObject.myCurrentType == scentTriggerType)
		{
			TryActivateActivatables();
		}
	}
}

/*
 * Sets or clears the player's forced-sneak flag from forceSneak when activated.
 */
using UnityEngine;

public class ForceSneak : Activatable
{
	public bool forceSneak;

	protected override void VirtualActivate()
	{
		base.VirtualActivate();

		if(Singleton<PlayerManager>.instance != null)
		{
			Singleton<PlayerManager>.instance.playerMovement.forceSneak = forceSneak;
		}
	}
}

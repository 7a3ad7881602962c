/*
 * Tries the activatables at Start, but only when the save manager is initialised and reports no
 * continued game.
 */
using UnityEngine;

public class LevelStartActivator : Activator
{
	private void Start()
	{
		if (Singleton<SaveManager>.instance_Initialised &&
			!Singleton<SaveManager>.instance.continueGame)
		{
			TryActivateActivatables();
		}
	}
}

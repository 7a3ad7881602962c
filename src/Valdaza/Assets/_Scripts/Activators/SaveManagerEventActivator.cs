/*
 * Fires the activatables on the SaveManager checkpoint-reset event selected by activateEvent,
 * subscribing only to that one event while enabled.
 */
using UnityEngine;

public class SaveManagerEventActivator : Activator
{
	public ActivateEvent activateEvent;
	public enum ActivateEvent
	{
		CheckpointResetStarted,
		CheckpointReset,
	}

	void OnEnable()
	{
		if(activateEvent == ActivateEvent.CheckpointReset)
		{
			SaveManager.checkPointReset += SaveManager_checkPointReset;
		}
		if(activateEvent == ActivateEvent.CheckpointResetStarted)
		{
			SaveManager.checkPointResetStarted += SaveManager_checkPointResetStarted;
		}
	}
	void OnDisable()
	{
		// Removes both handlers whatever activateEvent is; removing a handler that was never added
		// leaves a C# event unchanged, so this also covers activateEvent changing while enabled.
		SaveManager.checkPointReset -= SaveManager_checkPointReset;
		SaveManager.checkPointResetStarted -= SaveManager_checkPointResetStarted;
	}

	private void SaveManager_checkPointReset()
	{
		TryActivateActivatables();
	}

	private void SaveManager_checkPointResetStarted()
	{
		TryActivateActivatables();
	}
}

/*
 * Tries to fire the activatables when SaveManager raises the checkpoint-reset event picked by
 * activateEvent, either when a reset starts or when it has happened.
 */
using UnityEngine;

public class SaveEventActivator : Activator
{
	public ActivateEvent activateEvent;
	public enum ActivateEvent
	{
		CheckpointResetStarted,
		CheckpointReset,
	}

	void OnEnable()
	{
		if(activateEvent == ActivateEvent.CheckpointResetStarted)
		{
			SaveManager.checkPointResetStarted += SaveManager_checkPointResetStarted;
		}
		if(activateEvent == ActivateEvent.CheckpointReset)
		{
			SaveManager.checkPointReset += SaveManager_checkPointReset;
		}
	}

	void OnDisable()
	{
		// Unsubscribes from the event chosen in OnEnable, which matches only if activateEvent is
		// unchanged while enabled.
		if(activateEvent == ActivateEvent.CheckpointResetStarted)
		{
			SaveManager.checkPointResetStarted -= SaveManager_checkPointResetStarted;
		}
		if(activateEvent == ActivateEvent.CheckpointReset)
		{
			SaveManager.checkPointReset -= SaveManager_checkPointReset;
		}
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

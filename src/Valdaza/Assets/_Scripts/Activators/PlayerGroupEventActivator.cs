/*
 * Listens to one of PlayerAIGroupManager's static group events, picked by myGroupEvent, and tries
 * to fire the activatables when a matching AI is added to or removed from the group. A null
 * aIInEvent accepts any AI.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerGroupEventActivator : Activator
{
	public PlayerGroupEvent myGroupEvent;
	[Tooltip("Specify an AI that is added/removed from the group.  Leave it blank to activate off of any AI.")]
	public Base_Sense_AI aIInEvent;

	public enum PlayerGroupEvent
	{
		Add,
		Remove
	}

	void Start()
	{
		// Leaves the inherited list non-null after Start even when nothing was assigned in the
		// inspector.
		if(myActivatables == null)
		{
			myActivatables = new List<Activatable>();
		}
	}

	void OnEnable()
	{
		if(myGroupEvent == PlayerGroupEvent.Add)
		{
			PlayerAIGroupManager.characterAddedToGroup += PlayerAIGroupManager_characterAddedToGroup;
		}
		if(myGroupEvent == PlayerGroupEvent.Remove)
		{
			PlayerAIGroupManager.characterRemovedFromGroup += PlayerAIGroupManager_characterRemovedFromGroup;
		}
	}
	void OnDisable()
	{
		// Removes the same handler OnEnable added as long as myGroupEvent is unchanged in between.
		if(myGroupEvent == PlayerGroupEvent.Add)
		{
			PlayerAIGroupManager.characterAddedToGroup -= PlayerAIGroupManager_characterAddedToGroup;
		}
		if(myGroupEvent == PlayerGroupEvent.Remove)
		{
			PlayerAIGroupManager.characterRemovedFromGroup -= PlayerAIGroupManager_characterRemovedFromGroup;
		}
	}

	private void PlayerAIGroupManager_characterAddedToGroup(Base_Sense_AI addedRefugee)
	{
		// A null aIInEvent matches any AI; otherwise only that exact instance does.
		if(aIInEvent == null || aIInEvent == addedRefugee)
		{
			TryActivateActivatables();
		}
	}

	private void PlayerAIGroupManager_characterRemovedFromGroup(Base_Sense_AI removedRefugee)
	{
		if(aIInEvent == null || aIInEvent == removedRefugee)
		{
			TryActivateActivatables();
		}
	}
}

/*
 * A single-use obstacle: interacting deactivates it and sets the level flag "RoomC_LogPilePushed"
 * to true.
 */
using UnityEngine;

public class LogPile : Interactable
{
	protected override void Interacted_Generic(GameObject callerObject, bool secondaryInteract)
	{
		if (debug) { Debug.Log("LogPile.Interacted()", this); }
        gameObject.SetActive(false);

        LevelManager.instance.SetLevelFlag("RoomC_LogPilePushed", true);
    }
}

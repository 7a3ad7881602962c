/*
 * Tracks whether the player is inside this object's trigger and raises static enter and exit
 * events. On activation it activates its linked activatables, disables its colliders, fires an
 * optional trap and turns itself off.
 */
using UnityEngine;

public class AIDestructible : Activatable
{
	public enum DestructibleType
	{
		PlayerVisible = 0,
		PlayerHidden,
		RockThrow,
	}

	public delegate void PlayerEnter(AIDestructible theDestructible);
	public static event PlayerEnter playerEnter;
	public delegate void PlayerExit(AIDestructible theDestructible);
	public static event PlayerExit playerExit;

	public DestructibleType myType;
	public AITarget aiTargetLocation;
	public Activatable[] myActivatables;
	public bool playerPresent = false;
	public Collider[] myColliders;
	public RatTrap trapToTrigger;

	/// <summary>
	/// Clears playerPresent and raises playerExit here, so listeners learn the player has gone
	/// before the colliders below are disabled.
	/// </summary>
	protected override void VirtualActivate()
	{
		foreach (Activatable thisActivatable in myActivatables)
		{
			thisActivatable.Activate();
		}
		if (playerPresent)
		{
			playerPresent = false;
			if (playerExit != null)
				playerExit(this);
		}
		foreach (Collider thisCollider in myColliders)
		{
			thisCollider.enabled = false;
		}
		if (trapToTrigger != null)
			trapToTrigger.Trigger();

		enabled = false;
	}

	private void OnTriggerEnter(Collider other)
	{
		// Only colliders tagged "Player" count; any other collider entering or leaving is ignored.
		if (other.tag == "Player")
		{
			if (debug)
				Debug.Log("Player entered destructible.", this);
			playerPresent = true;
			if (playerEnter != null)
				playerEnter(this);
		}
	}

	private void OnTriggerExit(Collider other)
	{
		if (other.tag == "Player")
		{
			if (debug)
				Debug.Log("Player exited destructible.", this);
			playerPresent = false;
			if (playerExit != null)
				playerExit(this);
		}
	}
}

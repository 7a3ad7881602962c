/*
 * An interactable the player can use only while actively smelling and not scurrying. Whenever
 * Smell broadcasts a new player smell range, it re-evaluates CanBeInteractedWith and tells
 * WorldspaceIconManager to enter or leave the interact range, provided playerInteract is set.
 */
using UnityEngine;

public class ScentMarker : ActivateActivatable
{
	private Smell playerSmell;

	// OnEnable is called when the object becomes enabled and active
	protected override void OnEnable()
	{
		base.OnEnable();
		Smell.setPlayerSmellRange += SetPlayerSmellRange;
	}

	// OnDisable is called when the object becomes disabled or inactive
	protected override void OnDisable()
	{
		base.OnDisable();
		Smell.setPlayerSmellRange -= SetPlayerSmellRange;
	}

	private void SetPlayerSmellRange(float newRange)
	{
		if(playerInteract != null)
		{
			if(CanBeInteractedWith())
			{
				Singleton<WorldspaceIconManager>.instance.EnterInteractRange(this);
			}
			else
			{
				Singleton<WorldspaceIconManager>.instance.LeaveInteractRange(this);
			}
		}
	}

	public override bool CanBeInteractedWith()
	{
		if(playerInteract != null)
		{
			// Fetched on every call rather than cached, so it follows whichever playerInteract is
			// current.
			playerSmell = playerInteract.GetComponent<Smell>();
			return (playerSmell != null && base.CanBeInteractedWith() && playerSmell.activeSmelling && playerInteract.myPlayerMovement.currentMovementMode != PlayerMovement_Enum.MovementMode.Scurrying);
		}
		return false;
	}
}

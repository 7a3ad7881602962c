/*
 * Flips objectToToggle between active and inactive each time it is interacted with.
 */
using UnityEngine;

public class ToggleActive : Interactable
{
	#region Variables
	[Header("Toggle")]
	public GameObject objectToToggle = null;
	#endregion

	protected override void Interacted_Generic(GameObject callerObject, bool secondaryInteract)
	{
		objectToToggle.SetActive(!objectToToggle.activeSelf);
	}
}

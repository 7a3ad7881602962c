/*
 * Interaction toggles the hinge's local rotation between z = 0 and z = 45 degrees. Any non-zero z
 * counts as open and snaps back to zero.
 */
using UnityEngine;

public class OpenChest : Interactable
{
	[Space(10)]
	public Transform hinge;

	protected override void Interacted_Generic(GameObject callerObject, bool secondaryInteract)
	{
		Vector3 newAngle;
		if (hinge.localEulerAngles.z != 0)
		{
			newAngle = Vector3.zero;
			newAngle.z = 0;
			hinge.localEulerAngles = newAngle;
		}
		else
		{
			newAngle = Vector3.zero;
			newAngle.z = 45;
			hinge.localEulerAngles = newAngle;
		}
	}
}

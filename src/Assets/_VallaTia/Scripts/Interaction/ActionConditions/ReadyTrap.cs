/*
 * Arms the assigned rat trap on activation and does nothing when none is assigned.
 */
using UnityEngine;

public class ReadyTrap : Activatable
{
	public RatTrap myTrap;

	protected override void VirtualActivate()
	{
		if (debug)
		{
			Debug.Log("ReadyTrap.Activate()", this);
		}

		if (myTrap != null)
		{
			myTrap.ReadyTrap();
		}
	}

}

/*
 * Changes a slide-crate puzzle node's blocker flag when activated. Depending on the chosen mode it
 * flips the flag, forces it on or forces it off, and then asks the node to update the crates on
 * its neighbouring nodes.
 */
using System;
using UnityEngine;

public class SetSlidePuzzleNodeState : Activatable
{
	public enum Type
	{
		Toggle,
		Blocked,
		Unblocked
	}

	[SerializeField]
	private SetSlidePuzzleNodeState.Type myType = SetSlidePuzzleNodeState.Type.Toggle;

	[SerializeField]
	private SlideCratePuzzleNode puzzleNode;

	protected override void VirtualActivate()
	{
		base.VirtualActivate();

		if (puzzleNode != null)
		{
			switch (myType)
			{
			case SetSlidePuzzleNodeState.Type.Toggle:
				puzzleNode.blocker = !puzzleNode.blocker;
				break;
			case SetSlidePuzzleNodeState.Type.Blocked:
				puzzleNode.blocker = true;
				break;
			case SetSlidePuzzleNodeState.Type.Unblocked:
				puzzleNode.blocker = false;
				break;
			}
			// Runs for every mode, even when the flag already held the forced value.
			puzzleNode.UpdateCratesOnNeighborNodes();
		}
	}
}

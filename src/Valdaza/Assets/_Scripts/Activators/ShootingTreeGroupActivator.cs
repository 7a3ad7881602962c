/*
 * Puzzle check that fires the activatables once every listed ShootingTreeTarget sits at its
 * correctPosition; targets call CheckCombination after each state change.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShootingTreeGroupActivator : Activator
{
	public List<Combination> combination;

	[System.Serializable]
	public class Combination
	{
		public ShootingTreeTarget target;
		public int correctPosition;
		public bool CheckPosition()
		{
			return (target.position == correctPosition);
		}
	}

	public void CheckCombination()
	{
		bool allMatch = true;
		// Checks every entry without stopping early; an empty list counts as a match and fires.
		for(int i = 0; i < combination.Count; i++)
		{
			if(!combination[i].CheckPosition())
			{
				allMatch = false;
			}
		}
		if(allMatch)
		{
			if(debug)
			{
				Debug.Log("<color=blue>Combination correct! Activating activatables.</color>");
			}
			TryActivateActivatables();
		}
	}
}

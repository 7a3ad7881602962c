/*
 * Holds a list of AI hiding spots filled in the inspector and hands out a random unoccupied one.
 * It can skip spots the caller has already tried.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using DarkTonic.MasterAudio;

public class AIHidingSpotPool : MonoBehaviour
{
	public List<AITarget> myHidingSpots;

	private void Start()
	{
		if (myHidingSpots == null)
			myHidingSpots = new List<AITarget>();
	}

	public bool HasUnoccupiedHidingSpots()
	{
		if (myHidingSpots == null)
			myHidingSpots = new List<AITarget>();

		foreach (AITarget thisTarget in myHidingSpots)
		{
			if (!thisTarget.occupied)
				return true;
		}
		return false;
	}

	public AITarget GetRandomUnoccupiedHidingSpot()
	{
		return GetRandomUnoccupiedHidingSpot(new List<AITarget>());
	}
	
	/// <summary>
	/// Filters a copy, so removing ignored and occupied entries never changes myHidingSpots.
	/// Random.Range with int bounds excludes the upper bound, so any remaining index can be picked.
	/// Returns null when nothing is left.
	/// </summary>
	public AITarget GetRandomUnoccupiedHidingSpot(List<AITarget> spotsToIgnore)
	{
		if (myHidingSpots == null)
			myHidingSpots = new List<AITarget>();

		List<AITarget> validTargets = new List<AITarget>(myHidingSpots);
		if (spotsToIgnore != null && spotsToIgnore.Count > 0)
			validTargets.RemoveAll(item => spotsToIgnore.Contains(item));

		if (validTargets.Count > 0)
		{
			validTargets.RemoveAll(item => item.occupied);
			if (validTargets.Count > 0)
				return validTargets[UnityEngine.Random.Range(0, validTargets.Count)];
			return null;
		}
		else
			return null;
	}
}

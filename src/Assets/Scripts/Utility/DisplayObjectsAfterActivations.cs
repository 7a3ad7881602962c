/*
 * Counts activations made while the game is not paused. Once the count reaches minActivations,
 * every further activation turns on each object in the inherited list.
 */
using UnityEngine;

public class DisplayObjectsAfterActivations : ToggleActiveObjects
{
	public int minActivations = 2;
	public int currActivations;

	protected override void VirtualActivate()
	{
		if (!Singleton<PauseManager>.instance.IsPaused())
		{
			if (debug) Debug.Log("ToggleActiveObjects.Activate()", this);
			currActivations++;
			if(currActivations >= minActivations)
			{
				foreach (GameObject obj in myGameObjects)
				{
					obj.SetActive(true);
				}
			}			
		}
	}
}

/*
 * From the context menu, collects the GameObjects of Interactables, MobilitySpots and
 * Base_Sense_AI enemies whose icon position transform is unset. An object is added once for each
 * offending component on it, so it can appear more than once.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[ExecuteInEditMode]
public class FindUnsetIconTransforms : MonoBehaviour
{
	public List<GameObject> unsetObjects;

	[ContextMenu("Find Unset Icon Transforms")]
	public void FindObjects()
	{
		unsetObjects = new List<GameObject>();

		//Find unset in Interactables
		List<Interactable> interactables = FindObjectsOfType<Interactable>().ToList();
		if(interactables != null)
		{
			for(int i = 0; i < interactables.Count; i++)
            {
				if(interactables[i].iconPositionTransform == null)
                {
					unsetObjects.Add(interactables[i].gameObject);
                }
            }
		}

		//Find unset in Mobility Spots
		List<MobilitySpot> mobilitySpots = FindObjectsOfType<MobilitySpot>().ToList();
		if (mobilitySpots != null)
		{
			for (int i = 0; i < mobilitySpots.Count; i++)
			{
				if (mobilitySpots[i].iconPositionTransform == null)
				{
					unsetObjects.Add(mobilitySpots[i].gameObject);
				}
			}
		}

		//Find unset in Enemies and their groups
		List<Base_Sense_AI> enemies = FindObjectsOfType<Base_Sense_AI>().ToList();
		if (enemies != null)
		{
			for (int i = 0; i < enemies.Count; i++)
			{
				// For enemies the field checked is the group icon transform.
				if (enemies[i].groupIconPositionTransform == null)
				{
					unsetObjects.Add(enemies[i].gameObject);
				}
			}
		}
	}
}

/*
 * Throws the first inactive Rock from myRocks, placed at the pile, at the nearest visible AI, or
 * at noAITarget when no AI is visible; if every rock is active, nothing is thrown.
 */
using UnityEngine;
using System.Collections.Generic;

public class RockPile : Interactable
{
	#region Variables
	[Space(10)]
	public float maxDistance = 0f;
	public LayerMask rockHitLayers = default(LayerMask);
	public List<Rock> myRocks = null;
	public GameObject noAITarget = null;
	#endregion
	protected override void Interacted_Generic(GameObject callerObject, bool secondaryInteract)
	{
		BaseAI closestAIInLineOfSight = null;
		float closestAIDistance = Mathf.Infinity;
		BaseAI[] aiArray = FindObjectsOfType<BaseAI>();
		if(debug) Debug.Log("AI count: " + aiArray.Length, this);
		foreach (BaseAI tempAI in aiArray)
		{
			float tempAIDistance = Vector3.Distance(transform.position, tempAI.transform.position);
			RaycastHit hitInfo;
			// An AI counts only if it is nearer to the pile than the best so far and a ray from
			// the caller toward it, limited to maxDistance and rockHitLayers, first hits something
			// on layer 10.
			if (tempAIDistance < closestAIDistance && Physics.Raycast(callerObject.transform.position, tempAI.transform.position - callerObject.transform.position, out hitInfo, maxDistance, rockHitLayers))
			{
				if (debug) Debug.DrawLine(callerObject.transform.position, hitInfo.point, Color.red, 5.0f);
				if (hitInfo.transform.gameObject.layer == 10)
				{
					closestAIInLineOfSight = tempAI;
					closestAIDistance = tempAIDistance;
				}
			}
		}
		if (closestAIInLineOfSight != null)
		{
			if (debug) Debug.Log("Closest AI", closestAIInLineOfSight);
			foreach(Rock tempRock in myRocks)
            {
				// Rocks still in flight are active and are skipped; break stops after one rock is
				// launched.
				if(!tempRock.isActiveAndEnabled)
                {
					tempRock.transform.position = transform.position;
					tempRock.target = closestAIInLineOfSight.transform;
					tempRock.gameObject.SetActive(true);
					break;
                }
            }
		}
		else
		{
			foreach(Rock tempRock in myRocks)
            {
				if(!tempRock.isActiveAndEnabled)
                {
					tempRock.transform.position = transform.position;
					tempRock.target = noAITarget.transform;
					tempRock.gameObject.SetActive(true);
					break;
                }
            }
		}
	}
}

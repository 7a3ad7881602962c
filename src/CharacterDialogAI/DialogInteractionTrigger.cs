/*
 * Reports two characters' AIs to the shared dialog interaction matrix when their dialog trigger
 * colliders overlap.
 */
using UnityEngine;

public class DialogInteractionTrigger : MonoBehaviour
{
	public Base_Smell_AI myAI;

	private void OnEnable()
	{
		if(myAI == null)
		{
			myAI = transform.parent.GetComponent<Base_Smell_AI>();
		}
	}
	private void OnTriggerEnter(Collider other)
	{
		DialogInteractionTrigger dialogTrigger = other.GetComponent<DialogInteractionTrigger>();
		// Only the trigger with the lower instance ID reports, so an overlap that fires on both
		// colliders is reported once.
		if(dialogTrigger != null && dialogTrigger.myAI != null && myAI != null && other.gameObject.GetInstanceID() > this.gameObject.GetInstanceID() && DialogInteractionMatrix.instance != null)
		{
			DialogInteractionMatrix.instance.DialogIntersection(myAI, dialogTrigger.myAI);
		}
	}

}

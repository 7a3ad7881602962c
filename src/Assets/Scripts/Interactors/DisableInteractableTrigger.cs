/*
 * Turns off the Interactable component of any collider entering this trigger, logging the collider
 * and any interactable found.
 */
using UnityEngine;

public class DisableInteractableTrigger : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        Debug.Log("DisableInteractableTrigger.OnTriggerEnter(" + ((other != null) ? other.name : "NULL") + ")", other);
        Interactable interactable = other.GetComponent(typeof(Interactable)) as Interactable;
        if (interactable != null)
        {
            Debug.Log("DisableInteractableTrigger found an interactable.", interactable);
            // Only the component is disabled; the object and its collider stay active.
            interactable.enabled = false;
        }
    }
}

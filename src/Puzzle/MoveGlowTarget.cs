/*
 * One-shot trigger: the first collider with the configured tag enables the linked lerp component
 * and gives it newPoint's position at that moment as its destination.
 */
using UnityEngine;

public class MoveGlowTarget : MonoBehaviour
{
    public LerpToNewPosition myLerpScript;
    public Transform newPoint;
    public string playerTag;
    public bool hasBeenTriggered = false;

    private void OnTriggerEnter(Collider c)
    {
        if (!hasBeenTriggered && c.tag == playerTag && myLerpScript != null)
        {
            myLerpScript.enabled = true;
            myLerpScript.targetPosition = newPoint.position;
            hasBeenTriggered = true;
        }
    }
}

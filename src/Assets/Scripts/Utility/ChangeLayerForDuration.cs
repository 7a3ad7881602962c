/*
 * Moves objectToChange to another layer when activated and, if changeLayerBack is set, returns it
 * to its earlier layer after durationForChange seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class ChangeLayerForDuration : Activatable
{
    [Tooltip("GameObject whose layer you wish to change")]
    public GameObject objectToChange;
    [Tooltip("Index of layer you wish to change to")]
    public int layerToChangeTo;
    [Tooltip("Amount of time before the layer returns to the original")]
    public float durationForChange;
    [Tooltip("Do you want to return to your original layer eventually?")]
    public bool changeLayerBack = true;

    private int originalLayer;
    private Coroutine currentCoroutine;

    protected override void VirtualActivate()
    {
        // The original layer is only captured when no revert is pending, so a repeat activation
        // does not record the temporary layer as the original. The timer does not restart either:
        // with 3 s, activations at 0 s and 2 s both revert at 3 s.
        if (currentCoroutine == null)
        {
            originalLayer = objectToChange.layer;
        }

        objectToChange.layer = layerToChangeTo;

        if (changeLayerBack && currentCoroutine == null)
        {
            currentCoroutine = StartCoroutine(RevertLayer());
        }
    }

    private IEnumerator RevertLayer()
    {
        yield return new WaitForSeconds(durationForChange);

        objectToChange.layer = originalLayer;
        currentCoroutine = null;
    }
}

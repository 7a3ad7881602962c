/*
 * Rotates a transform by a fixed Euler offset over a set time when activated, with one rotation
 * running at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RotateObjectOverTime : Activatable
{
    [SerializeField]
    private Transform objectToRotate;
    [SerializeField]
    private Vector3 rotationAmount;
    [SerializeField]
    private float timeToRotate;

    private Coroutine myCoroutine;

    protected override void VirtualActivate()
    {
        base.VirtualActivate();
        // A rotation already running blocks a new one, and Rotate clears the handle when it ends.
        if (myCoroutine == null)
        {
            myCoroutine = StartCoroutine(Rotate());
        }
    }

    IEnumerator Rotate()
    {
        float timeElapsed = 0.0f;
        Vector3 startRotation = objectToRotate.rotation.eulerAngles;

        while (timeElapsed < timeToRotate)
        {
            timeElapsed += Time.deltaTime;
            // Vector3.Lerp clamps t to 1, so the last frame lands exactly on start plus
            // rotationAmount; e.g. 90 on Y over 2 s gives 45 at 1 s.
            objectToRotate.eulerAngles = Vector3.Lerp(startRotation, startRotation + rotationAmount, (timeElapsed / timeToRotate));
            yield return new WaitForEndOfFrame();
        }

        // Clear it so the rotation can be restarted again if we want.
        myCoroutine = null;
    }
}

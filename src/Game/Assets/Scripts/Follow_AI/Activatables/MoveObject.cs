/*
 * On activation, sets every listed transform to the same local position and, optionally, the same
 * local Euler rotation.
 */
using System.Collections.Generic;
using UnityEngine;

public class MoveObject : Activatable
{
    public List<Transform> myTransforms;
    public Vector3 newPosition;
    public bool setRotation;
    public Vector3 newRotation;

    protected override void VirtualActivate()
    {
        if (debug)
        {
            Debug.Log("MoveObject.Activate()", this);
        }

        // The loop variable hides Component.transform, so the lines below act on the listed
        // transforms and not on this object.
        foreach (Transform transform in myTransforms)
        {
            // Local values are relative to each transform's parent, so objects under different
            // parents end up at different world positions.
            transform.localPosition = newPosition;

            if (setRotation)
            {
                transform.localEulerAngles = newRotation;
            }
        }
    }
}

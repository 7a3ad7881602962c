/*
 * Sets the local Euler rotation of every listed transform to the same fixed angles on activation,
 * replacing their current rotation rather than adding to it.
 */
using System.Collections.Generic;
using UnityEngine;

public class RotateObject : Activatable
{
    public List<Transform> myTransforms;
    public Vector3 newRotation;

    protected override void VirtualActivate()
    {
        if (debug)
        {
            Debug.Log("RotateObject.Activate()", this);
        }
        foreach (Transform part in myTransforms)
        {
            part.localEulerAngles = newRotation;
        }
    }
}

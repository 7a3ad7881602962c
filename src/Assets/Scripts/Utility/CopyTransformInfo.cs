/*
 * Copies chosen world-space position and rotation axes from one transform to another when
 * activated.
 */
using UnityEngine;

public class CopyTransformInfo : Activatable
{
    public Transform sourceTransform;
    public Transform destinationTransform;

    public bool copyPositionX;
    public bool copyPositionY;
    public bool copyPositionZ;
    public bool copyRotationX;
    public bool copyRotationY;
    public bool copyRotationZ;

    protected override void VirtualActivate()
    {
        if (debug) Debug.Log("MoveObjectToTransform.Activate()", this);

        // Both transforms must be set or nothing changes. Axes that are not flagged keep the
        // destination's values; e.g. source (1, 2, 3) and destination (4, 5, 6) with X and Z
        // flagged gives (1, 5, 3).
        if (sourceTransform != null && destinationTransform != null)
        {
            Vector3 sourcePosition = sourceTransform.position;
            Vector3 destinationPosition = destinationTransform.position;

            if (copyPositionX)
            {
                destinationPosition.x = sourcePosition.x;
            }
            if (copyPositionY)
            {
                destinationPosition.y = sourcePosition.y;
            }
            if (copyPositionZ)
            {
                destinationPosition.z = sourcePosition.z;
            }

            destinationTransform.position = destinationPosition;

            // The same locals now hold Euler angles in degrees. Rotation axes are copied one at a
            // time, so taking some axes from each transform builds a new combined rotation.
            sourcePosition = sourceTransform.eulerAngles;
            destinationPosition = destinationTransform.eulerAngles;

            if (copyRotationX)
            {
                destinationPosition.x = sourcePosition.x;
            }
            if (copyRotationY)
            {
                destinationPosition.y = sourcePosition.y;
            }
            if (copyRotationZ)
            {
                destinationPosition.z = sourcePosition.z;
            }

            destinationTransform.eulerAngles = destinationPosition;
        }
    }
}

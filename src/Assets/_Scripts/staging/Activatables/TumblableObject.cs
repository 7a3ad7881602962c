/*
 * Works out which face of a tumbling box points up and enables the side triggers around that face.
 * While a side trigger is active it drives the movement, and the face is checked again every
 * frame. After release, one last check runs once the body has nearly stopped.
 */
using UnityEngine;

public class TumblableObject : MonoBehaviour
{
    public TumblableObjectTrigger currentActiveSide;

    [SerializeField] TumblableObjectTrigger sideA;
    [SerializeField] TumblableObjectTrigger sideB;
    [SerializeField] TumblableObjectTrigger sideC;
    [SerializeField] TumblableObjectTrigger sideD;
    [SerializeField] TumblableObjectTrigger sideE;
    [SerializeField] TumblableObjectTrigger sideF;

    [SerializeField] Rigidbody myRigidbody;

    private TumblableObjectTrigger sideUp;
    private TumblableObjectTrigger newTrigger;

    float yAngle;
    float xAngle;
    float zAngle;

    /// <summary>
    /// Set while a side is active, so that one final orientation check happens after release.
    /// </summary>
    bool updateAfterDisconnect;

    void Update()
    {
        if(currentActiveSide != null)
        {
            currentActiveSide.CalculateMovement();
            SetTriggersBasedOnOrientation();
            updateAfterDisconnect = true;
        }
        else
        {
            if (updateAfterDisconnect)
            {
                // A squared speed below 0.1 means a speed under about 0.32 units per second.
                if (myRigidbody.velocity.sqrMagnitude < 0.1f)
                {
                    SetTriggersBasedOnOrientation();
                    updateAfterDisconnect = false;
                }
            }
        }
    }

    /// <summary>
    /// Each angle is measured between a local axis and world up, ranging from 0 to 180.
    /// </summary>
    void SetTriggersBasedOnOrientation()
    {
        yAngle = Vector3.Angle(transform.up, Vector3.up);
        xAngle = Vector3.Angle(transform.right, Vector3.up);
        zAngle = Vector3.Angle(transform.forward, Vector3.up);

        newTrigger = GetSideUp();

        if(sideUp != newTrigger)
        {
            sideUp = newTrigger;
            UpdateTriggers();
            return;
        }
    }

    /// <summary>
    /// The forward axis is checked first, then right, then up. Forward at 20 degrees gives A and at
    /// 160 gives B. When every axis lies between 45 and 135 degrees, no side is returned.
    /// </summary>
    TumblableObjectTrigger GetSideUp()
    {
        if(zAngle >= 0 && zAngle < 45)
        {
            return sideA;
        }
        if (zAngle > 135)
        {
            return sideB;
        }

        if (xAngle > 135)
        {
            return sideC;
        }

        if (xAngle >= 0 && xAngle < 45)
        {
            return sideD;
        }

         
        if (yAngle >= 0 && yAngle < 45)
        {
            return sideE;
        }

        if (yAngle > 135)
        {
            return sideF;
        }

        return null;
    }

    /// <summary>
    /// Disables the pair of sides on the upward axis and enables the other four; when no side is
    /// up, all six are enabled.
    /// </summary>
    void UpdateTriggers()
    {
        sideA.gameObject.SetActive(sideUp != sideA && sideUp != sideB);
        sideB.gameObject.SetActive(sideUp != sideA && sideUp != sideB);
        sideC.gameObject.SetActive(sideUp != sideC && sideUp != sideD);
        sideD.gameObject.SetActive(sideUp != sideC && sideUp != sideD);
        sideE.gameObject.SetActive(sideUp != sideE && sideUp != sideF);
        sideF.gameObject.SetActive(sideUp != sideE && sideUp != sideF);
    }
}

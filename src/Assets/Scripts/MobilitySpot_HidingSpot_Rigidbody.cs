/*
 * Hiding spot on a movable physics object. It can be used only while its rigidbody is asleep, and
 * activation either freezes or releases the body depending on the stage.
 */
using UnityEngine;
using Cinemachine;

public class MobilitySpot_HidingSpot_Rigidbody : MobilitySpot_HidingSpot
{
    public Rigidbody myRigidbody;

    public override void Activate()
    {
        Debug.Log("MobilitySpot_HidingSpot_Rigidbody.Activate()");
        base.Activate();
        if (myRigidbody != null)
        {            
            // currentStage is read after base.Activate, so the check sees the value the base left.
            // Stage 0 freezes all axes; any other stage clears the constraints.
            if(currentStage == 0)
            {
                myRigidbody.constraints = RigidbodyConstraints.FreezeAll;
            }
            else
            {
                myRigidbody.constraints = RigidbodyConstraints.None;
            }            
        }
    }

    void Update()
    {
        if (myRigidbody != null)
        {
            // Polled every frame, so any readiness set elsewhere is overwritten while a rigidbody
            // is assigned.
            readyForUse = myRigidbody.IsSleeping();
        }
    }
}

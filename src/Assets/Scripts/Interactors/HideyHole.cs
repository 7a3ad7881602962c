/*
 * SqueezableWall variant that also switches the camera style and enables the end object's collider
 * after an interaction. Start makes sure a collider exists and enables it only on exit points.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HideyHole : SqueezableWall
{
    public SwitchCameraStyle cameraSwitcher;
    public bool isExitPoint;

    public Collider myCollider;

    protected override void Start()
    {
        base.Start();

        if(myCollider == null)
        {
            myCollider = GetComponent<Collider>();
            if(myCollider == null)
            {
                // The fallback capsule spans local heights 0 to 1.2, from center 0.6 and height
                // 1.2, with radius 0.4.
                myCollider = gameObject.AddComponent<CapsuleCollider>();

                ((CapsuleCollider)myCollider).center = new Vector3(0, .6f, 0);
                ((CapsuleCollider)myCollider).radius = 0.4f;
                ((CapsuleCollider)myCollider).height = 1.2f;
            }
        }

        myCollider.enabled = this.isExitPoint;
    }

    protected override void Interacted_Generic(GameObject callerObject, bool secondaryInteract)
    {
        base.Interacted_Generic(callerObject, secondaryInteract);

        // Code purposefuly after to allow to be removed by child class
        if(interact != null)
        { 
            if(cameraSwitcher != null)
            {
                if(isExitPoint)
                {
                    // Exit points switch to the First style and other points to ThirdFree.
                    cameraSwitcher.SwitchStyleTo(SwitchCameraStyle.CameraStyle.First);
                }
                else
                {
                    cameraSwitcher.SwitchStyleTo(SwitchCameraStyle.CameraStyle.ThirdFree);
                }
            }

            // Allow exit
            this.EndObject.GetComponent<Collider>().enabled = true;
        }
    }

    /// <summary>
    /// Only waits for the delay and does nothing after it.
    /// </summary>
    protected override IEnumerator SetSqueezeInfo(float delay)
    {
        yield return new WaitForSeconds(delay);
    }
}

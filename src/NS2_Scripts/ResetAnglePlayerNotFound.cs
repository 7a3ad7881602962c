/*
 * Tracks whether the player is inside this trigger. The hinge spring is enabled only while the
 * player is absent. A linked wall is hidden while a Refugee-tagged collider is inside. A coroutine
 * can step the object's local z angle back toward the angle captured at Start. Angles are
 * normalised to the -180..180 range so that comparisons work across the 0/360 wrap.
 */
using UnityEngine;
using System.Collections;

public class ResetAnglePlayerNotFound : MonoBehaviour
{

    //The wall to open
    public GameObject buddyWall;
    public GameObject angledObject;
    public Rigidbody angledBody;
    public HingeJoint theHingeJoint;
    public float defaultAngle;

    public float checkAngleOffset = 0.5f;
    public float addOffset = 0.25f;
    public bool playerPresent;
    public bool resetting;
    void Start()
    {
        if (angledObject != null)
        {
            // localEulerAngles reports 0..360, so, for example, 350 becomes -10 and compares
            // correctly with small negative tilts.
            defaultAngle = angledObject.transform.localEulerAngles.z;
            if(defaultAngle > 180)
            {
                defaultAngle -= 360;
            }
            angledBody = angledObject.GetComponent<Rigidbody>();
        }
    }

    void Update()
    {
        if (theHingeJoint != null)
        {
            // The spring is switched every frame, so the hinge only pulls back while no player is
            // present.
            theHingeJoint.useSpring = !playerPresent;
        }
    }

    /// <summary>
    /// angledObject must be set, because it is used without a check. Gravity is turned off while
    /// stepping so physics doesn't fight the manual rotation.
    /// </summary>
    IEnumerator RestObjectAngle()
	{
        resetting = true;
        if (angledBody != null)
        {
            angledBody.useGravity = false;
        }
        Vector3 currentAngles = angledObject.transform.localEulerAngles;
        float currentAngle = angledObject.transform.localEulerAngles.z;
        if (currentAngle > 180)
        {
            currentAngle -= 360;
        }
        float desiredAngle = defaultAngle;
        // Moves addOffset degrees every 0.1 s until the angle is within checkAngleOffset. Example:
        // from 10 toward 0 with the defaults, 38 steps stop at 0.5, which takes about 3.8 s.
        // addOffset must stay below twice checkAngleOffset, or a step can jump over the window.
        while (currentAngle > (desiredAngle+ checkAngleOffset) || currentAngle < (desiredAngle- checkAngleOffset))
        {
            if (currentAngle > desiredAngle)
            {
                currentAngle -= addOffset;
            }
            else
            {
                currentAngle += addOffset;
            }
            currentAngles.z = currentAngle;
            angledObject.transform.localEulerAngles = currentAngles;

            yield return new WaitForSeconds(0.1f);
        }

        if (angledBody != null)
        {
            angledBody.useGravity = true;
        }
        yield return new WaitForEndOfFrame();
        resetting = false;
    }


    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            playerPresent = true;
            // Hands control back to physics as soon as the player enters during a reset.
            if (resetting)
            {
				StopCoroutine(RestObjectAngle());
                if (angledBody != null)
                {
                    angledBody.useGravity = true;
                }
                resetting = false;
            }
        }

        if (other.tag == "Refugee" && buddyWall != null)
        {
            buddyWall.SetActive(false);
               
        }

    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {
            playerPresent = false;
        }

        
        if (other.tag == "Refugee" && buddyWall != null)
        {
            buddyWall.SetActive(true);
        }
    }
}

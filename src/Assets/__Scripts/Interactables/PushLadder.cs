/*
 * A ladder that topples once. Interaction toggles the active state of each object in toggleObjects
 * and starts a fall. FixedUpdate then rotates the rigidbody about its local X axis a little each
 * step until the total reaches fallenRotation.x. At that point it snaps to fallenRotation, plays
 * fallenSound and deactivates this GameObject. fallen stops a second interaction from restarting
 * the fall.
 */
using UnityEngine;
using System.Collections.Generic; // For List<> type
using DarkTonic.MasterAudio;

public class PushLadder : Interactable
{
    [Space(10)]
    public Transform rotateTransform;
    public Vector3 raisedRotation;
    public Vector3 fallenRotation;
    public Rigidbody ladderRB;
    public float fallSpeedMultiplier = 1f;
    public List<GameObject> toggleObjects;
    [SoundGroup]
    public string fallenSound;
    bool fallen = false;

    bool falling;
    /// <summary>
    /// Degrees still to rotate, counted down each physics step from the absolute value of
    /// fallenRotation.x.
    /// </summary>
    float rotationAmount;

    protected override void Interacted_Generic(GameObject callerObject, bool secondaryInteract)
    {
        if (debug) { Debug.Log("PushLadder.Interacted()", this); }

        if (!fallen)
        {
            MasterAudio.PlaySound3DAtTransformAndForget(genericSound, transform);
            Fall();
        }
    }

    void Raise()
    {
        if (rotateTransform != null)
        {
            rotateTransform.eulerAngles = raisedRotation;
        }
        if (toggleObjects != null)
        {
            foreach (GameObject obj in toggleObjects)
            {
                if (obj != null)
                {
                    obj.SetActive(!obj.activeSelf);
                }
            }
        }
        fallen = false;
    }

    void Fall()
    {
        if (toggleObjects != null)
        {
            foreach (GameObject obj in toggleObjects)
            {
                if (obj != null)
                {
                    obj.SetActive(!obj.activeSelf);
                }
            }
        }

        rotationAmount = Mathf.Abs(fallenRotation.x);
        falling = true;
        fallen = true;
    }

    void FixedUpdate()
    {
        if (falling)
        {
            // Inside FixedUpdate, Time.deltaTime is the fixed step. For example, fallenRotation.x
            // 90, multiplier 1 and a 0.02 step rotate 1.8 degrees per step, so the fall takes
            // about 50 steps, or one second. The count uses the absolute value, but the rotation
            // keeps the sign of x.
            rotationAmount -= Mathf.Abs(Time.deltaTime * fallenRotation.x * fallSpeedMultiplier);
            if (rotationAmount > 0)
            {
                Quaternion newRot = Quaternion.Euler(fallenRotation.x * Time.deltaTime * fallSpeedMultiplier, 0, 0);
                ladderRB.MoveRotation(ladderRB.rotation * newRot);
            }
            else
            {
                // The last partial step is replaced by an absolute rotation to fallenRotation.
                ladderRB.MoveRotation(Quaternion.Euler(fallenRotation));
                falling = false;
                MasterAudio.PlaySound3DAtTransformAndForget(fallenSound, transform);
                gameObject.SetActive(false);
            }
        }

    }
}

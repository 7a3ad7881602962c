/*
 * Zipline spot that drives a Cinemachine dolly cart. Activation marks the line busy and turns on
 * helper objects, and StartZipping ramps the cart's speed up to speed. Deactivate and ResetCart
 * return the line and the cart to their starting state. Public methods play the start, loop and
 * end sounds through MasterAudio. A checkpoint reset stops any running ramp, deactivates the line
 * and puts the cart back at startValue.
 */
using UnityEngine;
using System.Collections;
using Cinemachine;
using DarkTonic.MasterAudio;

public class MobilitySpot_Zipline : MobilitySpot 
{
    public float speed;
    public float acceleration;
    public GameObject[] activateObjects;
    public float startValue;
    public CinemachineDollyCart myCart;
    public PlayerMovement_Base player;
    public Transform endPoint;
    public bool rollingExit;

    [SoundGroup]
    public string ziplineEnteredSound;
    [SoundGroup]
    public string ziplineExitedSound;
    [SoundGroup]
    public string ziplineInUseSound;

    /// <summary>
    /// The checkpoint subscription follows the enabled state, so disabled ziplines are not reset.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        SaveManager.checkPointResetStarted += SaveManager_checkPointResetStarted;
    }
    protected override void OnDisable()
    {
        base.OnDisable();
        SaveManager.checkPointResetStarted -= SaveManager_checkPointResetStarted;
    }
    void SaveManager_checkPointResetStarted()
    {
        // Coroutines are stopped first, so a ramp or delayed reset still in progress cannot move
        // the cart after it has been put back.
        StopAllCoroutines();
        Deactivate();
        ResetCart();
    }

    // Use this for initialization
    public void Start() {

        if (myCart != null)
        {
            // Records the cart's position at Start as the reset point. When a cart is assigned,
            // this overwrites any startValue set in the inspector.
            startValue = myCart.m_Position;
        }
    }

    public void PlayZipStartAudio()
    {
        if(MasterAudio.Instance != null)
        {
            MasterAudio.PlaySound3DAtTransformAndForget(ziplineEnteredSound, transform);
        }

        // Fills in player from PlayerManager if it is not assigned.
        if(player == null)
        {
            player = PlayerManager.instance.playerMovement;
        }
    }

    public void PlayZippingAudio()
    {
        if (MasterAudio.Instance != null)
        {
            // Starts the loop only when the group is not already playing, so repeated calls do not
            // stack copies.
            if (!MasterAudio.IsSoundGroupPlaying(ziplineInUseSound))
            {
                MasterAudio.PlaySound3DAtTransformAndForget(ziplineInUseSound, transform);
            }
        }
    }

    public void PlayZipEndAudio()
    {
        if (MasterAudio.Instance != null)
        {
            if (MasterAudio.IsSoundGroupPlaying(ziplineInUseSound))
            {
                // The loop on this transform is stopped before the exit sound, so the two do not
                // overlap.
                MasterAudio.StopSoundGroupOfTransform(transform, ziplineInUseSound);
            }
            MasterAudio.PlaySound3DAtTransformAndForget(ziplineExitedSound, transform);
        }
    }

    public override void Activate()
    {
        base.Activate();
        readyForUse = false;

        if (activateObjects != null)
        {
            foreach (GameObject gObject in activateObjects)
            {
                if (gObject != null)
                {
                    gObject.SetActive(true);
                }
            }
        }
    }

    public void Deactivate()
    {
        readyForUse = true;

        if (activateObjects != null)
        {
            foreach (GameObject gObject in activateObjects)
            {
                if (gObject != null)
                {
                    gObject.SetActive(false);
                }
            }
        }
    }

    public void StartZipping()
    {
        StartCoroutine(MoveCart());
    }

    public IEnumerator MoveCart()
    {
        if (myCart != null)
        {

            // Adds acceleration times deltaTime each frame until the speed is within 0.2 of the
            // target, then snaps to the target. For example, speed 10 with acceleration 5 ramps up
            // from 0 in about 1.96 s. A cart already at or above speed minus 0.2 goes straight to
            // the snap, which also brings a faster cart down to speed.
            while(myCart.m_Speed < speed - 0.2f)
            {            
                myCart.m_Speed += Time.deltaTime * acceleration;
                yield return new WaitForEndOfFrame();
            }
            
            myCart.m_Speed = speed;
        }
        else
        {
            yield return new WaitForEndOfFrame();
        }
    }

    public void ResetCart()
    {
        if(myCart != null)
        {
            myCart.m_Speed = 0;
            myCart.m_Position = startValue;
        }
    }

    public void DelayedResetCart(float delayTime)
    {
        // Negative delays are clamped to zero before waiting.
        StartCoroutine(ResetCartDelay(Mathf.Max(delayTime, 0)));
    }

    public IEnumerator ResetCartDelay(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        ResetCart();
    }

    public Vector3 GetVelocity()
    {
        Vector3 velocity = Vector3.zero;
        if (myCart != null)
        {
            // The velocity is the cart's forward direction scaled by its current speed. For
            // example, forward (0,0,1) at speed 4 gives (0,0,4). With no cart, it is zero.
            velocity = myCart.transform.forward;
            velocity *= myCart.m_Speed;
        }
        return velocity;
    }
}

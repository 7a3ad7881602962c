/*
 * Lets the player tilt an oil canister to pour oil into a reservoir. Interacted_Generic starts the
 * interaction: it sets isBeingInteracted and points the Cinemachine camera at the reservoir's own
 * follow and look-at points. While that flag is set and the game is not paused, each frame rotates
 * the canister and then fills the reservoir based on the canister's angle. The stop key and a full
 * reservoir both invoke OnInteractionEnd, whose ResetCam listener clears the flag and hands the
 * camera back to the caller saved at the start.
 */
using Cinemachine;
using UnityEngine;
using UnityEngine.Events;

public class OilReservoir : Interactable
{
    [Header("Oil Reservoir")]
    public UnityEvent OnReservoirFull;
    public UnityEvent OnInteractionStart;
    public UnityEvent OnInteractionEnd;
    public bool isBeingInteracted = false;
    //Moving
    [Header("Keys")]
    public string vecticalMovement = "MoveVertical";
    public string stopInteracting = "MobilityAction";

    //Vars
    public float oilFlow;
    public float oilNeeded;
    public float oilContained;
    public float oilEmissionRate;
    public float noiseModifier, canisterSpeed;

    public float debugAngle;

    //Angles
    [Header("Angles")]
    public float a1;
    public float a2, a3;
    public float a4;

    [Header("Dependencies")]
    public Transform oilCanister;
    public OilLevel oilLevel;

    /// <summary>
    /// Degrees between the reservoir's forward and the canister's forward, signed around the
    /// canister's right axis, so tilting one way gives positive values and the other way negative.
    /// </summary>
    public float OilCanisterAngle
    {
        get
        {
            return Vector3.SignedAngle(transform.forward, oilCanister.forward, oilCanister.right);
        }
    }

    [Header("Camera")]
    public CinemachineStateDrivenCamera CMCam;
    public Transform CMFPoint, CMLookAt;
    Transform player;

    protected override void Start()
    {
        base.Start();

        // Registered here so that ending the interaction, whether by key or by filling, also
        // restores the camera.
        OnInteractionEnd.AddListener(ResetCam);

        //Turn off particles at the beginning
        GetComponent<ParticleSystem>().emissionRate = 0f;
    }

    void Update()
    {
        Gameplay();
    }

    void Gameplay()
    {
        if (isBeingInteracted && !PauseManager.instance.IsPaused())
        {
            MoveCanister();
            FillReservoir();

            if (KeybindsManager.instance.GetButtonDown(stopInteracting))
            {
                OnInteractionEnd.Invoke();
            }
        }
    }

    void MoveCanister()
    {
        Vector3 rotation = Vector3.zero;
        // Rotation is applied per frame and is not scaled by Time.deltaTime. With an axis value of
        // 1 and canisterSpeed 2, the canister turns 2 degrees each frame, plus a sine wobble of up
        // to noiseModifier degrees.
        rotation.x += Mathf.Sin(Time.timeSinceLevelLoad * 10) * noiseModifier;

        rotation.x += KeybindsManager.instance.GetAxisValue(vecticalMovement) * canisterSpeed;

        oilCanister.transform.Rotate(rotation);
    }

    /// <summary>
    /// Angle based
    /// </summary>
    void FillReservoir()
    {
        //Update oil level
        oilLevel.SetValue(oilContained / oilNeeded);

        debugAngle = OilCanisterAngle;

        // The bands assume a1 ≥ a2 ≥ a3 ≥ a4. Outside a4..a1 nothing pours, between a3 and a2 oil
        // pours at the full rate, and in the two bands beyond that at half rate. With 60, 30, -30
        // and -60, an angle of 45 adds oilFlow * 0.5 per second.
        if(debugAngle > a1 || debugAngle < a4)
        {
            GetComponent<ParticleSystem>().emissionRate = 0f;
        }
        else if((debugAngle <= a1 && debugAngle > a2) || (debugAngle < a3 && debugAngle >= a4))
        {
            GetComponent<ParticleSystem>().gameObject.SetActive(true);
            GetComponent<ParticleSystem>().emissionRate = oilEmissionRate * 0.5f;
            oilContained += oilFlow * 0.5f * Time.deltaTime;
        }
        else if (debugAngle <= a2 && debugAngle >= a3)
        {
            GetComponent<ParticleSystem>().emissionRate = oilEmissionRate;
            oilContained += oilFlow * Time.deltaTime;
        }
        else
        {
            GetComponent<ParticleSystem>().emissionRate = 0f;
        }

        // Ending first clears isBeingInteracted, so Gameplay stops calling this and the full event
        // is not raised again on the next frame.
        if (oilContained >= oilNeeded)
        {
            OnInteractionEnd.Invoke();
            OnReservoirFull.Invoke();
        }
    }

    protected override void Interacted_Generic(GameObject callerObject, bool secondaryInteract)
    {
        Debug.Log("Interacted with " + this);

        isBeingInteracted = true;
        OnInteractionStart.Invoke();

        player = callerObject.transform;
        CMCam.Follow = CMFPoint;
        CMCam.LookAt = CMLookAt;
    }

    void ResetCam()
    {
        isBeingInteracted = false;
        CMCam.Follow = player;
        CMCam.LookAt = player;
    }

    public override void EndInteract()
    {
        Debug.Log("EndInteration with " + this);
    }
}

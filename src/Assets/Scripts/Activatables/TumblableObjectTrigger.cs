/*
 * Lets the player grab one side of a pushable object and push or pull it along that side's forward
 * axis. Each activation toggles the connection: ConnectPlayer eases the player into place,
 * disables player controls and frees the Rigidbody, and DisconnectPlayer undoes these steps.
 * myTumblableObject.currentActiveSide is shared by all sides of the object and names the side in
 * use. While connected, each call to CalculateMovement moves the object from the vertical move
 * axis and keeps the player snapped behind it. It disconnects if the object starts tumbling or the
 * player leaves the ground.
 */
using System.Collections;
using System.Collections.Generic;
using Cinemachine.Utility;
using UnityEngine;
using DarkTonic.MasterAudio;

public class TumblableObjectTrigger : Activatable
{

    public TumblableObject myTumblableObject;

    public GameObject objectToMove;

    public Rigidbody myRB;

    /// <summary>
    /// Constraints applied to the Rigidbody while the player is connected; the previous ones are
    /// restored on disconnect.
    /// </summary>
    public RigidbodyConstraints movingRBConstraints;

    public Vector3 playerAlignment;

    public bool pushOnly;

    [SoundGroup]
    public string pushSound;

    public List<RotateAroundAxis> rotaters;
    /// <summary>
    /// Multiplied by the push input to give each rotater's speed, e.g. input 0.5 with modifier 40
    /// gives speed 20.
    /// </summary>
    public float rotaterSpeedModifier;

    public List<Activatable> connectActivatables;
    public List<Activatable> disconnectActivatables;
    
    protected float forwardAmount;

    PlayerAnimation_Base theAnimation;

    Vector3 movePosition;

    bool prevKinematic;
    RigidbodyConstraints prevRBConstraints;

    /// <summary>
    /// Thresholds are squared speeds: 1 allows up to 1 unit per second and 4 up to 2 radians per
    /// second before the player is disconnected.
    /// </summary>
    public float maxVelocitySqrd = 1f;
    public float maxAngularVelocitySqrd = 4f;

    public LayerMask validityCheckMask;
    Ray validityCheckRay;
    /// <summary>
    /// One-element buffer so the backward sphere cast does not allocate; only the first hit is
    /// stored.
    /// </summary>
    RaycastHit[] validityCheckHits = new RaycastHit[1];

    protected Interactable activator;

    protected override void OnEnable()
    {
        SaveManager.checkPointResetStarted += SaveManager_checkPointResetStarted;
        // Caches the Interactable on this object so its interaction icon can be hidden while
        // connected.
        if (null == activator)
            activator = GetComponent<Interactable>();
    }

    protected override void OnDisable()
    {
        SaveManager.checkPointResetStarted -= SaveManager_checkPointResetStarted;
        // Disabling the active side releases the player, so controls are not left disabled.
        if (this == myTumblableObject.currentActiveSide)
            DisconnectPlayer();
    }

    protected virtual void SaveManager_checkPointResetStarted()
    {
        if (this == myTumblableObject.currentActiveSide)
            DisconnectPlayer();
    }

    protected override void VirtualActivate()
    {
        // The player animation is looked up on the first activation and kept afterwards.
        if(null == theAnimation && null != Singleton<PlayerManager>.instance)
        {
            theAnimation = Singleton<PlayerManager>.instance.playerMovement.myPlayerAnimation;
        }

        // Any side being active, this one or another, turns this activation into a disconnect.
        if(null == myTumblableObject.currentActiveSide)
        {
            ConnectPlayer();
        }
        else
        {
            DisconnectPlayer();
        }
    }

    Coroutine alignmentCoroutine;

    public void CalculateMovement()
    {
        // Input is ignored while the player is still being eased into place by
        // AlignPlayerOverTime.
        if(null == alignmentCoroutine)
        {
            forwardAmount = Singleton<KeybindsManager>.instance.GetAxisValue("MoveVertical");

            if(pushOnly)
            {
                // Push-only sides discard negative input, so the object cannot be pulled.
                forwardAmount = Mathf.Max(forwardAmount, 0);
            }

            if(MovementValid())
            {
                if(null != theAnimation)
                {
                    theAnimation.externalForward = forwardAmount;
                }

                // Moves forwardAmount units per second along this side's forward; e.g. full input
                // at 60 fps moves about 0.017 units per frame.
                movePosition = transform.forward * forwardAmount * Time.deltaTime;

                objectToMove.transform.position += movePosition;

                AlignPlayer();

                // The push sound starts only if it is not already playing, with its volume scaled
                // by input strength.
                if(null != MasterAudio.Instance && Mathf.Abs(forwardAmount) > 0 && !MasterAudio.IsSoundGroupPlaying(pushSound))
                {
                    MasterAudio.PlaySound3DFollowTransform(pushSound, transform, Mathf.Abs(forwardAmount));
                }

                if(null != rotaters)
                {
                    foreach(RotateAroundAxis rAA in rotaters)
                    {
                        rAA.speed = forwardAmount * rotaterSpeedModifier;
                    }
                }
            }
            else
            {
                // Invalid or too-small input stops the push animation, the sound and the rotaters,
                // but the player stays connected.
                if(null != theAnimation)
                {
                    theAnimation.externalForward = 0;
                }

                if(null != MasterAudio.Instance && MasterAudio.IsSoundGroupPlaying(pushSound))
                {
                    MasterAudio.StopSoundGroupOfTransform(transform, pushSound);
                }

                if(null != rotaters)
                {
                    foreach(RotateAroundAxis rAA in rotaters)
                    {
                        rAA.speed = 0;
                    }
                }
            }

            //Then, after both player and object are positioned, if Rigidbody Angular Speed/Velocity are above a EXPORTED speed/velocity, then disconenct from the object.
            if(null != myRB)
            {                
                // Runs after moving, whether or not the move was valid, so a tumbling object or an
                // airborne player ends the connection.
                if(myRB.angularVelocity.sqrMagnitude > maxAngularVelocitySqrd || myRB.velocity.sqrMagnitude > maxVelocitySqrd || !Singleton<PlayerManager>.instance.playerMovement.isGrounded)
                {
                    if(null != MasterAudio.Instance && MasterAudio.IsSoundGroupPlaying(pushSound))
                    {
                        MasterAudio.StopSoundGroupOfTransform(transform, pushSound);
                    }
                    DisconnectPlayer();
                }
            }
        }
    }

   bool MovementValid()
   {
       // Input under 0.1 in either direction counts as no movement.
       if(Mathf.Abs(forwardAmount) < 0.1f)
       {
           return false;
       }

       // Pulling needs room behind the player: a sphere of radius 0.2 is cast 1 unit upward from
       // 0.2 behind and 0.3 above the player, and any hit on validityCheckMask blocks the pull.
       if(forwardAmount < 0)
       {
           validityCheckRay.origin = theAnimation.transform.position + transform.forward * -0.2f + Vector3.up * 0.3f;
           validityCheckRay.direction = Vector3.up * 0.8f;

           Debug.DrawRay(validityCheckRay.origin, validityCheckRay.direction, Color.blue);

            if(Physics.SphereCastNonAlloc(validityCheckRay, 0.2f, validityCheckHits, 1f, validityCheckMask, QueryTriggerInteraction.Ignore) > 0)
            {
                foreach(RaycastHit hit in validityCheckHits)
                {
                    Debug.Log("Validity check hitting: " + hit.collider.name, hit.collider);
                }
                return false;
            }
       }

       return true;
   }

    void AlignPlayer()
    {
        // The player stands 0.4 units behind this side in its local space and sits 0.4 times the
        // object's Y scale lower.
        playerAlignment = transform.TransformPoint(new Vector3(0, 0, -0.4f)) + Vector3.down * 0.4f * myTumblableObject.transform.localScale.y;

        if(null != Singleton<PlayerManager>.instance)
        {
            Singleton<PlayerManager>.instance.player.transform.position = playerAlignment;
        }

        if(null != Singleton<PlayerManager>.instance)
        {
            // Forward is this side's forward flattened onto the horizontal plane, so the player
            // faces the object without tilting.
            Singleton<PlayerManager>.instance.player.transform.forward = transform.forward.ProjectOntoPlane(Vector3.down);
        }
    }

    IEnumerator AlignPlayerOverTime(float alignTime)
    {
        float alignmentProgress = 0;
        Vector3 startPosition = Singleton<PlayerManager>.instance.player.transform.position;
        Vector3 startForward = Singleton<PlayerManager>.instance.player.transform.forward;
        Vector3 endForward = transform.forward.ProjectOntoPlane(Vector3.down);

        playerAlignment = transform.TransformPoint(new Vector3(0, 0, -0.4f)) + Vector3.down * 0.4f * myTumblableObject.transform.localScale.y;

        // Progress grows by deltaTime / alignTime each frame, e.g. 0.25 s at 60 fps takes about 15
        // frames; Lerp clamps the overshoot on the last step, so the player ends exactly on
        // target.
        while(alignmentProgress < 1)
        {
            yield return new WaitForEndOfFrame();

            alignmentProgress += Time.deltaTime / alignTime;

            Singleton<PlayerManager>.instance.player.transform.position = 
                Vector3.Lerp(startPosition, playerAlignment, alignmentProgress);

            Singleton<PlayerManager>.instance.player.transform.forward = 
                Vector3.Lerp(startForward, endForward, alignmentProgress);
        }
        // Clearing the handle lets CalculateMovement resume.
        alignmentCoroutine = null;
    }

    void ConnectPlayer()
    {
        alignmentCoroutine = StartCoroutine(AlignPlayerOverTime(0.25f));

        // Claiming the shared active side here is what turns the next activation of any side into
        // a disconnect.
        myTumblableObject.currentActiveSide = this;

        // This trigger is the key passed to DisablePlayerControls; DisconnectPlayer passes the
        // same key and the same six control types to re-enable them.
        Singleton<ControlManager>.instance.DisablePlayerControls(this, 
            new ControlManager.ControlType[]
            {
                ControlManager.ControlType.Movement, 
                ControlManager.ControlType.Mobility, 
                ControlManager.ControlType.ActiveSense, 
                ControlManager.ControlType.Lantern, 
                ControlManager.ControlType.Tools,
                ControlManager.ControlType.Grouping
            });

        if(null != theAnimation)
        {
            theAnimation.PushObject(true);
        }

        if(null != myRB)
        {
            // The current kinematic flag and constraints are saved before being replaced, so
            // DisconnectPlayer can restore them.
            prevKinematic = myRB.isKinematic;
            myRB.isKinematic = false;

            prevRBConstraints = myRB.constraints;
            myRB.constraints = movingRBConstraints;
        }

        if(null != activator)
        {
            activator.hideInteractionIcon = true;
        }

        if(null != connectActivatables)
        {
            foreach(Activatable activatable in connectActivatables)
            {
                if(null != activatable)
                {
                    activatable.Activate();
                }
            }
        }
    }

    void DisconnectPlayer()
    {
        // Clearing the shared side lets any side connect again on its next activation.
        myTumblableObject.currentActiveSide = null;

        if(null != MasterAudio.Instance && MasterAudio.IsSoundGroupPlaying(pushSound))
        {
            MasterAudio.StopSoundGroupOfTransform(transform, pushSound);
        }

        if(null != Singleton<ControlManager>.instance)
        {
            Singleton<ControlManager>.instance.EnablePlayerControls(this, 
                new ControlManager.ControlType[]
                {
                    ControlManager.ControlType.Movement, 
                    ControlManager.ControlType.Mobility, 
                    ControlManager.ControlType.ActiveSense, 
                    ControlManager.ControlType.Lantern, 
                    ControlManager.ControlType.Tools,
                    ControlManager.ControlType.Grouping
                });
        }

        if(null != theAnimation)
        {
            theAnimation.PushObject(false);
        }

        if(null != myRB)
        {
            myRB.isKinematic = prevKinematic;
            myRB.constraints = prevRBConstraints;
        }

        if(null != activator)
        {
            activator.hideInteractionIcon = false;
        }

        if(null != rotaters)
        {
            foreach(RotateAroundAxis rAA in rotaters)
            {
                rAA.speed = 0;
            }
        }

        if(null != disconnectActivatables)
        {
            foreach(Activatable activatable in disconnectActivatables)
            {
                if(null != activatable)
                {
                    activatable.Activate();
                }
            }
        }
    }
}

/*
 * Lets the player push or pull an object along this transform's forward axis. Activation toggles a
 * connection. Connecting disables most player controls, starts the push animation, makes the
 * rigidbody non-kinematic with movement constraints and fires connectActivatables; disconnecting
 * restores each of these and fires disconnectActivatables. While connected, Update reads vertical
 * input every frame, moves the object and player together, drives sound and rotaters, and breaks
 * the connection when the rigidbody moves or spins too fast or the player leaves the ground. A
 * checkpoint reset or disabling the component also disconnects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

public class PushableObject : Activatable
{
    /// <summary>
    /// True while the player is connected. It is toggled by VirtualActivate and cleared by
    /// OnDisable, the checkpoint reset and the speed check in Update before they call
    /// DisconnectPlayer.
    /// </summary>
    public bool active;
    public GameObject objectToMove;
    public Rigidbody myRB;
    /// <summary>
    /// Applied only while connected; the previous constraints are saved in prevRBConstraints and
    /// put back on disconnect.
    /// </summary>
    public RigidbodyConstraints movingRBConstraints;
    /// <summary>
    /// When set, the player is snapped to this transform on each moving frame instead of being
    /// carried along by the push offset.
    /// </summary>
    public Transform playerAlignment;
    /// <summary>
    /// Clamps input to zero or above, so the object can be pushed but not pulled.
    /// </summary>
    public bool pushOnly;
    [SoundGroup]
    public string pushSound;

    public List<RotateAroundAxis> rotaters;
    /// <summary>
    /// Multiplied with forwardAmount to give each rotater's speed; for example, input 0.5 and
    /// modifier 90 give speed 45.
    /// </summary>
    public float rotaterSpeedModifier;

    public List<Activatable> connectActivatables;
    public List<Activatable> disconnectActivatables;

    /// <summary>
    /// Vertical input for the current frame: negative pulls, positive pushes.
    /// </summary>
    protected float forwardAmount;
    PlayerAnimation_Base theAnimation;
    Vector3 movePosition;
    /// <summary>
    /// Saved by ConnectPlayer and restored by DisconnectPlayer; a disconnect with no prior connect
    /// restores the field defaults, false and no constraints.
    /// </summary>
    bool prevKinematic;
    RigidbodyConstraints prevRBConstraints;
    /// <summary>
    /// Interactable on this object, found in OnEnable; its icon is hidden while connected.
    /// </summary>
    protected Interactable activator;

    public LayerMask validityCheckMask;
    bool waitingForLerp;

    protected override void OnEnable()
    {
        // Subscribed here and removed in OnDisable, so only enabled objects react to a checkpoint
        // reset.
        SaveManager.checkPointResetStarted += SaveManager_checkPointResetStarted;

        if (activator == null)
        {
            activator = GetComponent<Interactable>();
        }
    }

    protected override void OnDisable()
    {
        SaveManager.checkPointResetStarted -= SaveManager_checkPointResetStarted;
        // Disabling while connected releases the player, so controls are not left disabled.
        if (active)
        {
            active = false;
            DisconnectPlayer();
        }
    }

    protected virtual void SaveManager_checkPointResetStarted()
    {
        if (active)
        {
            active = false;
            DisconnectPlayer();
        }
    }

    protected override void VirtualActivate()
    {
        if(theAnimation == null && Singleton<PlayerManager>.instance != null)
        {
            theAnimation = Singleton<PlayerManager>.instance.playerMovement.myPlayerAnimation;
        }

        // Each activation flips the state, so the same interaction both grabs and lets go.
        active = !active;
        if (active)
        {
            ConnectPlayer();
        }
        else
        {
            DisconnectPlayer();
        }
    }

    /// <summary>
    /// Squared limits compared with sqrMagnitude to avoid a square root. A value of 1 means a speed
    /// above 1 unit per second breaks the connection, and 4 means an angular speed above 2 radians
    /// per second does.
    /// </summary>
    public float maxVelocitySqrd = 1.0f;
    public float maxAngularVelocitySqrd = 4.0f;

    public virtual void Update()
    {
        if (active)
        {
            forwardAmount = Singleton<KeybindsManager>.instance.GetAxisValue("MoveVertical");
            if (pushOnly)
            {
                // Pull input is clamped away; for example, -0.7 becomes 0, which MovementValid
                // then rejects as below 0.1.
                forwardAmount = Mathf.Max(forwardAmount, 0.0f);
            }

            if (MovementValid())
            {
                //Set animation parameter
                if(theAnimation != null)
                {
                    theAnimation.externalForward = forwardAmount;
                }

                // Increase the pushable position == player movement
                movePosition = transform.forward * forwardAmount * Time.deltaTime;
                objectToMove.transform.position += movePosition;
                if (playerAlignment == null)
                {
                    if (Singleton<PlayerManager>.instance != null)
                    {
                        Transform t = Singleton<PlayerManager>.instance.player.transform;
                        // The player gets the same offset, then faces the object with pitch and
                        // roll flattened so it stays upright.
                        t.position += movePosition;
                        t.LookAt(transform);
                        t.eulerAngles = new Vector3(0.0f, t.eulerAngles.y, 0.0f);
                    }
                }
                else
                {
                    if (Singleton<PlayerManager>.instance != null)
                    {
                        Transform t = Singleton<PlayerManager>.instance.player.transform;
                        // The player is placed on the alignment point and turned to its yaw on
                        // each moving frame.
                        t.position = playerAlignment.position;
                        t.LookAt(playerAlignment);
                        t.eulerAngles = new Vector3(0.0f, playerAlignment.eulerAngles.y, 0.0f);
                    }
                }

                // Play sounds on the object
                if (MasterAudio.Instance != null)
                {
                    // The sound starts only when the group is not already playing, at a volume
                    // equal to the absolute input.
                    if (Mathf.Abs(forwardAmount) > 0.0f && !MasterAudio.IsSoundGroupPlaying(pushSound))
                    {
                        MasterAudio.PlaySound3DFollowTransform(pushSound, transform, Mathf.Abs(forwardAmount));
                    }
                }

                // Update Speed of rotation objects (if any exist)
                if (rotaters != null)
                {
                    foreach (RotateAroundAxis rotater in rotaters)
                    {
                        rotater.speed = forwardAmount * rotaterSpeedModifier;
                    }
                }
            }
            else
            {
                //Set animation parameter
                if (theAnimation != null)
                {
                    theAnimation.externalForward = 0.0f;
                }

                // Stop playing sounds on the object
                if (MasterAudio.Instance != null)
                {
                    if (MasterAudio.IsSoundGroupPlaying(pushSound))
                    {
                        MasterAudio.StopSoundGroupOfTransform(transform, pushSound);
                    }
                }

                // Stop Rotation of rotaters
                if (rotaters != null)
                {
                    foreach (RotateAroundAxis rotater in rotaters)
                    {
                        rotater.speed = 0.0f;
                    }
                }
            }

            if (myRB != null)
            {
                // Checked on every connected frame, moving or not. An object knocked too fast, or
                // a player no longer grounded, forces a disconnect.
                if (myRB.angularVelocity.sqrMagnitude > maxAngularVelocitySqrd || myRB.velocity.sqrMagnitude > maxVelocitySqrd || !Singleton<PlayerManager>.instance.playerMovement.isGrounded)
                {
                    if (MasterAudio.Instance != null)
                    {
                        if (MasterAudio.IsSoundGroupPlaying(pushSound))
                        {
                            MasterAudio.StopSoundGroupOfTransform(transform, pushSound);
                        }
                    }

                    active = false;
                    DisconnectPlayer();
                }
            }
        }
    }

    void ConnectPlayer()
    {
        // The same six control types are re-enabled in DisconnectPlayer with the same caller, so
        // the two lists must stay in step.
        Singleton<ControlManager>.instance.DisablePlayerControls(this, new ControlManager.ControlType[] { ControlManager.ControlType.Movement, ControlManager.ControlType.Mobility, ControlManager.ControlType.ActiveSense, ControlManager.ControlType.Lantern, ControlManager.ControlType.Tools, ControlManager.ControlType.Grouping });

        // Movement stays blocked until WaitForLerp clears this flag half a second later.
        waitingForLerp = true;
        StartCoroutine(WaitForLerp());

        if (theAnimation != null)
        {
            theAnimation.PushObject(true);
        }

        if (myRB != null)
        {
            prevKinematic = myRB.isKinematic;
            // Made non-kinematic so physics acts on the object and the velocity checked in Update
            // reflects collisions.
            myRB.isKinematic = false;
            prevRBConstraints = myRB.constraints;
            myRB.constraints = movingRBConstraints;
        }

        //Hide the interaction icon
        if (activator != null)
        {
            activator.hideInteractionIcon = true;
        }

        if (connectActivatables != null)
        {
            foreach (Activatable activatable in connectActivatables)
            {
                if (activatable != null)
                {
                    activatable.Activate();
                }
            }
        }
    }

    /// <summary>
    /// Runs the same release as DisconnectPlayer and does not change active.
    /// </summary>
    public void PublicDisconnectPlayer()
    {
        DisconnectPlayer();
    }

    protected void DisconnectPlayer()
    {
        waitingForLerp = false;

        //Stop Sound, If still playing
        if (MasterAudio.Instance != null)
        {
            if (MasterAudio.IsSoundGroupPlaying(pushSound))
            {
                MasterAudio.StopSoundGroupOfTransform(transform, pushSound);
            }
        }

        //Return control to the player

        if (Singleton<ControlManager>.instance != null)
        {
            Singleton<ControlManager>.instance.EnablePlayerControls(this, new ControlManager.ControlType[] { ControlManager.ControlType.Movement, ControlManager.ControlType.Mobility, ControlManager.ControlType.ActiveSense, ControlManager.ControlType.Lantern, ControlManager.ControlType.Tools, ControlManager.ControlType.Grouping });
        }

        //Set Animation Property to false
        if (theAnimation != null)
        {
            theAnimation.PushObject(false);
        }

        //if rigidbody, re-activate
        if (myRB != null)
        {
            myRB.isKinematic = prevKinematic;
            myRB.constraints = prevRBConstraints;
        }

        //Display  interaction icon
        if (activator != null)
        {
            activator.hideInteractionIcon = false;
        }

        // Stop Rotation of rotaters
        if (rotaters != null)
        {
            foreach (RotateAroundAxis rotater in rotaters)
            {
                rotater.speed = 0.0f;
            }
        }

        if (disconnectActivatables != null)
        {
            foreach (Activatable activatable in disconnectActivatables)
            {
                if (activatable != null)
                {
                    activatable.Activate();
                }
            }
        }
    }

    bool MovementValid()
    {
        // Check input
        if (Mathf.Abs(forwardAmount) < 0.1f)
        {
            return false;
        }

        // Check lerping
        if (waitingForLerp)
        {
            return false;
        }

        // Check collision behind when pulling
        if (forwardAmount < 0.0f)
        {
            // Tests a sphere of radius 0.2 placed 0.2 units behind the player animation's position
            // along this object's back and 0.3 up, ignoring triggers. Any hit on validityCheckMask
            // blocks pulling.
            if (Physics.CheckSphere(theAnimation.transform.position + transform.forward * (-0.2f) + Vector3.up * 0.3f, 0.2f, validityCheckMask, QueryTriggerInteraction.Ignore))
            {
                return false;
            }
        }

        return true;
    }

    IEnumerator WaitForLerp()
    {
        yield return new WaitForSeconds(0.5f);
        waitingForLerp = false;
    }
}

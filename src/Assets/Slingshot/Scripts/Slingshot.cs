/*
 * Runs the player's slingshot as a per-frame state machine in Update: hold fire to draw, reach the
 * aim animation to aim, then release with a locked target to fire, or cancel and wait for the
 * animator to return to idle. SwitchMode enters and leaves slingshot mode by toggling the
 * SlingshotManager, the virtual camera, the player movement flags and several control types; a
 * dialog starting, tool control being disabled or a ledge all force the slingshot off.
 * FireSlingshot spawns the ammo prefab with a launch velocity that CalculateAngle solves, under
 * Physics.gravity, to reach SlingshotManager's closest target. The model for the player's rank
 * appears shortly after activation.
 */
using DarkTonic.MasterAudio;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Slingshot : PlayerAbility
{
    public PlayerMovement_Scout myPlayerMovement;

    // Player Slingshot Controls
    private const string fireKeyName = "FireSlingshot";
    private const string cancelPullKeyName = "SlingshotCancelPull";

    // Slingshot State
    public enum SlingshotState
    {
        ReadyToFire,
        PullingBack,
        Firing,
        Aiming,
        CancelingPull,
        Resetting,
    }
    [SerializeField]
    protected SlingshotState _state;
    public SlingshotState State
    {
        get
        {
            return _state;
        }
        protected set
        {
            _state = value;
        }
    }

    [HideInInspector]
    public AnimationCurve powerCurve;

    public ThrownObject ammoObjectPrefab; //Ammo object

    public Vector3 startOffset;
    public Animator myAnimator;

    public const string a_slingshotIdle = "Slingshot Idle";
    public const string a_slingshotDraw = "Slingshot Draw";
    public const string a_slingshotAim = "Slingshot Aim";
    public const string a_slingshotFire = "Slingshot Fire";

    /// <summary>
    /// Seconds used for crossfades back to idle; CrossFadeInFixedTime reads the value in seconds,
    /// not as a fraction of the clip.
    /// </summary>
    private const float defaultTransitionTime = 0.1f;

    public Camera myCamera;
    public GameObject myVirtualCameraGameObject;
    public bool slingshotActive = false;

    public LayerMask alignmentRaycastMask;
    public float alignmentRaycastDistance;

    public Wayglass myWayglass;

    // Slingshot Model
    public GameObject mySlingshotRoot;
    public GameObject bronzeSlingshot;
    public GameObject silverSlingshot;
    public GameObject goldSlingshot;

    // Audio
    public PlayerScoutAudio scoutAudio;
    /// <summary>
    /// Takes the return value of the draw sound call, so the sound is retried on each PullingBack
    /// frame until the call reports true; it is cleared again in ReadyToFire.
    /// </summary>
    private bool drawSoundPlayed = false;

    /// <summary>
    /// The pending delayed model reveal, kept so that a later SwitchMode can stop it before it
    /// shows the model again.
    /// </summary>
    private Coroutine transitionCoroutine;

    /// <summary>
    /// Both handlers subscribe to static events, so OnDisable must remove them to keep a disabled
    /// component from being called.
    /// </summary>
    public void OnEnable()
    {
        DialogManager.dialogStarted += DialogManager_dialogStarted;
        ControlManager.disablePlayerControl += ControlManager_disablePlayerControl;
    }
    public void OnDisable()
    {
        DialogManager.dialogStarted -= DialogManager_dialogStarted;
        ControlManager.disablePlayerControl -= ControlManager_disablePlayerControl;
    }
    void DialogManager_dialogStarted()
    {
        if (slingshotActive)
        {
            SwitchMode(false);
        }
    }
    /// <summary>
    /// The slingshot closes only if Tools is among the types being disabled; a repeated Tools entry
    /// does nothing more, because slingshotActive is already false after the first.
    /// </summary>
    void ControlManager_disablePlayerControl(params ControlManager.ControlType[] types)
    {
        foreach (ControlManager.ControlType type in types)
        {
            if (type == ControlManager.ControlType.Tools)
            {
                if (slingshotActive)
                {
                    SwitchMode(false);
                }
            }
        }
    }
    /// <summary>
    /// Falls back to the main camera and the sibling PlayerMovement_Scout when they are not
    /// assigned, and parents the slingshot model to the camera so that it follows the view.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        if (myCamera == null)
        {
            myCamera = Camera.main;
        }

        if (myCamera != null && mySlingshotRoot != null)
        {
            ReparentSlingshot(mySlingshotRoot);
        }

        if (myPlayerMovement == null)
        {
            myPlayerMovement = GetComponent<PlayerMovement_Scout>();
        }
    }

    /// <summary>
    /// Saves the local pose, reparents the model, then restores that pose, so the model keeps the
    /// same offset from the camera that it had from its old parent; setting transform.parent alone
    /// would keep the world pose instead.
    /// </summary>
    private void ReparentSlingshot(GameObject slingshot)
    {
        Vector3 localPosition = slingshot.transform.localPosition;
        Vector3 localRotation = slingshot.transform.localEulerAngles;
        Vector3 localScale = slingshot.transform.localScale;

        slingshot.transform.parent = myCamera.transform;
        slingshot.transform.localPosition = localPosition;
        slingshot.transform.localEulerAngles = localRotation;
        slingshot.transform.localScale = localScale;
    }

    protected override void Update()
    {
        // Passes when there is no movement component or the player is not on a ledge; a player on
        // a ledge falls to the else branch, which closes the slingshot.
        if (myPlayerMovement == null || (myPlayerMovement && !myPlayerMovement.onLedge))
        {
            base.Update();

            // The state machine advances only while the slingshot is on, keybinds are loaded, the
            // cursor is hidden and an animator exists; otherwise State stays where it is.
            if (slingshotActive && KeybindsManager.instance.initialized && !CursorManager.IsCursorVisible() && myAnimator != null)
            {
                switch (State)
                {
                    // Check for Pulldown input once in the ReadyToFire state
                    // Set player state to PullingBack once this input is detected
                    case SlingshotState.ReadyToFire:
                        drawSoundPlayed = false;
                        // Make target icon in slingshot visible
                        if (!SlingshotManager.instance.myTargetAlignment.gameObject.activeSelf)
                        {
                            SlingshotManager.instance.myTargetAlignment.gameObject.SetActive(true);
                        }
                        // Reads the held state, so the draw begins on the first ReadyToFire frame
                        // in which fire is down.
                        if (KeybindsManager.instance.GetButton(fireKeyName))
                        {
                            myAnimator.Play(a_slingshotDraw, 0);
                            State = SlingshotState.PullingBack;
                        }
                        break;
                    // Draw the slingshot. Releasing Fire early cancels; reaching the aim animation enters the aiming state.
                    case SlingshotState.PullingBack:
                        if (KeybindsManager.instance.GetButtonDown(cancelPullKeyName))
                        {
                            myAnimator.CrossFadeInFixedTime(a_slingshotIdle, defaultTransitionTime);
                            scoutAudio.PlaySlingshotCancelSound(transform);
                            State = SlingshotState.CancelingPull;
                        }
                        else
                        {
                            if (!drawSoundPlayed)
                            {
                                drawSoundPlayed = scoutAudio.PlaySlingshotDrawSound(transform);
                            }
                           
                            // Releasing fire during the draw cancels the pull with the cancel
                            // sound.
                            if (!KeybindsManager.instance.GetButton(fireKeyName))
                            {
                                myAnimator.CrossFadeInFixedTime(a_slingshotIdle, defaultTransitionTime);
                                scoutAudio.PlaySlingshotCancelSound(transform);
                                State = SlingshotState.CancelingPull;
                            }
                            // Aiming starts once layer 0 of the animator reports the aim state,
                            // which the draw animation has to reach first.
                            if (myAnimator.GetCurrentAnimatorStateInfo(0).IsName(a_slingshotAim))
                            {
                                State = SlingshotState.Aiming;
                            }
                        }
                        break;
                    // Check for input cancel while in aiming state
                    case SlingshotState.Aiming:
                        if (KeybindsManager.instance.GetButtonDown(cancelPullKeyName))
                        {
                            myAnimator.CrossFadeInFixedTime(a_slingshotIdle, defaultTransitionTime);
                            scoutAudio.PlaySlingshotCancelSound(transform);
                            State = SlingshotState.CancelingPull;
                        }
                        else
                        {
                            // Releasing fire is the trigger: with a locked alignment target the
                            // slingshot fires; without one it returns to idle silently and skips
                            // the shot.
                            if (!KeybindsManager.instance.GetButton(fireKeyName))
                            {
                                if (SlingshotManager.instance.myTargetAlignment.myTargetTransform != null)
                                {
                                    State = SlingshotState.Firing;
                                }
                                else
                                {
                                    myAnimator.CrossFadeInFixedTime(a_slingshotIdle, defaultTransitionTime);
                                    State = SlingshotState.Resetting;
                                }
                            }
                        }
                        break;
                    // FIRE!
                    case SlingshotState.Firing:
                        // Firing lasts one frame: it plays the fire animation, hides and resets
                        // the alignment reticle, launches the shot and moves on to Resetting.
                        myAnimator.Play(a_slingshotFire, 0);
                        if (SlingshotManager.instance.myTargetAlignment.gameObject.activeSelf)
                        {
                            SlingshotManager.instance.myTargetAlignment.gameObject.SetActive(false);
                            SlingshotManager.instance.myTargetAlignment.targetReady = false;
                            SlingshotManager.instance.myTargetAlignment.myTargetImage.color = Color.white;
                        }
                        FireSlingshot();
                        State = SlingshotState.Resetting;

                        break;
                    // Cancel Fire mode: wait for player to release input before preparing to fire again.
                    case SlingshotState.CancelingPull:
                        // Waits until both buttons are released, so a fire button that is still
                        // held cannot start a new draw straight from ReadyToFire.
                        if (!KeybindsManager.instance.GetButton(fireKeyName) && !KeybindsManager.instance.GetButton(cancelPullKeyName))
                        {
                            State = SlingshotState.Resetting;
                        }
                        break;
                    // Do not become ready to fire until the animator has reverted to the idle state.
                    case SlingshotState.Resetting:
                        // Waits on the animator rather than on a timer, so ReadyToFire comes only
                        // after the fire or cancel transition has reached the idle state.
                        if (myAnimator.GetCurrentAnimatorStateInfo(0).IsName(a_slingshotIdle))
                        {
                            State = SlingshotState.ReadyToFire;
                        }
                        break;
                }
            }
        }
        // If the slingshot was active and the player fell onto a ledge, call off the slingshot
        else if (slingshotActive)
        {
            SwitchMode(false);
        }
    }

    protected override void UseAbility()
    {
        if (debug)
        {
            Debug.Log("PauseManager.instance.MenusAllowed()" + PauseManager.instance.MenusAllowed() + "\n" +
            "CursorManager.instance.IsCursorVisible()" + CursorManager.IsCursorVisible() + "\n" +
            "ControlManager.instance.IsPlayerControlEnabled(ControlManager.ControlType.PlayerAbility)" + ControlManager.instance.IsPlayerControlEnabled(ControlManager.ControlType.Tools));
        }
        
        // Activation needs menus allowed, a hidden cursor, enabled tool control and base movement
        // mode; an active wayglass is switched off first, so only one of the two tools runs.
        if (PauseManager.instance.MenusAllowed() &&
            !CursorManager.IsCursorVisible() &&
            ControlManager.instance.IsPlayerControlEnabled(ControlManager.ControlType.Tools) &&
            myPlayerMovement.inBaseMovementMode)
        {
            // Switch off any other competing PlayerAbilities
            if (myWayglass != null)
            {
                if (myWayglass.wayglassActive)
                {
                    myWayglass.SwitchMode(false);
                }
            }

            if (debug)
            {
                Debug.Log("Slingshot.UseAbility()", this);
            }
            SwitchMode(true);
        }
    }

    protected override void EndAbility()
    {
        // Deactivation through this path is skipped when tools are disabled or the player is not
        // in base movement mode; the event handlers and the ledge check in Update close the
        // slingshot by other paths.
        if (ControlManager.instance.IsPlayerControlEnabled(ControlManager.ControlType.Tools) &&
            myPlayerMovement.inBaseMovementMode)
        {
            SwitchMode(false);
        }
    }

    private void FireSlingshot()
    {
        // A shot needs a camera, a prefab and a locked alignment target; the projectile aims at
        // SlingshotManager.closestTarget, and nothing is spawned when that is null.
        if (myCamera != null && ammoObjectPrefab != null && SlingshotManager.instance.myTargetAlignment.myTargetTransform != null)
        {
            Vector3 startingPos = Vector3.zero;
            Vector3 targetPos = Vector3.zero;

            ThrownObject newNote = null;
            SlingshotTarget target = SlingshotManager.instance.closestTarget;
            if (target != null)
            {
                // startOffset is in camera space, so TransformDirection turns it into a world
                // direction from the camera position.
                startingPos = myCamera.transform.position + myCamera.transform.TransformDirection(startOffset);
                targetPos = target.targetTransform.position;
                newNote = Instantiate(ammoObjectPrefab, startingPos, myCamera.transform.rotation);
                if (newNote != null)
                {
                    // The target reference goes to the projectile only for targets that have moved
                    // since their Start; static targets get the ballistic velocity alone.
                    if (target.trackTarget)
                    {
                        newNote.target = target;
                    }
                    if (newNote.myRB != null)
                    {
                        float v = SlingshotManager.instance.projectileSpeed;
                        // x is the horizontal distance, taken with the target's height flattened
                        // to startingPos.y, and y is the height difference; these are the range
                        // and altitude that CalculateAngle expects.
                        float x = Vector3.Distance(startingPos, new Vector3(targetPos.x, startingPos.y, targetPos.z));
                        float y = targetPos.y - startingPos.y;

                        // cosA holds the sine of the launch angle and sinA its cosine; they become
                        // the vertical and horizontal parts of a unit launch direction.
                        float A = CalculateAngle(x, y, v);
                        float cosA = Mathf.Sin(A);
                        float sinA = Mathf.Cos(A);

                        // The normalized xz heading scaled by the horizontal part, together with
                        // the vertical part, forms a unit vector, so the launch speed is exactly
                        // projectileSpeed.
                        Vector2 proj = new Vector2(targetPos.x - startingPos.x, targetPos.z - startingPos.z).normalized * sinA;
                        Vector3 force = new Vector3(proj.x, cosA, proj.y);
                        newNote.myRB.velocity = force * v;

                        scoutAudio.PlaySlingshotFireSFX(transform);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Solves for the lower launch angle that hits a point range away horizontally and altitude
    /// higher, at the given speed: tan θ = (v² − √(v⁴ − g(g·x² + 2·y·v²))) / (g·x). For v=10,
    /// g=9.81, x=5, y=0: v⁴=10000, the subtracted term is about 2405.9, √7594.1≈87.14, tan
    /// θ≈12.86/49.05≈0.262, so θ≈0.256 rad (about 14.7°). When the root's argument is negative the
    /// target is out of reach; angle stays 0, and Atan gives a flat shot.
    /// </summary>
    private float CalculateAngle(float range, float altitude, float velocity)
    {
        float angle = 0;
        float expr1 = Mathf.Pow(velocity, 4);
        float expr2 = -Physics.gravity.y * (-Physics.gravity.y * range * range + 2 * altitude * velocity * velocity);
        if (expr1 - expr2 >= 0)
        {
            angle = (velocity * velocity - Mathf.Sqrt(expr1 - expr2)) / (-Physics.gravity.y * range);
        }
        else
        {
            Debug.Log("Target unreachable with current power");
        }
        return Mathf.Atan(angle);
    }

    /// <summary>
    /// Resets State to ReadyToFire on both switches, so any draw in progress is discarded;
    /// everything after that runs only when a camera and a virtual camera object are assigned.
    /// </summary>
    public void SwitchMode(bool newActive)
    {
        if (debug)
        {
            Debug.Log("Slingshot.SwitchMode(" + newActive + ")", this);
        }
        slingshotActive = newActive;
        State = SlingshotState.ReadyToFire;

        if (myCamera != null && myVirtualCameraGameObject != null)
        {
            if (SlingshotManager.instance != null)
            {
                SlingshotManager.instance.ChangeState(slingshotActive);

                if (slingshotActive)
                {
                    SlingshotManager.instance.targetTransform = myVirtualCameraGameObject.transform;
                }
                else
                {
                    SlingshotManager.instance.targetTransform = null;
                }
            }

            if (slingshotActive)
            {
                if (SlingshotManager.instance != null)
                {
                    SlingshotManager.instance.mySlingshot = this;
                }

                // Slingshot mode blocks movement, interaction, grouping and ActiveSense, and the
                // exit branch enables the same four with this as the owner.
                ControlManager.instance.DisablePlayerControls(this,
                    ControlManager.ControlType.Interaction,
                    ControlManager.ControlType.Mobility,
                    ControlManager.ControlType.Grouping,
                    ControlManager.ControlType.ActiveSense);
                myPlayerMovement.inSlingshot = true;
                myPlayerMovement.specialCamera = myCamera;
                myVirtualCameraGameObject.SetActive(true);

                scoutAudio.PlaySlingshotActivateSound(transform);
            }
            else
            {
                myPlayerMovement.inSlingshot = false;
                myPlayerMovement.specialCamera = null;
                ControlManager.instance.EnablePlayerControls(this,
                    ControlManager.ControlType.Interaction,
                    ControlManager.ControlType.Mobility,
                    ControlManager.ControlType.Grouping,
                    ControlManager.ControlType.ActiveSense);
                myVirtualCameraGameObject.SetActive(false);
                // Keeps the player's pitch and roll but takes the virtual camera's yaw, so the
                // character faces where the player was aiming when the slingshot closes.
                Vector3 pos = transform.rotation.eulerAngles;
                pos.y = myVirtualCameraGameObject.transform.rotation.eulerAngles.y;
                transform.rotation = Quaternion.Euler(pos);

                scoutAudio.PlaySlingshotDeactivateSound(transform);

                if (myAnimator != null)
                {
                    myAnimator.Play(a_slingshotIdle, 0);
                }
            }
            if (slingshotActive)
            {
                if (transitionCoroutine != null)
                {
                    StopCoroutine(transitionCoroutine);
                }
                // The model appears after 0.05 seconds; an earlier reveal still pending is stopped
                // first, so only one coroutine runs.
                transitionCoroutine = StartCoroutine(DelayedSetModelState(0.05f, true));

                ControlManager.instance.DisablePlayerControls(this, ControlManager.ControlType.Notebook);
            }
            else
            {
                // Stopping a pending reveal here keeps it from turning the model back on after
                // this immediate hide.
                if (transitionCoroutine != null)
                {
                    StopCoroutine(transitionCoroutine);
                }
                SetSlingshotActive(false);

                ControlManager.instance.EnablePlayerControls(this, ControlManager.ControlType.Notebook);
            }
        }
    }

    IEnumerator DelayedSetModelState(float delay, bool newState)
    {
        yield return new WaitForSeconds(delay);
        SetSlingshotActive(newState);
        transitionCoroutine = null;
    }

    /// <summary>
    /// When active, shows the one model that matches the slingshot rank stored for the current
    /// player character and hides the other two; a rank outside the three cases leaves the models
    /// as they were. When inactive, hides all three.
    /// </summary>
    private void SetSlingshotActive(bool active)
    {
        if (active)
        {
            RankManager.PlayerRank rank;
            if (PlayerManager.instance.playerCharacter == PlayerManager.Character.Sophia)
            {
                rank = RankManager.instance.sophiaSlingshotRank;
            }
            else
            {
                rank = RankManager.instance.liamSlingshotRank;
            }

            switch (rank)
            {
                case RankManager.PlayerRank.Bronze:
                    bronzeSlingshot.SetActive(true);
                    silverSlingshot.SetActive(false);
                    goldSlingshot.SetActive(false);
                    break;
                case RankManager.PlayerRank.Silver:
                    bronzeSlingshot.SetActive(false);
                    silverSlingshot.SetActive(true);
                    goldSlingshot.SetActive(false);
                    break;
                case RankManager.PlayerRank.Gold:
                    bronzeSlingshot.SetActive(false);
                    silverSlingshot.SetActive(false);
                    goldSlingshot.SetActive(true);
                    break;
            }
        }
        else
        {
            bronzeSlingshot.SetActive(false);
            silverSlingshot.SetActive(false);
            goldSlingshot.SetActive(false);
        }
    }
}

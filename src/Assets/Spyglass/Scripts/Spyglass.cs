/*
 * Toggles a spyglass view that swaps in a virtual camera and locks movement and interaction; while
 * the spyglass is active it casts a ray through the screen centre every frame. When the ray lands
 * on a new collider, objects on layer 22 can unlock an achievement or register an
 * ActivateActivatableUsingSpyglass, and objects on layer 12 can add a refugee to the player's
 * Group; looking away or closing the spyglass undoes those registrations. Opening the spyglass
 * closes the slingshot first, and a dialog starting or a ledge closes the spyglass. After closing,
 * the next fade-out aligns the player's yaw with the virtual camera.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.Events;

public class Spyglass : PlayerAbility
{

    public PlayerMovement myPlayerMovement;
    public Camera myCamera;
    public float lookAtRaycastDistance = 100f;
    public GameObject myVirtualCameraGameObject;
    public GameObject SpyglassCover;
    public bool spyglassActive = false;

    /// <summary>
    /// Set when the spyglass closes; the next FadedOut event, if the spyglass is still closed,
    /// clears it and copies the virtual camera's yaw to the player.
    /// </summary>
    private bool waitingForFade;

    private float rotationX, rotationY;

    private float unzoomedFOV;

    public LayerMask alignmentRaycastMask;
    public float alignmentRaycastDistance;

    public LayerMask lookAtRaycastMask;
    private Ray ray;
    private RaycastHit hit;
    public Collider currentViewedCollider;
    private ActivateActivatableUsingSpyglass myActivator;

    private bool achievementFound = false;

    public Slingshot mySlingshot;

    // Groups
    public Group myGroupScript;
    private PlayerAIGroupMember groupMember;
    private GroupWithWayglass groupWayglassTarget;


    [SoundGroupAttribute]
    public string activateSound;
    [SoundGroupAttribute]
    public string deactivateSound;

    private bool m_disableWayglassGUI = false;
    /// <summary>
    /// Setting true hides the spyglass GUI through SpyglassManager without a fade, and setting
    /// false restores the GUI to match spyglassActive; while the flag is true, SwitchMode leaves
    /// the manager's state alone.
    /// </summary>
    public bool disableWayglassGUI
    {
        get
        {
            return m_disableWayglassGUI;
        }
        set
        {
            if (value)
            {
                SpyglassManager.instance.ChangeState(false, false);
                m_disableWayglassGUI = true;
            }
            else
            {
                SpyglassManager.instance.ChangeState(spyglassActive, false);
                m_disableWayglassGUI = false;
            }
        }
    }

    public void OnEnable()
    {
        ScreenFade.fadeEvent += ScreenFade_fadeEvent;
        DialogManager.dialogStarted += DialogManager_dialogStarted;
    }
    public void OnDisable()
    {
        ScreenFade.fadeEvent -= ScreenFade_fadeEvent;
        DialogManager.dialogStarted -= DialogManager_dialogStarted;
    }
    void ScreenFade_fadeEvent(ScreenFade.FadeStatus status)
    {
        if (waitingForFade)
        {
            if (!spyglassActive && status == ScreenFade.FadeStatus.FadedOut && myVirtualCameraGameObject != null)
            {
                waitingForFade = false;
                myVirtualCameraGameObject.SetActive(false);
                Vector3 pos = transform.rotation.eulerAngles;
                pos.y = myVirtualCameraGameObject.transform.rotation.eulerAngles.y;
                transform.rotation = Quaternion.Euler(pos);
            }
        }
    }
    void DialogManager_dialogStarted()
    {
        if (spyglassActive)
        {
            SwitchMode(false);
        }
    }
    protected override void Start()
    {
        waitingForFade = false;
        base.Start();

        if (myCamera == null)
        {
            myCamera = Camera.main;
        }

        if (myCamera != null)
        {
            unzoomedFOV = myCamera.fieldOfView;
        }
        if(myPlayerMovement == null)
        {
            myPlayerMovement = GetComponent<PlayerMovement>();
        }
    }

    /// <summary>
    /// The ledge check runs first; closing the spyglass there clears spyglassActive, so the raycast
    /// below is skipped in the same frame.
    /// </summary>
    protected override void Update()
    {
        if (!myPlayerMovement.onLedge)
        {
            base.Update();
        }
        else if (spyglassActive)
        {
            SwitchMode(false);
        }

        if (spyglassActive)
        {
            // Ray through the screen centre; ScreenPointToRay ignores the z value of the point.
            ray = myCamera.ScreenPointToRay(new Vector3(Screen.width / 2, Screen.height / 2, 1f));
            if (Physics.Raycast(ray, out hit, lookAtRaycastDistance, lookAtRaycastMask))
            {
                HandleRaycast();
            }
            else
            {
                // Looking at nothing drops any interact and refugee registration and forgets the
                // collider, so looking back at the same object counts as a new target.
                ClearInteracts();
                ClearGroup();
                currentViewedCollider = null;
            }
        }
    }

    protected override void UseAbility()
    {
        if (PauseManager.instance.MenusAllowed() &&
            !CursorManager.IsCursorVisible() &&
            ControlManager.instance.IsPlayerControlEnabled(ControlManager.ControlType.Tools))
        {
            if (mySlingshot.slingshotActive)
            {
                mySlingshot.SwitchMode(false);
            }

            if (debug)
            {
                Debug.Log("Spyglass.UseAbility()", this);
            }
            // Toggles rather than sets, so using the ability again closes the spyglass.
            SwitchMode(!spyglassActive);
        }
    }

    public void SwitchMode(bool newActive)
    {
        SwitchMode(newActive, true);
    }

    public void SwitchMode(bool newActive, bool useScreenFade)
    {
        if (debug)
        {
            Debug.Log("Spyglass.SwitchMode(" + newActive + ")", this);
        }
        // The flag changes even when no camera or virtual camera is assigned, although the rest of
        // the switch is then skipped.
        spyglassActive = newActive;

        if (myCamera != null && myVirtualCameraGameObject != null)
        {
            if (SpyglassManager.instance != null)
            {
                if (!m_disableWayglassGUI)
                {
                    SpyglassManager.instance.ChangeState(spyglassActive, useScreenFade);
                }

                if (spyglassActive)
                {
                    SpyglassManager.instance.targetTransform = myVirtualCameraGameObject.transform;
                }
                else
                {
                    SpyglassManager.instance.targetTransform = null;
                }
            }

            if (spyglassActive)
            {
                ControlManager.instance.DisablePlayerControls(this, ControlManager.ControlType.Mobility, ControlManager.ControlType.Interaction);
                myPlayerMovement.inSpyglass = true;
                myPlayerMovement.specialCamera = myCamera;
                if(activateSound != "")
                {
                    MasterAudio.PlaySound3DAtTransformAndForget(activateSound, transform);
                }
            }
            else
            {
                myPlayerMovement.inSpyglass = false;
                myPlayerMovement.specialCamera = null;
                ControlManager.instance.EnablePlayerControls(this, ControlManager.ControlType.Mobility, ControlManager.ControlType.Interaction);

                waitingForFade = true;
                if (deactivateSound != "")
                {
                    MasterAudio.PlaySound3DAtTransformAndForget(deactivateSound, transform);
                }

                // Closing releases whatever the last viewed collider registered.
                ClearInteracts();
                ClearGroup();
                currentViewedCollider = null;
            }

            if (SpyglassCover != null)
            {
                SpyglassCover.SetActive(spyglassActive);
            }

            myVirtualCameraGameObject.SetActive(spyglassActive);

            if (newActive)
            {
                ControlManager.instance.DisablePlayerControls(this, ControlManager.ControlType.Notebook);
            }
            else
            {
                ControlManager.instance.EnablePlayerControls(this, ControlManager.ControlType.Notebook);
            }
        }
    }

    void HandleRaycast()
    {
        // Work happens only when the viewed collider changes, so achievement checks and AddMe run
        // once per new target, not every frame.
        if (currentViewedCollider == null || currentViewedCollider != hit.collider)
        {
            currentViewedCollider = hit.collider;
            if (hit.collider.gameObject.layer == 22)
            {
                // An achievement unlocked for the first time returns true and skips the interact
                // lookup for this sighting; once unlocked, it returns false, so later sightings
                // register the interact.
                achievementFound = CheckForAchievement();
                if (!achievementFound)
                {
                    CheckForInteract();
                }
            }
            else if (myActivator != null) { ClearInteracts(); }

            if (hit.collider.gameObject.layer == 12)
            {
                CheckForGroup();
            }
            else if(groupMember != null) { ClearGroup(); }
        }
    }

    private bool CheckForAchievement()
    {
        AchievementData foundAchievement = currentViewedCollider.GetComponent<AchievementData>();
        if (foundAchievement != null)
        {
            if (!AchievementManager.instance.GetAchievementStatus(foundAchievement.achievementType))
            {
                AchievementManager.instance.SetAchievementStatus(foundAchievement.achievementType, true);
                return true;
            }
        }
        return false;
    }

    private void CheckForInteract()
    {
        // The previous activator is removed before the new one is added, so this spyglass has at
        // most one registered at a time.
        if (myActivator != null)
        {
            myActivator.RemoveMe();
        }
        myActivator = currentViewedCollider.GetComponent<ActivateActivatableUsingSpyglass>();
        if (myActivator != null) {
            myActivator.AddMe();
        }
    }

    private void ClearInteracts()
    {
        if (myActivator != null) {
            myActivator.RemoveMe();
        }
        myActivator = null;
    }

    private void CheckForGroup()
    {
        if (myGroupScript == null)
        {
            myGroupScript = GetComponent<Group>();
        }
        // Any earlier refugee is cleared first; groupMember is set only when the collider carries
        // GroupWithWayglass, so a layer 12 object without that component adds nothing.
        ClearGroup();
        groupWayglassTarget = currentViewedCollider.GetComponent<GroupWithWayglass>();
        if (groupWayglassTarget != null)
        {
            groupMember = groupWayglassTarget.myGroupScript;
        }

        if (myGroupScript != null && groupMember != null)
        {
            myGroupScript.AddWayglassRefugee(groupMember.myRefugee);
        }
    }

    private void ClearGroup()
    {
        if (myGroupScript == null)
        {
            // Looks up the Group on this object when none is assigned, the same lazy lookup
            // CheckForGroup uses.
            myGroupScript = GetComponent<Group>();
        }
        if (myGroupScript != null && groupMember != null)
        {
            myGroupScript.RemoveWayglassRefugee(groupMember.myRefugee);
        }
        groupMember = null;
    }
}

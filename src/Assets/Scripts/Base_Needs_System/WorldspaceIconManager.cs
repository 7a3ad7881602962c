/*
 * Shows on-screen and in-world prompt icons for interactables, mobility spots and groupable AI,
 * along with AI state labels, AI awareness markers, a refugee waypoint and a save indicator.
 * Gameplay code calls paired Enter/Leave and SwitchFocused methods. Each worldspace icon type
 * keeps a pool that is reused by target or by finding an inactive entry, and only then grows by
 * instantiating a prefab. Scene unload, level completion and turning off the ControlTooltips
 * setting all lead to ShutDownEverything. Every frame, Update does one pass of a neighbour-swap
 * sort on the children of the worldspace icon parent, so nearer icons drift toward the end of the
 * sibling order.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Reached through the Singleton base. Several handlers call members such as myInteractionIcon
/// directly, so the screen-space icon references are expected to be assigned in the inspector.
/// </summary>
public class WorldspaceIconManager : Singleton<WorldspaceIconManager>
{
    /// <summary>
    /// Parent of every pooled worldspace interact, mobility and group icon, and the only transform
    /// whose children SortWorldspaceIcons reorders.
    /// </summary>
    public Transform myWorldSpaceIconParent;

    [Header("AI State Display")]
    public WSI_AIState permanentAIState;
    [SerializeField]
    private List<WSI_AIState> myAI_States;

    [Header("Interact Icon")]
    public WSI_InteractIcon myInteractionIcon;
    public WSI_InteractIcon myInteractionMashIcon;
    /// <summary>
    /// Default chosen by the single-argument Enter/Leave interact overloads; an overload with an
    /// explicit flag overrides it per call.
    /// </summary>
    public bool useWorldSpaceInteractIcons = false;

    public WSI_WorldspaceInteractIcon myWorldSpaceInteractionIconPrefab;
    public Sprite defaultInteractIconSprite;
    public Sprite defaultUnfocusedInteractionSprite;
    [SerializeField]
    private List<WSI_WorldspaceInteractIcon> myWorldspaceInteractionIcons;

    [Header("Mobility Icon")]
    public WSI_MobilityActionIcon myMobilityActionIcon;
    public bool useWorldSpaceMobilityIcons = false;

    public WSI_WorldspaceMobilityActionIcon myWorldSpaceMobilityActionIconPrefab;
    [SerializeField]
    private List<WSI_WorldspaceMobilityActionIcon> myWorldspaceMobilityActionIcons;

    [Header("Group Icon")]
    public WSI_GroupIcon myGroupIcon;
    public bool useWorldSpaceGroupIcons = false;

    public WSI_WorldspaceGroupIcon myWorldSpaceGroupIconPrefab;
    [SerializeField]
    private List<WSI_WorldspaceGroupIcon> myWorldspaceGroupIcons;

    /// <summary>
    /// Looked up lazily with FindObjectOfType in EnterGroupRange when unset; its enabled flag gates
    /// group prompts.
    /// </summary>
    public Group playerGroupAbility;

    [Header("AI Awareness Icons")]
    public AIAwarenessIcon myAIAwarenessIconPrefab;
    public Transform myAIAwarenessIconParent;
    [SerializeField]
    private List<AIAwarenessIcon> myAIAwarenessIcons;

    [Header("Refugee Waypoint Visualization")]
    public WSI_RefugeeWaypoint myWSI_RefugeeWaypoint;

    [Header("Thrown Object Icon")]
    public Image ThrownObjectIndicator;

    [Header("Saving Icon")]
    public Animator savingIndicator;

    /// <summary>
    /// The player's highlight component, set through RegisterNewPlayerHighlightScript and cleared
    /// by ShutDownEverything, so it must be registered again after a shutdown.
    /// </summary>
    private ActivateInteractionHighlights myActivateInteractionHighlights;

    /// <summary>
    /// Cached from Camera.main on first use in SortWorldspaceIcons and fetched again whenever the
    /// cache reads null.
    /// </summary>
    private Camera mainCamera;

    /// <summary>
    /// Alternates each sort pass between pairs that start at even and at odd child indices.
    /// </summary>
    private bool wsiSortOffset = false;

    /// <summary>
    /// Mirror of the ControlTooltips setting. Start, settingsLoaded and settingChanged refresh it,
    /// and when it is false no worldspace icons are created.
    /// </summary>
    private bool showTooltip = true;

    /// <summary>
    /// Every subscription here has a matching removal in OnDisable. AllowHighlights runs on each
    /// enable to release any disabled state left by an earlier DisableHighlights, and it uses
    /// myInteractionIcon and myMobilityActionIcon without a null check.
    /// </summary>
    public void OnEnable()
    {
        SceneManager.sceneUnloaded += SceneManager_sceneUnloaded;

        LevelManager.levelCompleteEvent += LevelManager_levelCompleteEvent;
        SaveManager.checkPointResetStarted += SaveManager_checkPointResetStarted;

        SettingsManager.settingChanged += SettingsManager_settingChanged;
        SettingsManager.settingsLoaded += SettingsManager_settingsLoaded;

        UIManager.uiTypeShown += UIManager_uiTypeShown;
        UIManager.uiTypeHidden += UIManager_uiTypeHidden;

        AllowHighlights();
    }

    private void SceneManager_sceneUnloaded(Scene arg0)
    {
        ShutDownEverything();
    }

    private void LevelManager_levelCompleteEvent()
    {
        ShutDownEverything();
    }

    /// <summary>
    /// A checkpoint reset only shuts the three screen-space icons; pooled worldspace icons, AI
    /// states and the waypoint are left as they are.
    /// </summary>
    private void SaveManager_checkPointResetStarted()
    {
        myInteractionIcon.ShutDown();
        myMobilityActionIcon.ShutDown();
        myGroupIcon.ShutDown();
    }

    private void SettingsManager_settingsLoaded(bool success)
    {
        // A failed load leaves showTooltip at its previous value.
        if (success)
        {
            showTooltip = Singleton<SettingsManager>.instance.GetSettingAsBool(SettingsManager.SettingType.ControlTooltips);
        }
    }

    private void SettingsManager_settingChanged(SettingsManager.SettingType type, int value)
    {
        if (type == SettingsManager.SettingType.ControlTooltips)
        {
            showTooltip = Singleton<SettingsManager>.instance.GetSettingAsBool(SettingsManager.SettingType.ControlTooltips);

            // Turning tooltips off shuts the screen icons with ShutDown and then runs
            // ShutDownEverything, which force-shuts the interact and mobility icons again if they
            // are still active in the hierarchy.
            if (showTooltip == false)
            {
                myInteractionIcon.ShutDown();
                myMobilityActionIcon.ShutDown();
                myGroupIcon.ShutDown();

                ShutDownEverything();
            }
        }
    }

    /// <summary>
    /// Whatever types were shown, visibility is read fresh from UIManager for the awareness
    /// indicator type and pushed to every pooled awareness icon, including inactive ones.
    /// </summary>
    private void UIManager_uiTypeShown(params UIManager.UIType[] types)
    {
        bool visible = Singleton<UIManager>.instance.IsUITypeShowing(UIManager.UIType.AIAwarenessIndicator);

        foreach (AIAwarenessIcon ai in myAIAwarenessIcons)
        {
            UpdateAIStateVisibility(ai, visible);
        }
    }

    /// <summary>
    /// Same as the shown handler: the actual AIAwarenessIndicator state decides, so both events
    /// leave the icons agreeing with UIManager.
    /// </summary>
    private void UIManager_uiTypeHidden(params UIManager.UIType[] types)
    {
        bool visible = Singleton<UIManager>.instance.IsUITypeShowing(UIManager.UIType.AIAwarenessIndicator);

        foreach (AIAwarenessIcon ai in myAIAwarenessIcons)
        {
            UpdateAIStateVisibility(ai, visible);
        }
    }

    public void EnableSaveIcon()
    {
        if (savingIndicator)
        {
            // Drives the Animator bool parameter "showing"; the animation itself handles the
            // visual transition.
            savingIndicator.SetBool("showing", true);
        }
    }

    public void DisableSaveIcon()
    {
        if (savingIndicator)
        {
            savingIndicator.SetBool("showing", false);
        }
    }

    public void OnDisable()
    {
        SceneManager.sceneUnloaded -= SceneManager_sceneUnloaded;

        LevelManager.levelCompleteEvent -= LevelManager_levelCompleteEvent;
        SaveManager.checkPointResetStarted -= SaveManager_checkPointResetStarted;

        SettingsManager.settingChanged -= SettingsManager_settingChanged;
        SettingsManager.settingsLoaded -= SettingsManager_settingsLoaded;

        UIManager.uiTypeShown -= UIManager_uiTypeShown;
        UIManager.uiTypeHidden -= UIManager_uiTypeHidden;
    }

    /// <summary>
    /// A null argument is ignored and the current registration is kept.
    /// </summary>
    public void RegisterNewPlayerHighlightScript(ActivateInteractionHighlights newAIH)
    {
        if (newAIH != null)
        {
            myActivateInteractionHighlights = newAIH;
        }
    }

    /// <summary>
    /// Reads the setting directly rather than waiting for settingsLoaded, so the SettingsManager
    /// singleton has to exist when this runs.
    /// </summary>
    void Start()
    {
        showTooltip = Singleton<SettingsManager>.instance.GetSettingAsBool(SettingsManager.SettingType.ControlTooltips);

        if (showTooltip == false)
        {
            myInteractionIcon.ShutDown();
            myMobilityActionIcon.ShutDown();
            myGroupIcon.ShutDown();

            ShutDownEverything();
        }
    }

    void Update()
    {
        SortWorldspaceIcons();
    }

    /// <summary>
    /// One odd-even transposition pass per call. Because the starting parity flips each time,
    /// repeated frames converge on an order where farther icons come first and nearer ones last. UI
    /// draws later siblings on top, so nearer icons end up drawn over farther ones.
    /// </summary>
    [ContextMenu("Sort Worldspace Icons")]
    private void SortWorldspaceIcons()
    {
        if (mainCamera == null)
        {
            mainCamera = Camera.main;
        }

        if (mainCamera != null)
        {
            Transform childA;
            Transform childB;
            float aDist;
            float bDist;

            // The bound childCount - 1 keeps i + 1 in range, so nothing runs with fewer than two
            // children. With 5 children an even pass compares (0,1) and (2,3), and the next odd
            // pass compares (1,2) and (3,4).
            for (int i = wsiSortOffset ? 1 : 0; i < myWorldSpaceIconParent.childCount - 1; i += 2)
            {
                childA = myWorldSpaceIconParent.GetChild(i);
                childB = myWorldSpaceIconParent.GetChild(i + 1);

                if (childA != null && childB != null)
                {
                    // Squared distances give the same comparison as true distances without a
                    // square root.
                    aDist = (childA.position - mainCamera.transform.position).sqrMagnitude;
                    bDist = (childB.position - mainCamera.transform.position).sqrMagnitude;

                    // When A is nearer than B, moving B to index i pushes A to i + 1. For example,
                    // distances A=4 and B=9 put B first and leave the nearer A later in the order.
                    // Equal distances cause no swap.
                    if (aDist < bDist)
                    {
                        childB.SetSiblingIndex(i);
                    }
                }
            }

            // Flips only when a camera was found, so frames without a camera leave the parity
            // unchanged.
            wsiSortOffset = !wsiSortOffset;
        }
    }

    public void EnterInteractRange(Interactable interactable)
    {
        EnterInteractRange(interactable, useWorldSpaceInteractIcons);
    }

    /// <summary>
    /// In worldspace mode each interactable gets its own pooled icon, and the request is dropped
    /// when tooltips are off. In screen mode the single shared myInteractionIcon is retargeted
    /// whatever the tooltip setting.
    /// </summary>
    public void EnterInteractRange(Interactable interactable, bool worldspaceIcon)
    {
        if (worldspaceIcon == true)
        {
            if (showTooltip == true)
            {
                if (myWorldspaceInteractionIcons != null)
                {
                    // Remove any objects that may have been destroyed
                    myWorldspaceInteractionIcons.RemoveAll(item => item == null);

                    // Retrieve an old worldspace icon that's not in use, or instantiate a new one
                    int iconIndex = -1;
                    // A matching target sets -2 and stops, meaning the interactable already has an
                    // icon and nothing is done. Otherwise the loop keeps going, so iconIndex ends
                    // on the last inactive entry. For example, with [active, inactive, inactive]
                    // and no match it ends at 2. Only when it stays -1 is a new icon instantiated.
                    for (int i = 0; i < myWorldspaceInteractionIcons.Count; ++i)
                    {
                        if (myWorldspaceInteractionIcons[i].targetInteractable == interactable)
                        {
                            iconIndex = -2;
                            break;
                        }
                        else if (myWorldspaceInteractionIcons[i].gameObject.activeSelf == false)
                        {
                            iconIndex = i;
                        }
                    }

                    if (iconIndex >= 0)
                    {
                        // Activated before Activate is called so the icon's own logic runs on an
                        // active object.
                        myWorldspaceInteractionIcons[iconIndex].gameObject.SetActive(true);
                        myWorldspaceInteractionIcons[iconIndex].Activate(interactable);
                    }
                    else if (iconIndex == -1)
                    {
                        WSI_WorldspaceInteractIcon newWSII = Instantiate(myWorldSpaceInteractionIconPrefab);
                        if (newWSII != null)
                        {
                            // Parenting under myWorldSpaceIconParent puts the icon into the
                            // per-frame sort; the scale is reset to one after parenting.
                            newWSII.transform.SetParent(myWorldSpaceIconParent);
                            newWSII.transform.localScale = Vector3.one;

                            newWSII.gameObject.SetActive(true);
                            newWSII.Activate(interactable);

                            myWorldspaceInteractionIcons.Add(newWSII);
                        }
                        else
                        {
                            Debug.LogError("Instantiated null object when trying to create new worldspace interact icon!", this);
                        }
                    }
                }
            }
        }
        else
        {
            if (myInteractionIcon != null)
            {
                myInteractionIcon.gameObject.SetActive(true);
                myInteractionIcon.Activate(interactable);
            }
        }
    }

    /// <summary>
    /// The mash icon is a separate single screen icon with no worldspace or tooltip handling.
    /// </summary>
    public void EnterInteractMashRange(Interactable interactable)
    {
        if (myInteractionMashIcon != null)
        {
            myInteractionMashIcon.gameObject.SetActive(true);
            myInteractionMashIcon.Activate(interactable);
        }
    }

    public void LeaveInteractRange(Interactable interactable)
    {
        LeaveInteractRange(interactable, useWorldSpaceInteractIcons);
    }

    /// <summary>
    /// Only the first icon whose target matches is deactivated. The icon object is not switched off
    /// here, so whether it becomes reusable depends on what Deactivate does.
    /// </summary>
    public void LeaveInteractRange(Interactable interactable, bool worldspaceIcon)
    {
        if (worldspaceIcon == true)
        {
            if (myWorldspaceInteractionIcons != null)
            {
                for (int i = 0; i < myWorldspaceInteractionIcons.Count; ++i)
                {
                    if (myWorldspaceInteractionIcons[i].targetInteractable == interactable)
                    {
                        myWorldspaceInteractionIcons[i].Deactivate(interactable);
                        break;
                    }
                }
            }
        }
        else
        {
            if (myInteractionIcon != null)
            {
                myInteractionIcon.Deactivate(interactable);
            }
        }
    }

    public void LeaveInteractMashRange(Interactable interactable)
    {
        if (myInteractionMashIcon != null)
        {
            myInteractionMashIcon.Deactivate(interactable);
        }
    }

    /// <summary>
    /// Focus and unfocus are applied within a single loop. If the same interactable is passed as
    /// both new and previous, its icon gets Focus and then Unfocus. Nothing happens in screen-space
    /// mode or when tooltips are off.
    /// </summary>
    public void SwitchFocusedInteractable(Interactable newInteractable, Interactable prevInteractable)
    {
        if (useWorldSpaceInteractIcons == true)
        {
            if (myWorldspaceInteractionIcons != null)
            {
                if (showTooltip == true)
                {
                    for (int i = 0; i < myWorldspaceInteractionIcons.Count; ++i)
                    {
                        if (newInteractable != null && myWorldspaceInteractionIcons[i].targetInteractable == newInteractable)
                        {
                            myWorldspaceInteractionIcons[i].Focus(newInteractable);
                        }

                        if (prevInteractable != null && myWorldspaceInteractionIcons[i].targetInteractable == prevInteractable)
                        {
                            myWorldspaceInteractionIcons[i].Unfocus(prevInteractable);
                        }
                    }
                }
            }
        }
    }

    public void EnterMobilityActionRange(MobilitySpot target)
    {
        EnterMobilityActionRange(target, useWorldSpaceMobilityIcons, "");
    }

    /// <summary>
    /// Only the screen-space path uses secondaryKeyName. A worldspace request made while tooltips
    /// are off also lands in the else branch and shows the single screen icon.
    /// </summary>
    public void EnterMobilityActionRange(MobilitySpot target, bool useWorldspaceIcon, string secondaryKeyName = "")
    {
        if (useWorldspaceIcon == true && showTooltip == true)
        {
            if (myWorldspaceMobilityActionIcons != null)
            {
                // Remove any objects that may have been destroyed
                myWorldspaceMobilityActionIcons.RemoveAll(item => item == null);

                // Retrieve an old worldspace icon that's not in use, or instantiate a new one
                int iconIndex = -1;
                for (int i = 0; i < myWorldspaceMobilityActionIcons.Count; ++i)
                {
                    // Same sentinel scheme as the interact pool: -2 means the spot already has an
                    // icon, -1 means none is free, and otherwise the last inactive index is used.
                    if (myWorldspaceMobilityActionIcons[i].targetSpot == target)
                    {
                        iconIndex = -2;
                        break;
                    }
                    else if (myWorldspaceMobilityActionIcons[i].gameObject.activeSelf == false)
                    {
                        iconIndex = i;
                    }
                }

                if (iconIndex >= 0)
                {
                    myWorldspaceMobilityActionIcons[iconIndex].gameObject.SetActive(true);
                    myWorldspaceMobilityActionIcons[iconIndex].Activate(target);
                }
                else if (iconIndex == -1)
                {
                    WSI_WorldspaceMobilityActionIcon newWSII = Instantiate(myWorldSpaceMobilityActionIconPrefab);
                    if (newWSII != null)
                    {
                        newWSII.transform.SetParent(myWorldSpaceIconParent);
                        newWSII.transform.localScale = Vector3.one;

                        newWSII.gameObject.SetActive(true);
                        newWSII.Activate(target);

                        myWorldspaceMobilityActionIcons.Add(newWSII);
                    }
                    else
                    {
                        Debug.LogError("Instantiated null object when trying to create new worldspace mobility action icon!", this);
                    }
                }
            }
        }
        else
        {
            if (myMobilityActionIcon != null && myMobilityActionIcon.gameObject != null)
            {
                // A non-empty name turns on the secondary animator. It is not switched off here
                // for empty names; LeaveMobilityActionRange clears the name.
                if (string.IsNullOrEmpty(secondaryKeyName) == false)
                {
                    myMobilityActionIcon.secondaryKeyName = secondaryKeyName;
                    myMobilityActionIcon.secondaryAnimator.gameObject.SetActive(true);
                }

                myMobilityActionIcon.gameObject.SetActive(true);
                myMobilityActionIcon.Activate(target);
            }
        }
    }

    public void LeaveMobilityActionRange(MobilitySpot target)
    {
        LeaveMobilityActionRange(target, useWorldSpaceMobilityIcons);
    }

    /// <summary>
    /// Clearing secondaryKeyName before Deactivate keeps a later Enter without a secondary key from
    /// showing the old name.
    /// </summary>
    public void LeaveMobilityActionRange(MobilitySpot target, bool useWorldspaceIcon)
    {
        if (useWorldspaceIcon == true)
        {
            if (myWorldspaceMobilityActionIcons != null)
            {
                for (int i = 0; i < myWorldspaceMobilityActionIcons.Count; ++i)
                {
                    if (myWorldspaceMobilityActionIcons[i].targetSpot == target)
                    {
                        myWorldspaceMobilityActionIcons[i].Deactivate(target);
                        break;
                    }
                }
            }
        }
        else
        {
            if (myMobilityActionIcon != null)
            {
                myMobilityActionIcon.secondaryKeyName = "";
                myMobilityActionIcon.Deactivate(target);
            }
        }
    }

    /// <summary>
    /// Unlike the interact version, this ignores showTooltip and calls the parameterless Focus and
    /// Unfocus.
    /// </summary>
    public void SwitchFocusedMobilitySpot(MobilitySpot newMobilitySpot, MobilitySpot prevMobilitySpot)
    {
        if (useWorldSpaceMobilityIcons == true)
        {
            if (myWorldspaceMobilityActionIcons != null)
            {
                for (int i = 0; i < myWorldspaceMobilityActionIcons.Count; ++i)
                {
                    if (newMobilitySpot != null && myWorldspaceMobilityActionIcons[i].targetSpot == newMobilitySpot)
                    {
                        myWorldspaceMobilityActionIcons[i].Focus();
                    }

                    if (prevMobilitySpot != null && myWorldspaceMobilityActionIcons[i].targetSpot == prevMobilitySpot)
                    {
                        myWorldspaceMobilityActionIcons[i].Unfocus();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets both the object's active state and the icon's own toggle, so either can hide it.
    /// </summary>
    public void ToggleMobilityIcon(bool active)
    {
        if (myMobilityActionIcon != null)
        {
            if (myMobilityActionIcon.gameObject != null)
            {
                myMobilityActionIcon.gameObject.SetActive(active);
            }

            myMobilityActionIcon.ToggleIcon(active);
        }
    }

    public void EnterGroupRange(Base_Sense_AI refugee)
    {
        EnterGroupRange(refugee, useWorldSpaceGroupIcons);
    }

    /// <summary>
    /// Null refugees are ignored. If no Group component exists in the scene the prompt is allowed.
    /// If one exists it must be enabled, and grouping control must be enabled too unless
    /// ControlManager.instance is null.
    /// </summary>
    public void EnterGroupRange(Base_Sense_AI refugee, bool useWorldspaceIcon)
    {
        if (refugee != null)
        {
            if (playerGroupAbility == null)
            {
                playerGroupAbility = FindObjectOfType<Group>();
            }

            if (playerGroupAbility == null || (playerGroupAbility.enabled && (ControlManager.instance == null || ControlManager.instance.IsPlayerControlEnabled(ControlManager.ControlType.Grouping))))
            {
                // As with mobility, a worldspace request while tooltips are off falls to the
                // single screen group icon.
                if (useWorldspaceIcon == true && showTooltip == true)
                {
                    if (myWorldspaceGroupIcons != null)
                    {
                        // Retrieve an old worldspace icon that's not in use, or instantiate a new one
                        int iconIndex = -1;
                        // No null pruning comes before this search; the sentinels work as in the
                        // other pools.
                        for (int i = 0; i < myWorldspaceGroupIcons.Count; ++i)
                        {
                            if (myWorldspaceGroupIcons[i].targetAI == refugee)
                            {
                                iconIndex = -2;
                                break;
                            }
                            else if (myWorldspaceGroupIcons[i].gameObject.activeSelf == false)
                            {
                                iconIndex = i;
                            }
                        }

                        if (iconIndex >= 0)
                        {
                            myWorldspaceGroupIcons[iconIndex].gameObject.SetActive(true);
                            myWorldspaceGroupIcons[iconIndex].Activate(refugee);
                        }
                        else if (iconIndex == -1)
                        {
                            WSI_WorldspaceGroupIcon newWSII = Instantiate(myWorldSpaceGroupIconPrefab);
                            if (newWSII != null)
                            {
                                newWSII.transform.SetParent(myWorldSpaceIconParent);
                                newWSII.transform.localScale = Vector3.one;

                                newWSII.gameObject.SetActive(true);
                                newWSII.Activate(refugee);

                                myWorldspaceGroupIcons.Add(newWSII);
                            }
                            else
                            {
                                Debug.LogError("Instantiated null object when trying to create new worldspace mobility action icon!", this);
                            }
                        }
                    }
                }
                else
                {
                    if (myGroupIcon != null)
                    {
                        myGroupIcon.gameObject.SetActive(true);
                        myGroupIcon.Activate(refugee);
                    }
                }
            }
        }
    }

    public void LeaveGroupRange(Base_Sense_AI refugee)
    {
        LeaveGroupRange(refugee, useWorldSpaceGroupIcons);
    }

    public void LeaveGroupRange(Base_Sense_AI refugee, bool useWorldspaceIcon)
    {
        if (useWorldspaceIcon == true)
        {
            if (myWorldspaceGroupIcons != null)
            {
                for (int i = 0; i < myWorldspaceGroupIcons.Count; ++i)
                {
                    if (myWorldspaceGroupIcons[i].targetAI == refugee)
                    {
                        myWorldspaceGroupIcons[i].Deactivate(refugee);
                        break;
                    }
                }
            }
        }
        else
        {
            if (myGroupIcon != null)
            {
                myGroupIcon.Deactivate(refugee);
            }
        }
    }

    public void SwitchFocusedGroupMember(Base_Sense_AI newAI, Base_Sense_AI prevAI)
    {
        if (useWorldSpaceGroupIcons == true)
        {
            if (myWorldspaceGroupIcons != null)
            {
                for (int i = 0; i < myWorldspaceGroupIcons.Count; ++i)
                {
                    if (newAI != null && myWorldspaceGroupIcons[i].targetAI == newAI)
                    {
                        myWorldspaceGroupIcons[i].Focus();
                    }

                    if (prevAI != null && myWorldspaceGroupIcons[i].targetAI == prevAI)
                    {
                        myWorldspaceGroupIcons[i].Unfocus();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the icon already bound to aiTransform, else rebinds the last inactive pooled icon,
    /// else instantiates one under myAIAwarenessIconParent. It returns null only if instantiation
    /// yields null.
    /// </summary>
    public AIAwarenessIcon GetRatAwarenessIcon(Transform aiTransform)
    {
        AIAwarenessIcon aiIcon = null;

        // The list is created on demand, so the method works even when the serialized list was
        // never assigned.
        if (myAIAwarenessIcons == null)
        {
            myAIAwarenessIcons = new List<AIAwarenessIcon>();
        }

        if (myAIAwarenessIcons != null)
        {
            // Remove any objects that may have been destroyed
            myAIAwarenessIcons.RemoveAll(item => item == null);

            // Retrieve an old worldspace icon that's not in use, or instantiate a new one
            int iconIndex = -1;
            for (int i = 0; i < myAIAwarenessIcons.Count; ++i)
            {
                // An existing binding is returned as it is, without reactivating it or calling
                // SetTarget again.
                if (myAIAwarenessIcons[i].targetTransform == aiTransform)
                {
                    aiIcon = myAIAwarenessIcons[i];
                    iconIndex = -2;
                    break;
                }
                else if (myAIAwarenessIcons[i].gameObject.activeSelf == false)
                {
                    iconIndex = i;
                }
            }

            if (iconIndex >= 0)
            {
                myAIAwarenessIcons[iconIndex].gameObject.SetActive(true);
                myAIAwarenessIcons[iconIndex].SetTarget(aiTransform);

                aiIcon = myAIAwarenessIcons[iconIndex];
            }
            else if (iconIndex == -1)
            {
                AIAwarenessIcon newAAI = Instantiate(myAIAwarenessIconPrefab);
                if (newAAI != null)
                {
                    newAAI.transform.SetParent(myAIAwarenessIconParent);
                    newAAI.transform.localScale = Vector3.one;

                    newAAI.gameObject.SetActive(true);
                    newAAI.SetTarget(aiTransform);

                    myAIAwarenessIcons.Add(newAAI);

                    aiIcon = newAAI;
                }
                else
                {
                    Debug.LogError("Instantiated null objecrt when trying to create new worldspace interact icon!", this);
                }
            }
        }

        return aiIcon;
    }

    /// <summary>
    /// Gives the icon back to the pool: the target is cleared, the local position reset and the
    /// object deactivated. The deactivation is what lets GetRatAwarenessIcon pick it again. An
    /// unknown transform does nothing.
    /// </summary>
    public void ReturnRatAwarenessIcon(Transform aiTransform)
    {
        if (myAIAwarenessIcons == null)
        {
            myAIAwarenessIcons = new List<AIAwarenessIcon>();
        }

        if (myAIAwarenessIcons != null)
        {
            // Remove any objects that may have been destroyed
            myAIAwarenessIcons.RemoveAll(item => item == null);

            for (int i = 0; i < myAIAwarenessIcons.Count; ++i)
            {
                if (myAIAwarenessIcons[i].targetTransform == aiTransform)
                {
                    myAIAwarenessIcons[i].SetTarget(null);
                    myAIAwarenessIcons[i].transform.localPosition = Vector3.zero;
                    myAIAwarenessIcons[i].gameObject.SetActive(false);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Screen icons are shut down only if active in the hierarchy. The interact and mobility icons
    /// use ForceShutDown while the group icon uses ShutDown. AI state entries are unbound and
    /// hidden, and null AI state entries are removed along the way. The highlight registration is
    /// dropped. Every pooled worldspace icon is shut down whether active or not, and the awareness
    /// icons are left untouched.
    /// </summary>
    public void ShutDownEverything()
    {
        if (myInteractionIcon != null && myInteractionIcon.gameObject.activeInHierarchy == true)
        {
            myInteractionIcon.ForceShutDown();
        }

        if (myMobilityActionIcon != null && myMobilityActionIcon.gameObject.activeInHierarchy == true)
        {
            myMobilityActionIcon.ForceShutDown();
        }

        if (myGroupIcon != null && myGroupIcon.gameObject.activeInHierarchy == true)
        {
            myGroupIcon.ShutDown();
        }

        if (myAI_States != null && myAI_States.Count > 0)
        {
            // The index only advances when nothing was removed, so RemoveAt never skips the
            // element that shifts into slot i.
            for (int i = 0; i < myAI_States.Count;)
            {
                if (myAI_States[i] == null)
                {
                    myAI_States.RemoveAt(i);
                    continue;
                }

                myAI_States[i].targetTransform = null;
                myAI_States[i].gameObject.SetActive(false);

                ++i;
            }
        }

        if (myWSI_RefugeeWaypoint != null && myWSI_RefugeeWaypoint.gameObject.activeInHierarchy == true)
        {
            myWSI_RefugeeWaypoint.ShutDown();
        }

        if (myActivateInteractionHighlights != null)
        {
            myActivateInteractionHighlights.ForceDisabledState();
        }
        // Cleared even when it was already null, so RegisterNewPlayerHighlightScript has to be
        // called again before highlights work.
        myActivateInteractionHighlights = null;

        for (int i = 0; i < myWorldspaceInteractionIcons.Count; ++i)
        {
            myWorldspaceInteractionIcons[i].ForceShutDown();
        }

        for (int i = 0; i < myWorldspaceMobilityActionIcons.Count; ++i)
        {
            myWorldspaceMobilityActionIcons[i].ForceShutDown();
        }

        for (int i = 0; i < myWorldspaceGroupIcons.Count; ++i)
        {
            myWorldspaceGroupIcons[i].ShutDown();
        }
    }

    /// <summary>
    /// Paired with AllowHighlights, which is also called from OnEnable. Both assume the interact
    /// and mobility icons are assigned.
    /// </summary>
    public void DisableHighlights()
    {
        myInteractionIcon.ForceDisabledState();
        myMobilityActionIcon.ForceDisabledState();

        if (myActivateInteractionHighlights != null)
        {
            myActivateInteractionHighlights.ForceDisabledState();
        }
    }

    public void AllowHighlights()
    {
        myInteractionIcon.ReleaseDisabledState();
        myMobilityActionIcon.ReleaseDisabledState();

        if (myActivateInteractionHighlights != null)
        {
            myActivateInteractionHighlights.ReleaseDisabledState();
        }
    }

    /// <summary>
    /// Only target.position is passed, copied as a Vector3 value, so later movement of the
    /// transform does not move the placed waypoint.
    /// </summary>
    public void AddRefugeeWaypoint(Transform target)
    {
        if (myWSI_RefugeeWaypoint != null)
        {
            myWSI_RefugeeWaypoint.PlaceWaypoint(target.position);
        }
    }

    /// <summary>
    /// Removal is identified by the target's current position, read at the moment of the call.
    /// </summary>
    public void RemoveRefugeeWaypoint(Transform target)
    {
        if (myWSI_RefugeeWaypoint != null)
        {
            myWSI_RefugeeWaypoint.RemoveWaypoint(target.position);
        }
    }

    /// <summary>
    /// Reuses the display already bound to readTarget's transform, else the last entry inactive in
    /// the hierarchy, else a new clone of permanentAIState. When the list is null or empty nothing
    /// is shown, so the pool has to be seeded with at least one entry.
    /// </summary>
    public void NewAIState(Base_AI readTarget, AIEnum.AIState newState, AIEnum.AIBehaviours newBehaviour)
    {
        if (myAI_States != null && myAI_States.Count > 0)
        {
            // Retrieve an old worldspace icon that's not in use, or instantiate a new one
            int iconIndex = -1;
            for (int i = 0; i < myAI_States.Count; ++i)
            {
                // readTarget is dereferenced for each entry, so it must not be null.
                if (myAI_States[i].targetTransform == readTarget.transform)
                {
                    myAI_States[i].NewStateToShow(readTarget, newState, newBehaviour);
                    iconIndex = -2;
                    break;
                }
                else if (myAI_States[i].gameObject.activeInHierarchy == false)
                {
                    iconIndex = i;
                }
            }

            if (iconIndex >= 0 && myAI_States[iconIndex] != null)
            {
                myAI_States[iconIndex].gameObject.SetActive(true);
                myAI_States[iconIndex].NewStateToShow(readTarget, newState, newBehaviour);
            }
            else if (iconIndex == -1)
            {
                // The clone takes the template's parent and local scale so it sits in the same UI
                // space as the seeded entries.
                myAI_States.Add(Instantiate(permanentAIState));
                iconIndex = myAI_States.Count - 1;
                myAI_States[iconIndex].transform.SetParent(permanentAIState.transform.parent);
                myAI_States[iconIndex].transform.localScale = permanentAIState.transform.localScale;
                myAI_States[iconIndex].gameObject.SetActive(true);

                myAI_States[iconIndex].NewStateToShow(readTarget, newState, newBehaviour);
            }
        }
    }

    /// <summary>
    /// Null entries in the awareness pool are skipped here rather than removed.
    /// </summary>
    private void UpdateAIStateVisibility(AIAwarenessIcon aiAI, bool visible)
    {
        if (aiAI != null)
        {
            aiAI.SetShowing(visible);
        }
    }
}

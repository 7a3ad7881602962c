using UnityEngine;
using UnityEngine.UI; // Required when using UI elements.

/// <summary>
/// The interact icon script is used to let the player know interactable objects are nearby
/// and to let them know when they are sufficiently close. The script works in tandem with
/// an animator script which controls the look and feel of the icon in game, including it's
/// colour and animation style.
/// </summary>
public class WSI_InteractIcon : MonoBehaviour
{
    //Debug bool for spamming console logs.
    public bool debug = false;
    //The interactable the icon is attached to.
    public Interactable targetInteractable;
    //The icon's animator component.
    [SerializeField]
    public Animator myAnimator;
    //The sprite layed over the icon which represents the progress of long presses.
    public Image fillSprite;
    //The icon's UI image representing the keybind it maps to.
    public Image keybindIcon;
    //Permanent rim highlights for when this icon is active.
    public WSI_Interact_And_Mobility_Highlight_Material_Operator permanentRim;
    //All other interact icons which are currently active and highting.
    private System.Collections.Generic.List<WSI_Interact_And_Mobility_Highlight_Material_Operator> rimList;
    //Record of all the materials on renderers which need to be deleted on shutdown.
    private System.Collections.Generic.List<Material> tempList;


    //Keybind name to get from the ControlLookupManager.
    private const string keyName = "Interact";
    //String for when the icon has completed a press action.
    protected string normalState = "Normal";
    /// <summary>
    /// These strings are Animator parameter names and must match the controller.
    /// </summary>
    protected const string completeState = "Complete";
    //String for when the icon has begun a hold action.
    protected const string holdState = "Hold";
    //String for when the icon needs to be hidden.
    protected const string hiddenState = "Hidden";

    private bool showTooltip = false;

    /// <summary>
    /// If the icon is currently showing or not.
    /// </summary>
    public bool showing = false;

    /// <summary>
    /// If the icon is currently hidden and won't reappear.
    /// </summary>
    private bool forceDisabled = false;

    /// <summary>
    /// The interact script providing the long press progress.
    /// </summary>
    public Interact myInteractScript;
    public Interactable.InteractableType myInteractableType;
    /// <summary>
    /// Prevent a single frame of no presses at the start of the long press.
    /// </summary>
    private int firstFrame;

    //Indicator shown when the interactable can only be used while sneaking.
    public GameObject sneakIndicator;
    //Indicator shown when the interactable can only be used while scurrying.
    public GameObject scurryIndicator;

    #region UnityMethods

    private void OnEnable()
    {
        //Connect to inputting change event.
        Singleton<KeybindsManager>.instance.playerInput.onControlsChanged += PlayerInput_onControlsChanged;

        UpdateIcon();
    }

    /// <summary>
    /// The null check lets this run when no KeybindsManager instance exists.
    /// </summary>
    private void OnDisable()
    {
        //Disconnect from input changing event.
        if (Singleton<KeybindsManager>.instance != null)
            Singleton<KeybindsManager>.instance.playerInput.onControlsChanged -= PlayerInput_onControlsChanged;
    }

    private void PlayerInput_onControlsChanged(UnityEngine.InputSystem.PlayerInput obj)
    {
        UpdateIcon();
    }

    /// <summary>
    /// Every frame check the status of the icon
    /// and make updates if the affected interactable
    /// was enabled or disabled.
    /// </summary>
    public virtual void Update()
    {
        //If active and associated with an interactable and does possess an animator.
        if (showing && targetInteractable != null && targetInteractable.withinPlayerMaxAngle && myAnimator != null)
        {
            //If the interactable only supports single button actions.
            if (myInteractableType == Interactable.InteractableType.Press)
            {
                if (Singleton<KeybindsManager>.instance.GetButtonDown(keyName))
                {
                    //Activate the completion animation.
                    myAnimator.SetTrigger(completeState);
                }
            }

            //If the interaction type matches the LongPress parameters.
            else if (myInteractableType == Interactable.InteractableType.LongPress)
            {
                if (Singleton<KeybindsManager>.instance.GetButtonDown(keyName))
                {
                    // A long press goes straight to Hold without the Complete trigger.
                    myAnimator.SetTrigger(holdState);
                }
                //Update the completion sprite to match the long press completion.
                if (fillSprite != null && myInteractScript != null)
                {
                    // Image.fillAmount is clamped to the range 0 to 1.
                    fillSprite.fillAmount = myInteractScript.holdTimeNormalized;
                }
            }
            //If the interaction type matches the PressAndLongPress parameters.
            else if (myInteractableType == Interactable.InteractableType.PressAndLongPress)
            {
                if (Singleton<KeybindsManager>.instance.GetButtonDown(keyName))
                {
                    //Activate the completion animation.
                    myAnimator.SetTrigger(completeState);
                    // The counter is set to 1 on press. A held frame takes it to 0 and fires Hold
                    // once, and the next held frame takes it to -1, which stops the check.
                    // Starting at 0, a button held before any press just moves it to -1 without
                    // firing Hold.
                    firstFrame = 1;
                }
                //If the appropriate button is held down.
                if (firstFrame >= 0 && Singleton<KeybindsManager>.instance.GetButton(keyName))
                {
                    firstFrame -= 1;
                    if (firstFrame == 0)
                        //Change the animaton to long press
                        myAnimator.SetTrigger(holdState);
                }

                //Update the completion sprite to match the long press completion.
                if (fillSprite != null && myInteractScript != null)
                {
                    fillSprite.fillAmount = myInteractScript.holdTimeNormalized;
                }
            }
            //If the button was released.
            if (Singleton<KeybindsManager>.instance.GetButtonUp(keyName))
            {
                //Deactivate the completion animation.
                myAnimator.SetTrigger(normalState);
            }
        }
    }

    #endregion

    /// <summary>
    /// Method to increase the amount of rims active on this icon.
    /// </summary>
    /// <param name="newCount">The required amount of rim icons required.</param>
    /// <param name="align">Should the rims move with the icon, yes when the rim becomes first relevant.</param>
    public void NewRim(int newCount, bool align)
    {
        //Make sure that the rim list has been defined so we can add to it later.
        if (rimList == null)
        {
            rimList = new System.Collections.Generic.List<WSI_Interact_And_Mobility_Highlight_Material_Operator>();
        }
        //Make sure the rim list doesn't have any empty slots in it, cut them out if there are..
        while (rimList.Contains(null))
        {
            rimList.Remove(null);
        }
        //We need at least 0 rims to exist already but we can't have it without an interactable, so get max 1.
        if (permanentRim != null)
        {
            //If less than 1 was SUPPLIED then use 1 instead.
            if (newCount < 1)
            {
                newCount = 1;
            }
            //Keep making new rims until we reach the specified number.
            while (rimList.Count < newCount && permanentRim != null)
            {
                rimList.Add(Instantiate(permanentRim.transform).GetComponent<WSI_Interact_And_Mobility_Highlight_Material_Operator>());
                rimList[rimList.Count - 1].updating = false;
                rimList[rimList.Count - 1].myRenderer.enabled = true;
                //If align was specified then we'll make sure this rim is a child of the icon.
                if (align)
                {
                    rimList[rimList.Count - 1].transform.SetParent(transform, false);
                }
            }
        }
    }


    /// <summary>
    /// Method to increase the amount of rims active on this icon.
    /// </summary>
    /// <param name="newCount">The required amount of rim icons required.</param>
    /// <param name="align">Should the rims move with the icon, yes when the rim becomes first relevant.</param>
    public System.Collections.Generic.List<WSI_Interact_And_Mobility_Highlight_Material_Operator> GetRims(int newCount, bool align, Interactable interactable)
    {
        if (debug) Debug.Log("WSI_InteractIcon.GetRims(" + newCount + ", " + align.ToString() + ", " + ((interactable != null) ? interactable.name : "null mobility spot") + ")");
        //Make sure that the rim list has been defined so we can add to it later.
        if (rimList == null)
        {
            rimList = new System.Collections.Generic.List<WSI_Interact_And_Mobility_Highlight_Material_Operator>();
        }
        //Make sure the rim list doesn't have any empty slots in it, cut them out if there are..
        rimList.RemoveAll(item => item == null);
        //If less than 1 was SUPPLIED then use 1 instead.
        if (newCount < 1)
        {
            newCount = 1;
        }
        System.Collections.Generic.List<WSI_Interact_And_Mobility_Highlight_Material_Operator> fittingRims = new System.Collections.Generic.List<WSI_Interact_And_Mobility_Highlight_Material_Operator>();
        //Reset the amount of inactive rims lying around.
        int activeRimsFound = 0;
        int inactiveRimsFound = 0;
        // An active rim qualifies only when it already highlights the same interactable. An
        // inactive rim is taken as a spare while there is room. With a null interactable, only
        // spares or new rims are returned.
        for (int r = 0; r < rimList.Count; r++)
        {
            //If we are currently highlighting then decide if we're fitting or not.
            if (rimList[r].isActiveAndEnabled)
            {
                //If the rim is fitting then add to found list.
                if (rimList[r].targetInteractable != null && rimList[r].targetInteractable == interactable)
                {
                    fittingRims.Add(rimList[r]);
                    activeRimsFound += 1;
                    //If we've found enough stop.
                    if (activeRimsFound >= newCount)
                    {
                        break;
                    }
                }
            }
            //If there isn't an inactive rim in the found list add it now.
            else
            {
                if (fittingRims.Count < newCount)
                {
                    fittingRims.Add(rimList[r]);
                    inactiveRimsFound += 1;
                }
            }
        }
        //If we've found too many then drop inactive rims from the end of the found list.
        if (fittingRims.Count > newCount)
        {
            // Only inactive rims are trimmed, from the end. Example with newCount 2 and rims
            // [inactive A, active B, active C], where B and C are on the target: A, B and C are
            // collected, the break happens at C, and trimming drops A to leave [B, C].
            for (int o = fittingRims.Count - 1; o >= 0; o--)
            {
                if (!fittingRims[o].isActiveAndEnabled)
                {
                    fittingRims.RemoveAt(o);
                    //If we've removed enough stop.
                    if (fittingRims.Count <= newCount)
                    {
                        break;
                    }
                }
            }
        }
        //Make additional new rims until we reach the specified number or until we run out of permanent rims.
        while (fittingRims.Count < newCount && permanentRim != null)
        {
            // New rims are kept in rimList so later calls can reuse them. A clone without the
            // highlight component is removed again straight away.
            rimList.Add(Instantiate(permanentRim.transform).GetComponent<WSI_Interact_And_Mobility_Highlight_Material_Operator>());
            //Setup the new rim if needed.
            if (rimList[rimList.Count - 1] != null)
            {
                rimList[rimList.Count - 1].updating = false;
                rimList[rimList.Count - 1].myRenderer.enabled = true;
                //If align was specified then we'll make sure this rim is a child of the icon.
                if (align)
                {
                    rimList[rimList.Count - 1].transform.SetParent(transform, false);
                }
                //Add the new rim to the found rims.
                fittingRims.Add(rimList[rimList.Count - 1]);
            }
            else
            {
                rimList.RemoveAt(rimList.Count - 1);
            }
            //If the new and other inactive rims have checked our requirements stop the loop.
            if (fittingRims.Count == newCount)
            {
                break;
            }
        }
        // The result holds exactly newCount rims unless permanentRim is null, in which case it may
        // hold fewer. Rims are returned in whatever active state they are in.
        return fittingRims;
    }

    /// <summary>
    /// Force this icon instance to be disabled until it is released.
    /// </summary>
    public void ForceDisabledState()
    {
        // The flag is set before Deactivate so that any Activate made until ReleaseDisabledState
        // is routed to the Deactivate branch.
        forceDisabled = true;
        Deactivate(targetInteractable);
    }

    /// <summary>
    /// Release this icon instance so it can be controlled by another class.
    /// </summary>
    public void ReleaseDisabledState()
    {
        // This does not reactivate the icon; a new Activate call is needed.
        forceDisabled = false;
    }

    /// <summary>
    /// Activate the icon and setup an association to the target interactable.
    /// </summary>
    /// <param name="interactable">The associated interactable for this icon.</param>
    public virtual void Activate(Interactable interactable)
    {
        showTooltip = Singleton<SettingsManager>.instance.GetSettingAsBool(SettingsManager.SettingType.ControlTooltips);
        //Ensure the interactable isn't null before we activate.
        if (interactable != null && !forceDisabled)
        {
            // The type is copied here, and Update branches on it until the next Activate.
            myInteractableType = interactable.myType;
            //Associate the interactable with the icon.
            targetInteractable = interactable;
            //Ensure the icon has an associated animator component.
            if (myAnimator != null && showTooltip)
            {
                // The indicators are only changed when the interactable is usable in some mode. If
                // it is usable normally, both are hidden; otherwise each shows for the mode that
                // allows it. If it is unusable in every mode, they keep their previous state.
                if (interactable.CanBeInteractedWith())
                {
                    if (interactable.CanBeInteractedWith(PlayerMovement.MovementMode.Normal))
                    {
                        if (sneakIndicator != null)
                            sneakIndicator.SetActive(false);
                        if (scurryIndicator != null)
                            scurryIndicator.SetActive(false);
                    }
                    else
                    {
                        if (sneakIndicator != null)
                            sneakIndicator.SetActive(interactable.CanBeInteractedWith(PlayerMovement.MovementMode.Sneak));
                        if (scurryIndicator != null)
                            scurryIndicator.SetActive(interactable.CanBeInteractedWith(PlayerMovement.MovementMode.Scurry));
                    }
                }
                //Ensure the animator has the right transition to become active.
                myAnimator.SetTrigger(normalState);
                // The Hidden parameter is cleared alongside the Normal trigger so the icon can
                // show again.
                myAnimator.SetBool(hiddenState, false);

                showing = true;
            }
        }
        else
        {
            //Reset our icons to being on the hover icon object.
            for (int i = 0; rimList != null && i < rimList.Count; i++)
            {
                rimList[i].transform.SetParent(transform);
            }
            Deactivate(interactable);
        }
    }

    /// <summary>
    /// Deactivate the icon and release any associations to the target interactable.
    /// </summary>
    public virtual void Deactivate(Interactable interactableToDeactivate)
    {
        //Fade out the permanent rim so we only change on deactivate.
        NewRim(1, true);
        // rimList is non-null here because NewRim ran first. Rims fade when they have no target or
        // highlight the interactable being deactivated.
        foreach (WSI_Interact_And_Mobility_Highlight_Material_Operator iRim in rimList)
        {
            if (iRim != null && (iRim.gameObject == null || iRim.gameObject.activeInHierarchy))
            {
                if (iRim.isActiveAndEnabled && (iRim.targetInteractable == null || iRim.targetInteractable == interactableToDeactivate))
                {
                    iRim.FadeOut();
                }
            }
        }
        //If the interactable assigned in the function matches the current target.
        if (interactableToDeactivate == targetInteractable)
        {
            //Clear the interactable association.
            targetInteractable = null;
            //Ensure the icon has an associated animator component.
            if (myAnimator != null && showTooltip)
            {
                //Ensure the animator has the right transition to become inactive.
                myAnimator.SetTrigger(hiddenState);

            }
        }
        // Unlike the target check above, showing is cleared on every call, so Update stops
        // reacting to input until the next Activate.
        showing = false;
    }

    /// <summary>
    /// Remove the icon from the scene and cleanup any event connections.
    /// </summary>
    public void ShutDown()
    {
        ShutDown(false);
    }

    /// <summary>
    /// Remove the icon from the scene and cleanup any event connections.
    /// </summary>
    public void ForceShutDown()
    {
        ShutDown(true);
    }

    /// <summary>
    /// Remove the icon from the scene and cleanup any event connections.
    /// </summary>
    /// <param name="force">Should this icon shut down despite not being empty.</param>
    protected virtual void ShutDown(bool force)
    {
        // Without force, an icon that still has a target refuses to shut down.
        if (targetInteractable == null | force)
        {
            if (debug)
            {
                Debug.Log("Shutting down Icon", this);
            }
            if (rimList == null)
            {
                rimList = new System.Collections.Generic.List<WSI_Interact_And_Mobility_Highlight_Material_Operator>();
            }
            // This ensures at least one rim exists, so 0 becomes 1, before the re-parenting loop
            // runs.
            NewRim(rimList.Count, false);
            // Nulls are filtered out so the loop below can read transform.parent on every entry.
            rimList.RemoveAll(item => item == null || item.gameObject == null || item.transform == null);
            //Ensure rims are initialised and contain a permanent rim.
            for (int i = 0; i < rimList.Count; i++)
            {
                if (rimList[i] != null)
                {
                    // A rim away from the icon is only pulled back and disabled once its fade
                    // reaches zero, unless forced. Rims still fading are left in place.
                    if (rimList[i].transform.parent != transform && (Mathf.Abs(rimList[i].currentFadeAmount) < float.Epsilon || force))
                    {
                        //Move the new rim back so we can carefully remove it if needed.
                        rimList[i].transform.SetParent(transform, false);
                        //Turn it off so the animations play out.
                        rimList[i].gameObject.SetActive(false);
                    }
                }
            }
            //Disable any child objects on this item.
            if (sneakIndicator != null)
                sneakIndicator.SetActive(false);
            if (scurryIndicator != null)
                scurryIndicator.SetActive(false);

            //Turn off the icon.
            gameObject.SetActive(false);
        }
        else if(debug)
        {
            Debug.Log("Tried to shut down but have a current interactatable: " + targetInteractable.gameObject.name, targetInteractable);
        }
    }

    private void UpdateIcon()
    {
        if (debug)
        {
            Debug.Log("UPDATING INTERACT KEYBIND IMAGE");
        }
        if (keybindIcon != null)
        {
            var icon = Singleton<ControlLookupManager>.instance.SpriteFromActionName(keyName);
            if (debug)
            {
                Debug.Log("LOADED INTERACT KEYBIND IMAGE: " + ((icon != null) ? icon.name : "null"));
            }
            // If the lookup returns null, the previous sprite is kept.
            if (icon != null)
            {
                keybindIcon.sprite = icon;
            }
        }
    }

    /// <summary>
    /// Disable any child pieces of the icon which are linked directly to a player action that's blocked.
    /// </summary>
    public void DisableMe()
    {
        //Specify the child pieces to omit because of this.
        if (sneakIndicator != null)
            sneakIndicator.SetActive(false);
        if (scurryIndicator != null)
            scurryIndicator.SetActive(false);
    }
}

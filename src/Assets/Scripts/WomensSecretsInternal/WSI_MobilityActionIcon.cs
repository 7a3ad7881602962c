/*
 * Shows a keybind prompt for the mobility spot the player is near, and keeps a pool of highlight
 * rims cloned from permanentRim. Activate records the spot in targetSpot, sets the sneak and
 * scurry indicators from the movement modes the spot allows, and, when control tooltips are on,
 * puts the animator in its normal state. Update then switches the animators between Complete and
 * the normal state as the mobility key, and the optional secondary key, is pressed and released.
 * Deactivate fades matching rims and hides the prompt, and ShutDown parks the rims under this
 * object and disables it. GetRims gives callers rims for a spot, growing the shared pool when it
 * runs short.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WSI_MobilityActionIcon : MonoBehaviour
{
    /// <summary>
    /// When true, the entry points log their arguments to the console.
    /// </summary>
    public bool debug = false;
    protected const string completeState = "Complete";
    protected const string holdState = "Hold";
    protected const string hiddenState = "Hidden";
    /// <summary>
    /// Unlike the three state names above, this is a mutable field, so the trigger fired by Update,
    /// Activate and ToggleIcon can be changed at runtime.
    /// </summary>
    protected string normalState = "Normal";

    /// <summary>
    /// Set by Activate and cleared by Deactivate(MobilitySpot) only when that exact spot is passed;
    /// ShutDown without force refuses to run while this is non-null.
    /// </summary>
    public MobilitySpot targetSpot;
    [SerializeField] private Text myText;
    public Animator myAnimator;

    public Image fillSprite;

    public WSI_Interact_And_Mobility_Highlight_Material_Operator permanentRim;  //  Prevents destroying of rim everytime it goes off-screen
    WSI_Interact_And_Mobility_Highlight_Material_Operator temporaryRim = null; //  Prevents overlapping alpha on permanentRim

    List<WSI_Interact_And_Mobility_Highlight_Material_Operator> rimList; //  Store temporary and permanent rims while active
    List<Material> tempList;  // Stored temporarily while fading out

    /// <summary>
    /// Action name used both for button state in KeybindsManager and for the glyph sprite in
    /// ControlLookupManager.
    /// </summary>
    const string keyName = "MobilityAction";

    /// <summary>
    /// Read again from the ControlTooltips setting on every Activate; the hide paths touch the
    /// animators only when it is true, so a setting change between Activate and Deactivate decides
    /// whether the hide trigger fires.
    /// </summary>
    bool showTooltip = false;
    /// <summary>
    /// Set only when a primary animator exists; Update reacts to key presses only while it is true.
    /// </summary>
    public bool showing = false;

    /// <summary>
    /// While set, Activate takes its deactivate branch instead of showing the prompt.
    /// </summary>
    bool forceDisabled = false;

    public Image keybindIcon;  //  Preview or Animation for what the Bind Icon should look like

    public GameObject sneakIndicator;
    public GameObject scurryIndicator;

    [Header("Secondary Icon")]
    [SerializeField] public Animator secondaryAnimator;
    public Image secondaryKeybindIcon;  //  Preview or Animation for what the secondary Bind Icon should look like
    public string secondaryKeyName = null; // set to null or "" to disable


    /// <summary>
    /// Subscribes to control-scheme changes and refreshes the sprites at once, so an icon enabled
    /// after a scheme switch still shows the current glyph.
    /// </summary>
    private void OnEnable()
    {
        Singleton<KeybindsManager>.instance.playerInput.onControlsChanged += PlayerInput_onControlsChanged;
        UpdateIcon();
    }

    /// <summary>
    /// Unsubscribes only if the KeybindsManager singleton reports it is initialised, whereas
    /// OnEnable reads the instance without a check.
    /// </summary>
    private void OnDisable()
    {
        if (Singleton<KeybindsManager>.instance_Initialised)
        {
            Singleton<KeybindsManager>.instance.playerInput.onControlsChanged -= PlayerInput_onControlsChanged;
        }
    }

    private void PlayerInput_onControlsChanged(UnityEngine.InputSystem.PlayerInput obj)
    {
        UpdateIcon();
    }

    /// <summary>
    /// Down and up are both checked in the same frame, so a press and release in one frame fires
    /// Complete and then the normal trigger.
    /// </summary>
    public virtual void Update()
    {
        if (showing && myAnimator != null)
        {
            if (Singleton<KeybindsManager>.instance.GetButtonDown(keyName))
            {
                myAnimator.SetTrigger(completeState);
            }
            if (Singleton<KeybindsManager>.instance.GetButtonUp(keyName))
            {
                myAnimator.SetTrigger(normalState);
            }
        }

        // The secondary prompt also needs showing, which only the primary animator path sets, so
        // without myAnimator the secondary key never animates.
        if (string.IsNullOrEmpty(secondaryKeyName) == false && showing && secondaryAnimator != null)
        {
            if (Singleton<KeybindsManager>.instance.GetButtonDown(secondaryKeyName))
            {
                secondaryAnimator.SetTrigger(completeState);
            }
            if (Singleton<KeybindsManager>.instance.GetButtonUp(secondaryKeyName))
            {
                secondaryAnimator.SetTrigger(normalState);
            }
        }
    }

    /// <summary>
    /// Tops the pool up to at least newCount rims (minimum 1) by cloning permanentRim. Each clone
    /// gets updating off and its renderer on; with align it is parented here with
    /// worldPositionStays false, keeping its local offsets. For example, with 2 live rims and
    /// newCount 3 one clone is added, and with newCount 0 the count is clamped to 1 and nothing is
    /// added. With no permanentRim it only prunes nulls.
    /// </summary>
    public void NewRim(int newCount, bool align)
    {
        if (rimList == null)
        {
            rimList = new List<WSI_Interact_And_Mobility_Highlight_Material_Operator>();
        }
        while (rimList.Contains(null))
        {
            rimList.Remove(null);
        }

        if (permanentRim != null)
        {
            if (newCount < 1) newCount = 1;

            while (rimList.Count < newCount && permanentRim != null)
            {
                rimList.Add(Instantiate(permanentRim.transform).GetComponent<WSI_Interact_And_Mobility_Highlight_Material_Operator>());
                rimList[rimList.Count - 1].updating = false;
                rimList[rimList.Count - 1].myRenderer.enabled = true;
                if (align)
                {
                    rimList[rimList.Count - 1].transform.SetParent(transform, false);
                }
            }
        }
    }
    /// <summary>
    /// Returns newCount rims (minimum 1) for mobilitySpot in three passes: collect active rims
    /// already on that spot plus inactive spares, trim surplus inactive ones from the end, then
    /// clone to fill any gap. Example: newCount 1, pool [inactive A, active B on the spot]. A is
    /// added, then B is added and the loop breaks, giving [A, B]. The trim pass skips B and removes
    /// A, returning [B].
    /// </summary>
    public List<WSI_Interact_And_Mobility_Highlight_Material_Operator> GetRims(int newCount, bool align, MobilitySpot mobilitySpot)
    {
        if (debug)
        {
            Debug.Log("WSI_MobilityActionIcon.GetRims(" + newCount + ", " + align.ToString() + ", " + ((mobilitySpot != null) ? mobilitySpot.name : "null mobility spot") + ")");
        }

        if (rimList == null)
        {
            rimList = new List<WSI_Interact_And_Mobility_Highlight_Material_Operator>();
        }
        // Unity's overloaded == makes destroyed rims compare equal to null, so this removes those
        // as well as true nulls.
        rimList.RemoveAll(item => item == null);

        if (newCount < 1) newCount = 1;
        List<WSI_Interact_And_Mobility_Highlight_Material_Operator> returnList = new List<WSI_Interact_And_Mobility_Highlight_Material_Operator>();

        // The break depends only on loopCount, which counts matching active rims, so inactive rims
        // picked up earlier can push the list past newCount; the second pass trims that surplus.
        int loopCount = 0, cheapLoopCount = 0;
        for (int i = 0; i < rimList.Count; i++)  // First, only use active, matching rim
        {
            if (rimList[i].isActiveAndEnabled)
            {
                if (rimList[i].targetSpot != null && rimList[i].targetSpot == mobilitySpot)
                {
                        returnList.Add(rimList[i]);
                        loopCount++;
                        if (loopCount >= newCount) break;
                }
            }
            else if(returnList.Count < newCount) // If less rim than newCount, loop should find active and also inactive rim
            {
                 // Inactive rims are taken whatever their targetSpot, as spares to be reassigned.
                 returnList.Add(rimList[i]);
                 cheapLoopCount++;
            }
        }

        // second, clear overflow inactive
        if (returnList.Count > newCount)
        {
            // Walks backwards so RemoveAt does not shift entries still to be visited; only
            // inactive rims are dropped.
            for (int i = returnList.Count - 1; i >= 0; i--)
            {
                if (returnList[i].isActiveAndEnabled == false)
                {
                    returnList.RemoveAt(i);
                    if (returnList.Count <= newCount) break;
                }
            }
        }

        // third, loop to match alignment and active found
        while (returnList.Count < newCount && permanentRim != null)
        {
            // The clone goes into the shared pool before it is checked, so later calls can reuse
            // it; the loop ends when the list is full or permanentRim is null.
            rimList.Add(Instantiate(permanentRim.transform).GetComponent<WSI_Interact_And_Mobility_Highlight_Material_Operator>());

            if (rimList[rimList.Count - 1] != null)
            {
                rimList[rimList.Count - 1].updating = false;
                rimList[rimList.Count - 1].myRenderer.enabled = true;
                if (align)
                {
                    rimList[rimList.Count - 1].transform.SetParent(transform, false);
                }
                returnList.Add(rimList[rimList.Count - 1]);
            }
            else // catch Destroy(...)
            {
                rimList.RemoveAt(rimList.Count - 1);
            }
        }

        // The returned list is new, but the rims in it are still held by rimList.
        return returnList;
    }

    /// <summary>
    /// Runs the Transform overload with this icon's own transform, so rims with no target or one on
    /// this transform fade, and both prompts and indicators are hidden.
    /// </summary>
    public void ForceDisabledState()
    {
        forceDisabled = true;
        Deactivate(this.transform);
    }

    /// <summary>
    /// Only clears the flag; the prompt stays hidden until the next Activate.
    /// </summary>
    public void ReleaseDisabledState()
    {
        forceDisabled = false;
    }

    //  Activate should be called when the player enters the trigger for the mobilitySpot
    public virtual void Activate(MobilitySpot spot)
    {
        if (debug)
        {
            Debug.Log("WSI_MobilityActionIcon.Activate(" + spot.name + ")", spot.gameObject);
        }
        // Read before the null check on spot, so the else branch's Deactivate uses the fresh
        // setting too.
        showTooltip = Singleton<SettingsManager>.instance.GetSettingAsBool(SettingsManager.SettingType.ControlTooltips);
        if (spot != null && forceDisabled == false)
        {
            if(debug)
            {
                Debug.Log("The Mobility Spot is real");
            }

            // Stored even when tooltips are off, so Deactivate(MobilitySpot) can still match and
            // clear it.
            targetSpot = spot;
                //  Initiate the bind icon animation
                if (myAnimator != null && showTooltip)
                {
                    // The indicators change only when the spot is readyForUse; otherwise they keep
                    // their previous state. If walking works, both are hidden; otherwise each is
                    // shown only if its mode works. For example, a spot usable only while sneaking
                    // shows the sneak indicator and hides the scurry one.
                    if(spot.readyForUse)
                    {
                        if(spot.CanBeUsed(PlayerMovement_Enum.MovementMode.Walking))
                        {
                            if(sneakIndicator != null)
                            {
                                sneakIndicator.SetActive(false);
                            }
                            if(scurryIndicator != null)
                            {
                                scurryIndicator.SetActive(false);
                            }
                        }
                        else
                        {
                            if (sneakIndicator != null)
                            {
                                sneakIndicator.SetActive(spot.CanBeUsed(PlayerMovement_Enum.MovementMode.Sneaking));
                            }
                            if (scurryIndicator != null)
                            {
                                scurryIndicator.SetActive(spot.CanBeUsed(PlayerMovement_Enum.MovementMode.Scurrying));
                            }

                        }

                    }

                    myAnimator.SetTrigger(normalState);
                    myAnimator.SetBool(hiddenState, false);
                    showing = true;
                }

                // Can show the secondary prompt even when there is no primary animator, though
                // showing then stays false.
                if (secondaryAnimator != null && showTooltip && string.IsNullOrEmpty(secondaryKeyName) == false)
                {
                    secondaryAnimator.SetTrigger(normalState);
                    secondaryAnimator.SetBool(hiddenState, false);
                }

        }
        else
        {
            // Reached for a null spot or while force-disabled. Rims are reparented here with the
            // default SetParent, which keeps their world position, before fading.
            for (int i = 0; rimList != null && i < rimList.Count; i++)
            {
                rimList[i].transform.SetParent(transform);
            }
            Deactivate(spot);
        }
    }

    /// <summary>
    /// Guarantees at least one pooled rim, fades active rims with no target or this spot, and hides
    /// the prompts only if this spot is the current target.
    /// </summary>
    public void Deactivate(MobilitySpot mobilitySpotToDeactivate)
    {
        if (debug)
        {
            Debug.Log("WSI_MobilityActionIcon.Deactivate(" + mobilitySpotToDeactivate.name + ")", mobilitySpotToDeactivate.gameObject);
        }
        // Also guarantees rimList is non-null before the foreach.
        NewRim(1, true);
        foreach (WSI_Interact_And_Mobility_Highlight_Material_Operator rim in rimList)
        {
            if (rim != null && (rim.gameObject == null || rim.gameObject.activeInHierarchy))
            {
                if (rim.isActiveAndEnabled)
                {
                    if(rim.targetSpot == null || rim.targetSpot == mobilitySpotToDeactivate)
                    {
                        rim.FadeOut();  //  Switches "isActive" to false, which makes logic weird, as in only 1 is really active, but multiple have isActive = false.
                    }
                }
            }
        }

        if (mobilitySpotToDeactivate == targetSpot) // To prevent the other icon from deactivating outlines and what not
        {
            targetSpot = null;
            //  Hide the Icon if was active
            if (myAnimator != null && showTooltip)
            {
                myAnimator.SetTrigger(hiddenState);
                showing = false;
            }

            if (secondaryAnimator != null && showTooltip)
            {
                secondaryAnimator.SetTrigger(hiddenState);
            }

        }

    }

    /// <summary>
    /// Matches rims by their spot's transform and, unlike the spot overload, hides the prompts and
    /// indicators unconditionally and leaves targetSpot as it is.
    /// </summary>
    public void Deactivate(Transform transformToDeactivate)
    {
        if (debug)
        {
            Debug.Log("WSI_MobilityActionIcon.Deactivate(" + transformToDeactivate.name + ")", transformToDeactivate.gameObject);
        }
        NewRim(1, true);
        foreach (WSI_Interact_And_Mobility_Highlight_Material_Operator rim in rimList)
        {
            if (rim != null && (rim.gameObject == null || rim.gameObject.activeInHierarchy))
            {
                if (rim.isActiveAndEnabled)
                {
                    if (rim.targetSpot == null || rim.targetSpot.transform == transformToDeactivate)
                    {
                        rim.FadeOut();  //  Switches "isActive" to false, which makes logic weird, as in only 1 is really active, but multiple have isActive = false.
                    }
                }
            }
        }

        if (myAnimator != null && showTooltip)
        {
            myAnimator.SetTrigger(hiddenState);
            showing = false;
        }
        if (secondaryAnimator != null && showTooltip)
        {
            secondaryAnimator.SetTrigger(hiddenState);
        }

        if (sneakIndicator != null)
        {
            sneakIndicator.SetActive(false);
        }
        if (scurryIndicator != null)
        {
            scurryIndicator.SetActive(false);
        }
    }

    /// <summary>
    /// Drives only the primary animator and ignores showTooltip and targetSpot; the secondary
    /// prompt and indicators are left alone.
    /// </summary>
    public void ToggleIcon(bool active)
    {
        if (active)
        {
            if (myAnimator != null)
            {
                myAnimator.SetTrigger(normalState);
                myAnimator.SetBool(hiddenState, false);
                showing = true;
            }
        }
        else if (myAnimator != null)
        {
            myAnimator.SetTrigger(hiddenState);
            showing = false;
        }
    }

    public void ShutDown()
    {
        //  Conditional to only shutdown when no targetSpot, which has been bad for dupes, NPC and monster bind table are broken from interacting with prefab version
        ShutDown(false);
    }
    public void ForceShutDown() // Used to clean up after closing the game instead of tryinng to catch Destroy()
    {
        ShutDown(true);
    }
    /// <summary>
    /// Without force, this runs only when no spot is targeted. NewRim is called with the current
    /// pool size to prune nulls and ensure at least one rim. Rims not yet parented here are moved
    /// back and deactivated once their fade is zero, or at once when forced; rims still fading stay
    /// where they are.
    /// </summary>
    private void ShutDown(bool force)
    {
        //  Conditional to only shutdown when no targetSpot, which has been bad for dupes, NPC and monster bind table are broken from interacting with prefab version
        if (targetSpot == null || force)
        {
            if (rimList == null)
            {
                rimList = new List<WSI_Interact_And_Mobility_Highlight_Material_Operator>(1);
            }
            // With an empty pool the count clamps to 1 and one unparented clone is made; the loop
            // below then parents and deactivates it if its fade is zero or the call is forced.
            NewRim(rimList.Count, false);
            for (int i = 0; i < rimList.Count; i++)
            {

                if (rimList[i] != null)
                {
                    // float.Epsilon is the smallest positive float, so this test passes only for a
                    // fade of effectively exactly zero.
                    if (rimList[i].transform.parent != transform && (Mathf.Abs(rimList[i].currentFadeAmount) < float.Epsilon || force))
                    {
                        rimList[i].transform.SetParent(transform, false);

                        rimList[i].gameObject.SetActive(false);
                    }
                }
            }

            //  Disable the extra icons
            if (sneakIndicator != null)
            {
                sneakIndicator.SetActive(false);
            }
            if (scurryIndicator != null)
            {
                scurryIndicator.SetActive(false);
            }

            // Disabling this GameObject also runs OnDisable, which drops the control-change
            // subscription.
            this.gameObject.SetActive(false);
        }
        else
        {
            Debug.Log("Tried to shut down but have a current MobilitySpot table: " + targetSpot.gameObject.name, targetSpot);
        }
    }

    /// <summary>
    /// Builds a fixed prompt naming Spacebar, whatever key is bound. For example, Climb_Begin gives
    /// "Press \n'Spacebar'\nto climb ladder", and stage types not listed get "do Something".
    /// </summary>
    public string Description(MobilitySpotStageInfo.MobilitySpotStageType actionType)
    {
        string returnString = "Press \n'Spacebar'\nto ";
        switch (actionType)
        {
            case MobilitySpotStageInfo.MobilitySpotStageType.Climb_Ledge:
                returnString += "vault up";
                break;
            case MobilitySpotStageInfo.MobilitySpotStageType.Climb_Begin:
                returnString += "climb ladder";
                break;
            case MobilitySpotStageInfo.MobilitySpotStageType.Climb_End:
                returnString += "dismount ladder";
                break;
            case MobilitySpotStageInfo.MobilitySpotStageType.SqueezeTunnel:
                returnString += "Squeeze";
                break;
            case MobilitySpotStageInfo.MobilitySpotStageType.HidingSpot:
                returnString += "hide";
                break;
            default:
                returnString += "do Something";
                break;
        }
        return returnString;
    }

    /// <summary>
    /// Returns an empty string for a null spot. Otherwise it returns the bound key text, "\n in
    /// \n", and the movement modes with stages, joined by "/". For example, normal and dashing
    /// stages give key + "\n in \nNormal/Dash". With no stages the result ends in "\n in \n". The
    /// key text is also logged on every call.
    /// </summary>
    public string GetTooltip(MobilitySpot spot)
    {
        string moveType = "";
        if (spot!= null)
        {
            Debug.Log("WSI MOB: " + Singleton<KeybindsManager>.instance.GetActionText(keyName, false));
            string moveKey = Singleton<KeybindsManager>.instance.GetActionText(keyName, false);
            if (spot.stageInfo_Normal.Count > 0)
            {
                moveType = "Normal";
            }
            if (spot.stageInfo_Sneaking.Count > 0)
            {
                if(moveType.Length > 0) moveType += "/";
                moveType += "Sneak";
            }
            if (spot.stageInfo_Dashing.Count > 0)
            {
                if (moveType.Length > 0) moveType += "/";
                moveType += "Dash";
            }
            moveType = moveKey + "\n in \n" + moveType;
        }
        return moveType;
    }

    /// <summary>
    /// A sprite is replaced only when the lookup returns one, so a failed lookup keeps the previous
    /// glyph. The secondary lookup runs whenever secondaryKeybindIcon is assigned, even with an
    /// empty secondaryKeyName.
    /// </summary>
    void UpdateIcon()
    {
        if (debug)
        {
            Debug.Log("UPDATING MOBILITY KEYBIND IMAGE");
        }

        if (keybindIcon != null)
        {
            Sprite testIcon = Singleton<ControlLookupManager>.instance.SpriteFromActionName(keyName);
            if (debug)
            {
                Debug.Log("LOADED MOBILITY KEYBIND IMAGE: " + (testIcon != null ? testIcon.name : "null"));
            }
            if (testIcon != null)
            {
                keybindIcon.sprite = testIcon;
            }
        }

        if (secondaryKeybindIcon != null)
        {
            Sprite testIcon = Singleton<ControlLookupManager>.instance.SpriteFromActionName(secondaryKeyName);
            if (debug)
            {
                Debug.Log("LOADED SECONDARY MOBILITY KEYBIND IMAGE: " + (testIcon != null ? testIcon.name : "null"));
            }
            if (testIcon != null)
            {
                secondaryKeybindIcon.sprite = testIcon;
            }
        }
    }

    /// <summary>
    /// Hides only the two indicators; animators, rims and targetSpot are untouched.
    /// </summary>
    public void DisableMe()
    {
        if (sneakIndicator != null)
        {
            sneakIndicator.SetActive(false);
        }
        if (scurryIndicator != null)
        {
            scurryIndicator.SetActive(false);
        }
    }

}

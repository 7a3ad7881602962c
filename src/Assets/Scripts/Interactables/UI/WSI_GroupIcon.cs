using UnityEngine;
using UnityEngine.UI; // Required when using UI elements.

/// <summary>
/// The interact icon script is used to let the player know interactable objects are nearby
/// and to let them know when they are sufficiently close. The script works in tandem with
/// an animator script which controls the look and feel of the icon in game, including it's
/// colour and animation style.
/// </summary>
public class WSI_GroupIcon : MonoBehaviour
{
    //Debug bool for spamming console logs.
    public bool debug = false;
    //The refugee the icon is attached to.
    public Base_Sense_AI targetAI;
    //The icon's animator component.
    [SerializeField]
    public Animator myAnimator;
    //The sprite layed over the icon which represents the progress of long presses.
    public Image fillSprite;
    //Permanent rim highlights for when this icon is active.
    public WSI_Interact_And_Mobility_Highlight_Material_Operator permanentRim;
    //Temporary rim for when another interactable has a rim so we can combine them.
    private WSI_Interact_And_Mobility_Highlight_Material_Operator temporaryRim;
    //All other interact icons which are currently active and highting.
    private System.Collections.Generic.List<WSI_Interact_And_Mobility_Highlight_Material_Operator> rimList;
    //Record of all the materials on renderers which need to be deleted on shutdown.
    private System.Collections.Generic.List<Material> tempList;
    //KEYBOARD/PC PROMPTS

    //Keybind name to get from the ControlLookupManager.
    private const string keyName = "Group";
    //String for when the icon has completed a press action.
    protected string normalState = "Normal";
    /// <summary>
    /// These strings are used as Animator trigger names and must match the controller's parameter
    /// names exactly.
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
    /// Used for dealing with input action errors.
    /// </summary>
    private int firstFrame;

    /// <summary>
    /// The icon's UI image representing the keybind it maps to.
    /// </summary>
    public Image keybindIcon;

    #region UnityMethods

    /// <summary>
    /// Subscribing here and refreshing right away covers control scheme changes made while the icon
    /// was disabled and unsubscribed.
    /// </summary>
    private void OnEnable()
    {
        //Connect to inputting change event.
        Singleton<KeybindsManager>.instance.playerInput.onControlsChanged += PlayerInput_onControlsChanged;

        UpdateIcon();
    }

    /// <summary>
    /// This must mirror OnEnable so each enable leaves exactly one handler attached.
    /// </summary>
    private void OnDisable()
    {
        //Disconnect from input changing event.
        Singleton<KeybindsManager>.instance.playerInput.onControlsChanged -= PlayerInput_onControlsChanged;
    }

    private void PlayerInput_onControlsChanged(UnityEngine.InputSystem.PlayerInput obj)
    {
        UpdateIcon();
    }

    /// <summary>
    /// Every frame check the status of the icon
    /// and make updates if the group button
    /// was pressed or released.
    /// </summary>
    public virtual void Update()
    {
        //If active and does possess an animator.
        if (showing && myAnimator != null)
        {
            //If the group button was pressed.
            if (Singleton<KeybindsManager>.instance.GetButtonDown(keyName))
            {
                //Activate the completion animation.
                myAnimator.SetTrigger(completeState);
            }
            //If the group button was released.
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
            // Remove(null) takes out only the first null it finds, so the loop repeats until none
            // are left.
            rimList.Remove(null);
        }
        //We need at least 0 rims to exist already but we can't have it without an interactable, so get max 1.
        if (permanentRim != null)
        {
            //If less than 1 was SUPPLIED then use 1 instead.
            if (newCount < 1)
            {
                // With a permanent rim there is always at least one rim instance, so a newCount of
                // 0 or less is treated as 1.
                newCount = 1;
            }
            //Keep making new rims until we reach the specified number.
            while (rimList.Count < newCount)
            {
                // Each rim is a clone of the permanent rim's object. The highlight component must
                // sit on that clone's root, since GetComponent looks only there.
                rimList.Add(Instantiate(permanentRim.transform).GetComponent<WSI_Interact_And_Mobility_Highlight_Material_Operator>());
                rimList[rimList.Count - 1].updating = false;
                rimList[rimList.Count - 1].myRenderer.enabled = true;
                //If align was specified then we'll make sure this rim is a child of the icon.
                if (align)
                {
                    // worldPositionStays false keeps the clone's local position, rotation and
                    // scale, so it sits relative to the icon as the original did. Without align
                    // the clone stays at the scene root.
                    rimList[rimList.Count - 1].transform.SetParent(transform, false);
                }
            }
        }
    }


    /// <summary>
    /// Activate the icon and setup an association to the target refugee.
    /// </summary>
    /// <param name="refugee">The associated refugee for this icon.</param>
    public virtual void Activate(Base_Sense_AI refugee)
    {
        // The setting is re-read on every Activate, so toggling ControlTooltips takes effect the
        // next time the icon is activated. Deactivate checks this stored value.
        showTooltip = Singleton<SettingsManager>.instance.GetSettingAsBool(SettingsManager.SettingType.ControlTooltips);
        //Ensure the refugee isn't null before we activate.
        if (refugee != null)
        {
            if (debug)
            {
                Debug.Log("The Refugee is real");
            }
            //Associate the refugee with the icon.
            targetAI = refugee;
            //Ensure the icon has an associated animator component.
            if (myAnimator != null && showTooltip)
            {
                //Ensure the animator has the right transition to become active.
                myAnimator.SetTrigger(normalState);

                // showing only becomes true when an animator exists and tooltips are on. Otherwise
                // Update ignores the button.
                showing = true;
            }
        }
        else
        {
            //Reset our icons to being on the hover icon object.
            for (int i = 0; rimList != null && i < rimList.Count; i++)
            {
                // SetParent without the second argument keeps world position, so rims are
                // re-attached without moving on screen.
                rimList[i].transform.SetParent(transform);
            }
            // Deactivate(null) only clears targetAI and hides the animator when targetAI was
            // already null. A null refugee never hides an icon that still has a target.
            Deactivate(refugee);
        }
    }

    /// <summary>
    /// Deactivate the icon and release any associations to the target refugee.
    /// </summary>
    public void Deactivate(Base_Sense_AI targetToDeactivate)
    {
        //Fade out the permanent rim so we only change on deactivate.
        NewRim(1, true);
        // FadeOut is only called while the permanent rim is active in the hierarchy and enabled.
        if (permanentRim != null && permanentRim.gameObject.activeInHierarchy && permanentRim.isActiveAndEnabled)
        {
            permanentRim.FadeOut();
        }
        //If the refugee assigned in the function matches the current target.
        if (targetToDeactivate == targetAI)
        {
            //Clear the refugee association.
            targetAI = null;
            //Ensure the icon has an associated animator component.
            if (myAnimator != null && showTooltip)
            {
                //Ensure the animator has the right transition to become inactive.
                myAnimator.SetTrigger(hiddenState);

                // showing is only cleared together with the Hidden trigger. Deactivating a refugee
                // that isn't the current target leaves the icon showing.
                showing = false;
            }
        }
    }

    /// <summary>
    /// Remove the icon from the scene.
    /// </summary>
    public void ShutDown()
    {
        if(rimList == null)
        {
            rimList = new System.Collections.Generic.List<WSI_Interact_And_Mobility_Highlight_Material_Operator>(1);
        }
        NewRim(rimList.Count, false);
        //Ensure rims are initialised and contain a permanent rim.
        for (int i = 0; i < rimList.Count; i++)
        {
            //If the rim has been moved away from the icon.
            if (rimList[i].transform.parent != transform)
            {
                //Move the new rim back so we can carefully remove it if needed.
                rimList[i].transform.SetParent(transform, false);
                //Turn it off so the animations play out.
                rimList[i].gameObject.SetActive(false);
            }
        }
        //Turn off the icon.
        gameObject.SetActive(false);
    }

    private void UpdateIcon()
    {
        if (debug)
        {
            Debug.Log("UPDATING GROUP KEYBIND IMAGE");
        }
        if (keybindIcon != null)
        {
            var icon = Singleton<ControlLookupManager>.instance.SpriteFromActionName(keyName);
            if (debug)
            {
                Debug.Log("LOADED GROUP KEYBIND IMAGE: " + ((icon != null) ? icon.name : "null"));
            }
            if (icon != null)
            {
                // If the lookup returns null, the previous sprite is kept.
                keybindIcon.sprite = icon;
            }
        }
    }

    /// <summary>
    /// Disable any child pieces of the icon which are linked directly to a player action that's blocked.
    /// </summary>
    public void DisableMe()
    {
    }
}

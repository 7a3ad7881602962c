/*
 * Wraps a Unity Input System PlayerInput so the rest of the game can query named axes and buttons,
 * rebind keyboard keys, save and restore those rebinds, and switch gamepad layouts. Start builds
 * one table of axis actions and one of ActionButton wrappers. Each wrapper listens to its action's
 * performed callback, sets one-frame down or up flags and registers itself with the manager, and
 * LateUpdate clears those flags, so a press is visible to every Update of exactly one frame.
 * RebindKey pauses all three action maps, runs an interactive rebind, then saves every override
 * path to PlayerPrefs as JSON keyed by binding id, which LoadBindings reapplies. The
 * ControllerScheme setting from SettingsManager picks gamepad overrides for Dash, Slingshot and
 * ActiveScent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Users;

/// <summary>
/// ActionButton reaches this object through Singleton&lt;KeybindsManager&gt;.instance to register
/// its press and release edges.
/// </summary>
public class KeybindsManager : Singleton<KeybindsManager>
{
    [Header("Debugging")]
    public bool debug = false;

    [Header("References")]
    public PlayerInput playerInput = null;

    //Special key bind managment
    private Dictionary<string, InputAction> axisControls = null;
    /// <summary>
    /// Stays null until Start, so the button queries below return false or "" when they are called
    /// earlier.
    /// </summary>
    private Dictionary<string, ActionButton> buttonControls = null;
    /// <summary>
    /// Becomes true only after both lookup tables exist; RebindKeyButton checks it before asking
    /// for label text.
    /// </summary>
    public bool initialized = false;

    //Button mashing reductions
    private List<ActionButton> buttonDownList = null;
    /// <summary>
    /// Only buttons whose flag was set this frame are listed here, so ClearInput resets just those
    /// and does not walk every button.
    /// </summary>
    private List<ActionButton> buttonUpList = null;

    /// <summary>
    /// Serves both as the control scheme name compared with currentControlScheme and as the binding
    /// group used to pick keyboard bindings.
    /// </summary>
    private const string keyboardScheme = "Keyboard";
    /// <summary>
    /// PlayerPrefs key under which the JSON of override paths is stored.
    /// </summary>
    private const string keybindPrefKey = "InputSystemKeybinds";

    /// <summary>
    /// Binding indices of the four keyboard composite parts, found in Start and passed to
    /// WithTargetBinding when rebinding movement; IndexOf gives -1 if no binding matches.
    /// </summary>
    private int moveForwardIndex;
    private int moveBackwardIndex;
    private int moveLeftIndex;
    private int moveRightIndex;

    protected override void Awake()
    {
        base.Awake();

        // Created in Awake, before Start builds the ActionButtons that add to them.
        buttonDownList = new List<ActionButton>();
        buttonUpList = new List<ActionButton>();

        initialized = false;

    }

    private void OnEnable()
    {
        // The handlers are removed again in OnDisable, so a disabled manager ignores setting
        // changes.
        SettingsManager.settingChanged += SettingsManager_SettingChanged;
        SettingsManager.settingsLoaded += SettingsManager_SettingsLoaded;
    }

    private void OnDisable()
    {
        SettingsManager.settingChanged -= SettingsManager_SettingChanged;
        SettingsManager.settingsLoaded -= SettingsManager_SettingsLoaded;
    }

    private void SettingsManager_SettingsLoaded(bool success)
    {
        // The success flag is not used; the stored ControllerScheme value is reapplied through the
        // same path as a live setting change.
        SettingsManager_SettingChanged(SettingsManager.SettingType.ControllerScheme,
            Singleton<SettingsManager>.instance.GetSetting(SettingsManager.SettingType.ControllerScheme));
    }

    private void SettingsManager_SettingChanged(SettingsManager.SettingType type, int value)
    {
        if (type == SettingsManager.SettingType.ControllerScheme)
        {
            UpdateControllerBindingsByScheme(value);
        }
    }

    private void Start()
    {
        // Only these two maps are enabled here; RebindKey later disables and re-enables
        // GameActions together with them.
        playerInput.actions.FindActionMap("ToggleActions", false).Enable();
        playerInput.actions.FindActionMap("GUIActions", false).Enable();

        axisControls = new Dictionary<string, InputAction>()
        {
            { "MoveVertical", playerInput.actions["MoveVertical"] },
            { "MoveHorizontal", playerInput.actions["MoveHorizontal"] },
            { "LookVertical", playerInput.actions["LookVertical"] },
            { "LookHorizontal", playerInput.actions["LookHorizontal"] },
        };

        //Get the indices of the control axis movement until we need to change it ourselves.
        moveForwardIndex = axisControls["MoveVertical"].bindings.IndexOf(x => x.isPartOfComposite
        && x.groups.Equals(keyboardScheme) && x.name.Equals("positive"));

        // Vertical uses the positive part for forward and the negative part for backward,
        // horizontal uses negative for left and positive for right. A match needs groups to equal
        // exactly "Keyboard", so a binding listed in several groups does not match.
        moveBackwardIndex = axisControls["MoveVertical"].bindings.IndexOf(x => x.isPartOfComposite
        && x.groups.Equals(keyboardScheme) && x.name.Equals("negative"));

        moveLeftIndex = axisControls["MoveHorizontal"].bindings.IndexOf(x => x.isPartOfComposite
        && x.groups.Equals(keyboardScheme) && x.name.Equals("negative"));

        moveRightIndex = axisControls["MoveHorizontal"].bindings.IndexOf(x => x.isPartOfComposite
        && x.groups.Equals(keyboardScheme) && x.name.Equals("positive"));

        // Constructing each ActionButton subscribes it to performed, so from here on presses of
        // these actions set flags.
        buttonControls = new Dictionary<string, ActionButton>()
        {
            {"Interact", new ActionButton(playerInput.actions["Interact"])},
            {"MobilityAction", new ActionButton(playerInput.actions["MobilityAction"])},
            {"Jump", new ActionButton(playerInput.actions["Jump"])},
            {"Dash", new ActionButton(playerInput.actions["Dash"]) },
            {"ToggleDash", new ActionButton(playerInput.actions["ToggleDash"]) },
            {"Slingshot", new ActionButton(playerInput.actions["Slingshot"])},
            {"SlingshotCancelPull", new ActionButton(playerInput.actions["SlingshotCancelPull"])},
            {"FireSlingshot", new ActionButton(playerInput.actions["FireSlingshot"])},
            {"ActiveScent", new ActionButton(playerInput.actions["ActiveScent"])},
            {"DropFromLedge", new ActionButton(playerInput.actions["DropFromLedge"])},
            {"ClimbUpLedge", new ActionButton(playerInput.actions["ClimbUpLedge"])},
            {"DescendToLedge", new ActionButton(playerInput.actions["DescendToLedge"])},
            {"ExitWayglass", new ActionButton(playerInput.actions["ExitWayglass"])},

            {"TogglePause", new ActionButton(playerInput.actions["TogglePause"])},
            {"ToggleNotebook", new ActionButton(playerInput.actions["ToggleNotebook"])},
            {"ToggleMapPanel", new ActionButton(playerInput.actions["ToggleMapPanel"])},
            {"ToggleObjectivesPanel", new ActionButton(playerInput.actions["ToggleObjectivesPanel"])},
            {"ToggleProgressPanel", new ActionButton(playerInput.actions["ToggleProgressPanel"])},
            {"ToggleDocumentsPanel", new ActionButton(playerInput.actions["ToggleDocumentsPanel"])},
            {"ToggleScentsPanel", new ActionButton(playerInput.actions["ToggleScentsPanel"])},
            {"ToggleBiographiesPanel", new ActionButton(playerInput.actions["ToggleBiographiesPanel"])},
            {"NextNotebookTab", new ActionButton(playerInput.actions["NextNotebookTab"])},
            {"PrevNotebookTab", new ActionButton(playerInput.actions["PrevNotebookTab"])},
            {"MenuConfirm", new ActionButton(playerInput.actions["MenuConfirm"])},
            {"CloseMenu", new ActionButton(playerInput.actions["CloseMenu"])},
            {"ContinueDialog", new ActionButton(playerInput.actions["ContinueDialog"])},
            {"SkipAllDialog", new ActionButton(playerInput.actions["SkipAllDialog"])},
            {"MenuViewControls", new ActionButton(playerInput.actions["MenuViewControls"])},
        };

        // Set last, after both tables are complete.
        initialized = true;
    }

    private void Update()
    {
    }

    private void LateUpdate()
    {
        // LateUpdate runs after every Update, so flags set by input callbacks are read for one
        // frame and then reset.
        ClearInput();
    }

    /// <summary>
    /// Resets only the flags of listed buttons and empties both lists; calling it mid-frame hides
    /// the current edges from anything that reads them later in that frame.
    /// </summary>
    public void ClearInput()
    {
        foreach (var b in buttonDownList)
        {
            b.buttonDown = false;
        }

        foreach (var b in buttonUpList)
        {
            b.buttonUp = false;
        }

        buttonDownList.Clear();
        buttonUpList.Clear();
    }

    /// <summary>
    /// The four movement names rebind one keyboard composite part; any other name must be a key of
    /// buttonControls, or the dictionary indexer throws KeyNotFoundException.
    /// </summary>
    public void RebindKey(string keyToRebind)
    {
        InputActionRebindingExtensions.RebindingOperation bindOperation;

        //Suspend active action maps 

        playerInput.actions.FindActionMap("GameActions", false).Disable();
        playerInput.actions.FindActionMap("GUIActions", false).Disable();
        playerInput.actions.FindActionMap("ToggleActions", false).Disable();

        switch (keyToRebind)
        {
            case "MoveForward":
                // WithTargetBinding limits the rebind to the single composite part whose index was
                // found in Start.
                bindOperation = axisControls["MoveVertical"].PerformInteractiveRebinding().WithTargetBinding(moveForwardIndex);
                break;
            case "MoveBackward":
                bindOperation = axisControls["MoveVertical"].PerformInteractiveRebinding().WithTargetBinding(moveBackwardIndex);
                break;
            case "MoveLeft":
                bindOperation = axisControls["MoveHorizontal"].PerformInteractiveRebinding().WithTargetBinding(moveLeftIndex);
                break;
            case "MoveRight":
                bindOperation = axisControls["MoveHorizontal"].PerformInteractiveRebinding().WithTargetBinding(moveRightIndex);
                break;
            default:
                // WithBindingGroup aims the rebind at the action's binding in the Keyboard group,
                // so gamepad bindings are left as they are.
                bindOperation = buttonControls[keyToRebind].action.PerformInteractiveRebinding().WithBindingGroup(keyboardScheme);
                break;
        }

        // The completion handler saves, restores the three maps and disposes the operation, which
        // it reaches through the captured local; Start begins listening for the new key.
        bindOperation.OnComplete(operation =>
        {
            // Runs as a coroutine because SaveBindings yields while the JSON is built.
            StartCoroutine(SaveBindings());

            //Resuspend active action maps 
            playerInput.actions.FindActionMap("GameActions", false).Enable();
            playerInput.actions.FindActionMap("GUIActions", false).Enable();
            playerInput.actions.FindActionMap("ToggleActions", false).Enable();

            bindOperation.Dispose();
        }).Start();
    }

    /// <summary>
    /// Each case applies overridePath to the Dash, Slingshot and ActiveScent bindings picked out by
    /// the "Xbox;PS4" groups value; keyboard bindings are not touched. For example, scheme 1 moves
    /// Dash to the left stick press and puts ActiveScent on the right trigger.
    /// </summary>
    private void UpdateControllerBindingsByScheme(int scheme = 0)
    {
        switch (scheme)
        {
            case 0://Default Scheme
                playerInput.actions["Dash"].Enable();
                playerInput.actions["Dash"].ApplyBindingOverride(new InputBinding()
                {
                    groups = "Xbox;PS4",
                    overridePath = "<Gamepad>/rightTrigger"
                });
                playerInput.actions["Slingshot"].ApplyBindingOverride(new InputBinding()
                {
                    groups = "Xbox;PS4",
                    overridePath = "<Gamepad>/leftTrigger"
                });
                playerInput.actions["ActiveScent"].ApplyBindingOverride(new InputBinding()
                {
                    groups = "Xbox;PS4",
                    overridePath = "<Gamepad>/rightShoulder"
                });
                break;
            case 1://Shortcut Scheme
                playerInput.actions["Dash"].Enable();
                playerInput.actions["Dash"].ApplyBindingOverride(new InputBinding()
                {
                    groups = "Xbox;PS4",
                    overridePath = "<Gamepad>/leftStickPress"
                });
                playerInput.actions["Slingshot"].ApplyBindingOverride(new InputBinding()
                {
                    groups = "Xbox;PS4",
                    overridePath = "<Gamepad>/leftTrigger"
                });
                playerInput.actions["ActiveScent"].ApplyBindingOverride(new InputBinding()
                {
                    groups = "Xbox;PS4",
                    overridePath = "<Gamepad>/rightTrigger"
                });
                break;
            case 2://Boomerang Scheme
                playerInput.actions["Dash"].Enable();
                playerInput.actions["Dash"].ApplyBindingOverride(new InputBinding()
                {
                    groups = "Xbox;PS4",
                    overridePath = "<Gamepad>/rightTrigger"
                });
                playerInput.actions["Slingshot"].ApplyBindingOverride(new InputBinding()
                {
                    groups = "Xbox;PS4",
                    overridePath = "<Gamepad>/leftShoulder"
                });
                playerInput.actions["ActiveScent"].ApplyBindingOverride(new InputBinding()
                {
                    groups = "Xbox;PS4",
                    overridePath = "<Gamepad>/leftTrigger"
                });
                break;
            // Hyper disables Dash entirely, which turns off all of its bindings, keyboard
            // included; every other case enables Dash again before overriding it.
            case 3://Hyper Scheme
                playerInput.actions["Dash"].Disable();
                playerInput.actions["Slingshot"].ApplyBindingOverride(new InputBinding()
                {
                    groups = "Xbox;PS4",
                    overridePath = "<Gamepad>/leftTrigger"
                });
                playerInput.actions["ActiveScent"].ApplyBindingOverride(new InputBinding()
                {
                    groups = "Xbox;PS4",
                    overridePath = "<Gamepad>/rightTrigger"
                });
                break;
            // Any unknown value, and the parameter default of 0, give the same layout as the
            // Default Scheme.
            default:
                playerInput.actions["Dash"].Enable();
                playerInput.actions["Dash"].ApplyBindingOverride(new InputBinding()
                {
                    groups = "Xbox;PS4",
                    overridePath = "<Gamepad>/rightTrigger"
                });
                playerInput.actions["Slingshot"].ApplyBindingOverride(new InputBinding()
                {
                    groups = "Xbox;PS4",
                    overridePath = "<Gamepad>/leftTrigger"
                });
                playerInput.actions["ActiveScent"].ApplyBindingOverride(new InputBinding()
                {
                    groups = "Xbox;PS4",
                    overridePath = "<Gamepad>/rightShoulder"
                });
                break;
        }

        // Runs after whichever case was taken, so ToggleDash is disabled under every scheme.
        playerInput.actions["ToggleDash"].Disable();
    }

    /// <summary>
    /// Collects every binding in every map that has a non-empty overridePath, keyed by binding id;
    /// this includes the gamepad overrides applied by UpdateControllerBindingsByScheme, not only
    /// keyboard rebinds.
    /// </summary>
    IEnumerator SaveBindings()
    {
        var rebinds = new Dictionary<System.Guid, string>();
        var actionMaps = playerInput.actions.actionMaps;

        foreach (var map in actionMaps)
        {
            foreach (var binding in map.bindings)
            {
                if (!string.IsNullOrEmpty(binding.overridePath))
                {
                    // The dictionary indexer means a repeated id keeps the last path seen.
                    rebinds[binding.id] = binding.overridePath;
                }
            }

        }

        var saveKeys = new CMSimpleJSON.JSONClass();

        foreach (var keypair in rebinds)
        {
            // Guids are stored in their string form so LoadBindings can turn them back with
            // Guid.Parse.
            saveKeys[keypair.Key.ToString()] = keypair.Value;
        }

        // asyncStringBuilder is read only after the ASYNCSave yield has finished.
        yield return saveKeys.ASYNCSave();
        PlayerPrefs.SetString(keybindPrefKey, saveKeys.asyncStringBuilder.ToString());
    }

    /// <summary>
    /// Reads the JSON, maps each id to its path and applies it to the matching binding index in
    /// each map, then applies scheme 0. A missing key gives an empty string, so parsing is skipped
    /// but the scheme is still applied.
    /// </summary>
    public void LoadBindings()
    {
        string rebinds = PlayerPrefs.GetString(keybindPrefKey);

        if (!string.IsNullOrEmpty(rebinds))
        {
            var keys = CMSimpleJSON.JSONNode.Parse(rebinds);
            Dictionary<System.Guid, string> newBindings = new Dictionary<System.Guid, string>();

            foreach (var key in keys.AsObject)
            {
                // Guid.Parse throws FormatException on a key that is not a Guid.
                newBindings[System.Guid.Parse(key.Key)] = key.Value;
            }

            // The loop variable is an action map; ApplyBindingOverride(i, ...) indexes that map's
            // own binding list, which is why the counter runs over map bindings.
            foreach (var inputAction in playerInput.actions.actionMaps)
            {
                for (var i = 0; i < inputAction.bindings.Count; i++)
                {
                    if (newBindings.TryGetValue(inputAction.bindings[i].id, out string overridePath))
                    {
                        inputAction.ApplyBindingOverride(
                            i, new InputBinding
                            {
                                overridePath = overridePath
                            });
                    }
                }
            }
        }

        // Called with no argument, so the scheme 0 layout replaces whatever gamepad paths were
        // just loaded for Dash, Slingshot and ActiveScent.
        UpdateControllerBindingsByScheme();
    }

    public bool isController
    {
        get
        {
            // True for any scheme other than "Keyboard".
            return !playerInput.currentControlScheme.Equals(keyboardScheme);
        }
    }

    public InputAction GetAction(string actionName)
    {
        // Returns null before Start; after Start an unknown name throws KeyNotFoundException.
        return axisControls?[actionName];
    }

    public float GetAxisValue(string actionName)
    {
        // Returns 0 before Start; otherwise the action's current float value.
        return axisControls?[actionName].ReadValue<float>() ?? 0;
        
    }

    /// <summary>
    /// Returns "" before Start. With a non-keyboard scheme named S and display text T the result is
    /// "ST", unless omitPrepend is set.
    /// </summary>
    public string GetActionText(string actionName, bool omitPrepend = false)
    {
        string s = "";

        if (buttonControls != null)
        {
            switch (actionName)
            {
                case "MoveForward":
                    // Movement text comes from the resolved control at index 0 or 1 of the
                    // action's controls list, not from the binding display string.
                    s = axisControls["MoveVertical"].controls[1].displayName;
                    break;
                case "MoveBackward":
                    s = axisControls["MoveVertical"].controls[0].displayName;
                    break;
                case "MoveLeft":
                    s = axisControls["MoveHorizontal"].controls[0].displayName;
                    break;
                case "MoveRight":
                    s = axisControls["MoveHorizontal"].controls[1].displayName;
                    break;
                case "LookUp":
                    // The four look entries add a direction word to the display string of the
                    // whole action, so Up and Down share one base text.
                    s = axisControls["LookVertical"].GetBindingDisplayString(InputBinding.DisplayStringOptions.DontIncludeInteractions) + "Up";
                    break;
                case "LookDown":
                    s = axisControls["LookVertical"].GetBindingDisplayString(InputBinding.DisplayStringOptions.DontIncludeInteractions) + "Down";
                    break;
                case "LookLeft":
                    s = axisControls["LookHorizontal"].GetBindingDisplayString(InputBinding.DisplayStringOptions.DontIncludeInteractions) + "Left";
                    break;
                case "LookRight":
                    s = axisControls["LookHorizontal"].GetBindingDisplayString(InputBinding.DisplayStringOptions.DontIncludeInteractions) + "Right";
                    break;
                default:
                    s = buttonControls[actionName].action.GetBindingDisplayString(InputBinding.DisplayStringOptions.DontIncludeInteractions);
                    break;
            }

            // The scheme name is joined with no separator.
            if (!playerInput.currentControlScheme.Equals(keyboardScheme) && !omitPrepend)
            {
                s = playerInput.currentControlScheme + s;
            }
        }
        return s;
    }

    /// <summary>
    /// True only from the press callback until the next LateUpdate; unknown names and calls before
    /// Start give false.
    /// </summary>
    public bool GetButtonDown(string actionName)
    {
        if (buttonControls != null && buttonControls.ContainsKey(actionName) && buttonControls[actionName].buttonDown)
        {
            return true;
        }
        return false;
    }

    public bool GetButtonUp(string actionName)
    {
        if (buttonControls != null && buttonControls.ContainsKey(actionName) && buttonControls[actionName].buttonUp)
        {
            return true;
        }
        return false;
    }

    public bool GetButton(string actionName)
    {
        // Unlike the Down and Up queries there is no ContainsKey check: before Start it returns
        // false, but an unknown name throws KeyNotFoundException.
        return buttonControls?[actionName].buttonHeld ?? false;
    }

    public void AddDownButton(ActionButton button)
    {
        // Skipping duplicates keeps each button listed once per frame.
        if (!buttonDownList.Contains(button))
        {
            buttonDownList.Add(button);
        }
    }

    public void AddUpButton(ActionButton button)
    {
        if (!buttonUpList.Contains(button))
        {
            buttonUpList.Add(button);
        }
    }

    /// <summary>
    /// Removing all overrides also removes the gamepad scheme layout, so the current
    /// ControllerScheme setting is applied again after the saved key is deleted.
    /// </summary>
    [ContextMenu("Reset Keybinds")]
    public void ResetKeybinds()
    {
        foreach (var bind in axisControls)
        {
            bind.Value.RemoveAllBindingOverrides();
        }
        foreach (var bind in buttonControls)
        {
            bind.Value.action.RemoveAllBindingOverrides();
        }
        PlayerPrefs.DeleteKey(keybindPrefKey);

        UpdateControllerBindingsByScheme(Singleton<SettingsManager>.instance.GetSetting(SettingsManager.SettingType.ControllerScheme));
    }

    [ContextMenu("Clear Keybinds")]
    public void ClearKeybinds()
    {
        
    }

    /// <summary>
    /// Turns an action's performed callbacks into down, up and held states.
    /// </summary>
    public class ActionButton
    {
        public ActionButton(InputAction action)
        {
            this.action = action;
            action.performed += Action_performed;
        }

        ~ActionButton()
        {
            action.performed -= Action_performed;
        }

        private void Action_performed(InputAction.CallbackContext obj)
        {
            // A positive value while not held counts as a press. Every other callback counts as a
            // release, which clears held and raises up. Example: a press reads 1 with held false
            // and sets down and held; a later callback reading 0 sets up.
            if (obj.ReadValue<float>() > 0 && !buttonHeld && Singleton<KeybindsManager>.instance != null)
            {
                buttonDown = true;
                buttonHeld = true;
                Singleton<KeybindsManager>.instance.AddDownButton(this);
            }
            else
            {
                buttonHeld = false;
                buttonUp = true;
                Singleton<KeybindsManager>.instance.AddUpButton(this);
            }
        }

        public InputAction action;

        /// <summary>
        /// buttonDown and buttonUp last one frame and are cleared by ClearInput; buttonHeld stays
        /// set until the release callback.
        /// </summary>
        public bool buttonDown;
        public bool buttonUp;
        public bool buttonHeld;
    }
 }

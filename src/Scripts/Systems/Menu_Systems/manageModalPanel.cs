/*
 * Drives one modal dialog with three sub-panels: a vertical banner for browser and apply prompts,
 * a horizontal holder for quit, reset, main-menu and checkpoint prompts, and a notification
 * banner. Each method that opens the dialog turns on the root object, shows one sub-panel, hides
 * the other two, fills its text, shows the matching button container and usually gives it focus.
 * Instance finds the component in the scene and caches it, and OnDestroy clears that cache. Start
 * fills any button reference left empty in the inspector. DisplayConfirmOption* sets
 * waitingForOptionChoice and raises confirmOptionShown; ChoiceConfirm or ChoiceCancel then closes
 * the dialog, clears the flag and raises confirmOptionSelected with the answer.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.UI;

public class manageModalPanel : MonoBehaviour
{
    //the Modal Panel behaves like a singleton
    public delegate void ConfirmOptionSelected(bool confirmed, bool optionalConfirmed);
    /// <summary>
    /// Raised by ChoiceConfirm with true and by ChoiceCancel with false. The second argument is
    /// true only when the checkbox is visible and ticked. The event is static, so listeners
    /// subscribe on the type and do not need a reference to the instance.
    /// </summary>
    public static event ConfirmOptionSelected confirmOptionSelected;

    public delegate void ConfirmOptionShown();
    /// <summary>
    /// Raised at the end of both DisplayConfirmOption variants, after the dialog is visible and
    /// waitingForOptionChoice is already true.
    /// </summary>
    public static event ConfirmOptionShown confirmOptionShown;

    /// <summary>
    /// The Vert pair belongs to the browser panel (ChoiceFeedback, ChoiceApply). The Horiz pair
    /// belongs to the quit panel (ChoiceQuit, ChoiceDefault, ChoiceQuitToMain,
    /// ChoiceLoadCheckpoint). The Notification pair belongs to the notification panel, and
    /// notificationCheckboxTMP labels its checkbox.
    /// </summary>
    public TextMeshProUGUI bigVertTMP, smallVertTMP, bigHorizTMP, smallHorizTMP, bigNotificationTMP, smallNotificationTMP, notificationCheckboxTMP;
    public Text confirmOption_Btn_Text, cancelOption_Btn_Text;
    /// <summary>
    /// Several prompts share one sub-panel, so every opening method hides the other two panels to
    /// keep text from an earlier prompt off screen.
    /// </summary>
    public GameObject modalQuitPanel, modalBrowserPanel, modalNotificationPanel;

    /// <summary>
    /// Most of these buttons are shown or hidden through transform.parent, so the parent container
    /// toggles and not the button itself. The notification buttons and the checkbox are the
    /// exception and toggle their own GameObject.
    /// </summary>
    [Header("Static Buttons")]
    [SerializeField]
    Selectable goToBrowser_Btn;
    [SerializeField]
    Selectable quitGame_Btn;
    [SerializeField]
    Selectable applySoundSettings_Btn;
    [SerializeField]
    Selectable applyVideoSettings_Btn;
    [SerializeField]
    Selectable applyControlSettings_Btn;
    [SerializeField]
    Selectable applyKeybindSettings_Btn;
    [SerializeField]
    Selectable resetSoundSettings_Btn;
    [SerializeField]
    Selectable resetVideoSettings_Btn;
    [SerializeField]
    Selectable resetControlSettings_Btn;
    [SerializeField]
    Selectable resetKeybindSettings_Btn;
    [SerializeField]
    Selectable notificationAknowlegde_Btn;
    [SerializeField]
    Selectable confirmOption_Btn;
    [SerializeField]
    Selectable cancelOption_Btn;
    [SerializeField]
    Toggle option_ChkBx;
    /// <summary>
    /// True only from a DisplayConfirmOption* call until ChoiceConfirm or ChoiceCancel.
    /// DisplayNotification leaves it unchanged.
    /// </summary>
    public bool waitingForOptionChoice = false;
    [Header("Other Buttons")]
    public GameObject modalPanelObject;
    /// <summary>
    /// If set, its Return() runs before the dialog hides on confirm or cancel.
    /// </summary>
    public openModal returnModalButton;
    /// <summary>
    /// Backing field for Instance, shared by every caller of this type.
    /// </summary>
    private static manageModalPanel modalPanel;

    /// <summary>
    /// Unity's bool conversion treats a destroyed component as false, so a stale reference also
    /// triggers a new FindObjectOfType search. If no active instance exists, the error is logged
    /// and null is returned. Callers must handle that null.
    /// </summary>
    public static manageModalPanel Instance()
    {
        if (!modalPanel)
        {
            modalPanel = FindObjectOfType(typeof(manageModalPanel)) as manageModalPanel;
            if (!modalPanel)
                Debug.LogError("There needs to be one active ModalPanel script on a GameObject in your scene.");
        }

        return modalPanel;
    }

    void OnDestroy()
    {
        // Clears the cache only when it points at this object, so destroying a second copy does
        // not drop the live reference.
        if (modalPanel == this) modalPanel = null;
    }

    /// <summary>
    /// Each lookup runs only if the serialized field is empty, and it walks fixed child names. The
    /// named children must exist: Transform.Find returns null for a missing child, and the chained
    /// .transform call then throws. quitToMain_Btn and loadCheckpoint_Btn have no lookup here,
    /// which is why every use of them is null-checked.
    /// </summary>
    void Start()
    {
        // Browser and apply buttons live under modalBrowserPanel at panel_Banner/banner_vert.
        if(goToBrowser_Btn == null) goToBrowser_Btn = modalBrowserPanel.transform.Find("panel_Banner").transform.Find("banner_vert").transform.Find("btn_Feedback").GetComponent<Selectable>();
        if (quitGame_Btn == null) quitGame_Btn = modalQuitPanel.transform.Find("vert_QuitHolder").transform.Find("buttonHolder_Horiz").transform.Find("btn_ConfirmQuit").GetComponent<Selectable>();

        if (applySoundSettings_Btn == null) applySoundSettings_Btn = modalBrowserPanel.transform.Find("panel_Banner").transform.Find("banner_vert").transform.Find("btn_ApplySound").GetComponent<Selectable>();
        if (applyVideoSettings_Btn == null) applyVideoSettings_Btn = modalBrowserPanel.transform.Find("panel_Banner").transform.Find("banner_vert").transform.Find("btn_ApplyVideo").GetComponent<Selectable>();
        if (applyControlSettings_Btn == null) applyControlSettings_Btn = modalBrowserPanel.transform.Find("panel_Banner").transform.Find("banner_vert").transform.Find("btn_ApplyControls").GetComponent<Selectable>();
        if (applyKeybindSettings_Btn == null) applyKeybindSettings_Btn = modalBrowserPanel.transform.Find("panel_Banner").transform.Find("banner_vert").transform.Find("btn_ApplyKeybinds").GetComponent<Selectable>();

        // The reset buttons share the quit panel's buttonHolder_Horiz with btn_ConfirmQuit, so
        // only one of them should be visible at a time.
        if (resetSoundSettings_Btn == null) resetSoundSettings_Btn = modalQuitPanel.transform.Find("vert_QuitHolder").transform.Find("buttonHolder_Horiz").transform.Find("btn_ResetSound").GetComponent<Selectable>();
        if (resetVideoSettings_Btn == null) resetVideoSettings_Btn = modalQuitPanel.transform.Find("vert_QuitHolder").transform.Find("buttonHolder_Horiz").transform.Find("btn_ResetVideo").GetComponent<Selectable>();
        if (resetControlSettings_Btn == null) resetControlSettings_Btn = modalQuitPanel.transform.Find("vert_QuitHolder").transform.Find("buttonHolder_Horiz").transform.Find("btn_ResetControls").GetComponent<Selectable>();
        if (resetKeybindSettings_Btn == null) resetKeybindSettings_Btn = modalQuitPanel.transform.Find("vert_QuitHolder").transform.Find("buttonHolder_Horiz").transform.Find("btn_ResetKeybinds").GetComponent<Selectable>();

        // GetComponentInChildren also checks the named object itself before its children.
        if (notificationAknowlegde_Btn == null) notificationAknowlegde_Btn = modalNotificationPanel.transform.Find("panel_Banner").transform.Find("banner_vert").transform.Find("btn_Close").GetComponentInChildren<Selectable>();
        if (confirmOption_Btn == null) confirmOption_Btn = modalNotificationPanel.transform.Find("panel_Banner").transform.Find("banner_vert").transform.Find("btn_Confirm").GetComponentInChildren<Selectable>();
        if (cancelOption_Btn == null) cancelOption_Btn = modalNotificationPanel.transform.Find("panel_Banner").transform.Find("banner_vert").transform.Find("btn_Cancel").GetComponentInChildren<Selectable>();
        if (option_ChkBx == null) option_ChkBx = modalNotificationPanel.transform.Find("panel_Banner").transform.Find("banner_vert").transform.Find("chkBx_Option").GetComponentInChildren<Toggle>();
    }

    /// <summary>
    /// Shares the browser panel with ChoiceApply, so all four apply containers are hidden and only
    /// the browser container stays visible.
    /// </summary>
    public void ChoiceFeedback()
    {
        modalPanelObject.SetActive(true);

        bigVertTMP.text = "Great\r\nSeasons!";
        smallVertTMP.text = "You are about to Leave the Game\r\nand Open your browser.";

        modalBrowserPanel.gameObject.SetActive(true);
        modalQuitPanel.gameObject.SetActive(false);
        modalNotificationPanel.gameObject.SetActive(false);

        applySoundSettings_Btn.transform.parent.gameObject.SetActive(false);
        applyVideoSettings_Btn.transform.parent.gameObject.SetActive(false);
        applyControlSettings_Btn.transform.parent.gameObject.SetActive(false);
        applyKeybindSettings_Btn.transform.parent.gameObject.SetActive(false);
        goToBrowser_Btn.transform.parent.gameObject.SetActive(true);
        // Focus moves to the container just made visible, so keyboard or gamepad input starts on
        // it.
        goToBrowser_Btn.Select();
    }

    /// <summary>
    /// The main-menu and checkpoint buttons are null-checked because Start never fills them.
    /// </summary>
    public void ChoiceQuit()
    {
        modalPanelObject.SetActive(true);
        bigHorizTMP.text = "Leaving So Soon?";
        smallHorizTMP.text = "Are You Sure you want to Quit?";
        modalBrowserPanel.gameObject.SetActive(false);
        modalQuitPanel.gameObject.SetActive(true);
        modalNotificationPanel.gameObject.SetActive(false);


        quitGame_Btn.transform.parent.gameObject.SetActive(true);
        quitGame_Btn.Select();
        resetSoundSettings_Btn.transform.parent.gameObject.SetActive(false);
        resetVideoSettings_Btn.transform.parent.gameObject.SetActive(false);
        resetControlSettings_Btn.transform.parent.gameObject.SetActive(false);
        resetKeybindSettings_Btn.transform.parent.gameObject.SetActive(false);
        if (quitToMain_Btn != null) quitToMain_Btn.transform.parent.gameObject.SetActive(false);
        if (loadCheckpoint_Btn != null) loadCheckpoint_Btn.transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// applyWhat must exactly match "sound", "video", "controls" or "keybinds", and the match is
    /// case-sensitive. For any other value, such as "Video" or null, the panel and title still
    /// appear, but every container keeps its last state and nothing is selected.
    /// </summary>
    public void ChoiceApply(string applyWhat)
    {
        modalPanelObject.SetActive(true);

        bigVertTMP.text = "Apply \r\n changes?";
        smallVertTMP.text = " ";

        modalBrowserPanel.gameObject.SetActive(true);
        modalQuitPanel.gameObject.SetActive(false);
        modalNotificationPanel.gameObject.SetActive(false);

        if (applyWhat == "sound")
        {
            applySoundSettings_Btn.transform.parent.gameObject.SetActive(true);
            applySoundSettings_Btn.Select();
            applyVideoSettings_Btn.transform.parent.gameObject.SetActive(false);
            applyControlSettings_Btn.transform.parent.gameObject.SetActive(false);
            applyKeybindSettings_Btn.transform.parent.gameObject.SetActive(false);
            goToBrowser_Btn.transform.parent.gameObject.SetActive(false);
        }
        else if (applyWhat == "video")
        {
            applySoundSettings_Btn.transform.parent.gameObject.SetActive(false);
            applyVideoSettings_Btn.transform.parent.gameObject.SetActive(true);
            applyVideoSettings_Btn.Select();
            applyControlSettings_Btn.transform.parent.gameObject.SetActive(false);
            applyKeybindSettings_Btn.transform.parent.gameObject.SetActive(false);
            goToBrowser_Btn.transform.parent.gameObject.SetActive(false);
        }
        else if (applyWhat == "controls")
        {
            applySoundSettings_Btn.transform.parent.gameObject.SetActive(false);
            applyVideoSettings_Btn.transform.parent.gameObject.SetActive(false);
            applyControlSettings_Btn.transform.parent.gameObject.SetActive(true);
            applyControlSettings_Btn.Select();
            applyKeybindSettings_Btn.transform.parent.gameObject.SetActive(false);
            goToBrowser_Btn.transform.parent.gameObject.SetActive(false);
        }
        else if (applyWhat == "keybinds")
        {
            applySoundSettings_Btn.transform.parent.gameObject.SetActive(false);
            applyVideoSettings_Btn.transform.parent.gameObject.SetActive(false);
            applyControlSettings_Btn.transform.parent.gameObject.SetActive(false);
            applyKeybindSettings_Btn.transform.parent.gameObject.SetActive(true);
            applyKeybindSettings_Btn.Select();
            goToBrowser_Btn.transform.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Uses the same four keys as ChoiceApply, and resetWhat is inserted verbatim into the title:
    /// "sound" gives "Reset sound to defaults?". An unmatched value still shows that title but
    /// changes no container and selects nothing.
    /// </summary>
    public void ChoiceDefault(string resetWhat)
    {
        modalPanelObject.SetActive(true);

        bigHorizTMP.text = "Reset " + resetWhat + " to defaults?";
        smallHorizTMP.text = "Changes will be lost.";
        modalQuitPanel.gameObject.SetActive(true);
        modalBrowserPanel.gameObject.SetActive(false);
        modalNotificationPanel.gameObject.SetActive(false);

        if (resetWhat == "sound")
        {
            resetSoundSettings_Btn.transform.parent.gameObject.SetActive(true);
            resetSoundSettings_Btn.Select();
            resetVideoSettings_Btn.transform.parent.gameObject.SetActive(false);
            resetControlSettings_Btn.transform.parent.gameObject.SetActive(false);
            resetKeybindSettings_Btn.transform.parent.gameObject.SetActive(false);
            // Hides the quit container left visible by an earlier ChoiceQuit on this shared
            // holder.
            quitGame_Btn.transform.parent.gameObject.SetActive(false);

            if (quitToMain_Btn != null) quitToMain_Btn.transform.parent.gameObject.SetActive(false);
            if (loadCheckpoint_Btn != null) loadCheckpoint_Btn.transform.parent.gameObject.SetActive(false);
        }
        else if (resetWhat == "video")
        {
            resetSoundSettings_Btn.transform.parent.gameObject.SetActive(false);
            resetVideoSettings_Btn.transform.parent.gameObject.SetActive(true);
            resetVideoSettings_Btn.Select();
            resetControlSettings_Btn.transform.parent.gameObject.SetActive(false);
            resetKeybindSettings_Btn.transform.parent.gameObject.SetActive(false);
            quitGame_Btn.transform.parent.gameObject.SetActive(false);

            if (quitToMain_Btn != null) quitToMain_Btn.transform.parent.gameObject.SetActive(false);
            if (loadCheckpoint_Btn != null) loadCheckpoint_Btn.transform.parent.gameObject.SetActive(false);
        }
        else if (resetWhat == "controls")
        {
            resetSoundSettings_Btn.transform.parent.gameObject.SetActive(false);
            resetVideoSettings_Btn.transform.parent.gameObject.SetActive(false);
            resetControlSettings_Btn.transform.parent.gameObject.SetActive(true);
            resetControlSettings_Btn.Select();
            resetKeybindSettings_Btn.transform.parent.gameObject.SetActive(false);
            quitGame_Btn.transform.parent.gameObject.SetActive(false);

            if (quitToMain_Btn != null) quitToMain_Btn.transform.parent.gameObject.SetActive(false);
            if (loadCheckpoint_Btn != null) loadCheckpoint_Btn.transform.parent.gameObject.SetActive(false);
        }
        else if (resetWhat == "keybinds")
        {
            resetSoundSettings_Btn.transform.parent.gameObject.SetActive(false);
            resetVideoSettings_Btn.transform.parent.gameObject.SetActive(false);
            resetControlSettings_Btn.transform.parent.gameObject.SetActive(false);
            resetKeybindSettings_Btn.transform.parent.gameObject.SetActive(true);
            resetKeybindSettings_Btn.Select();
            quitGame_Btn.transform.parent.gameObject.SetActive(false);

            if (quitToMain_Btn != null) quitToMain_Btn.transform.parent.gameObject.SetActive(false);
            if (loadCheckpoint_Btn != null) loadCheckpoint_Btn.transform.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Raises the event last, after the dialog is hidden and the flag is cleared. Handlers
    /// therefore see a closed dialog, and a handler that opens a new prompt is not undone by the
    /// SetActive(false) above.
    /// </summary>
    public void ChoiceConfirm()
    {
        if (returnModalButton != null) returnModalButton.Return();
        modalPanelObject.SetActive(false);
        waitingForOptionChoice = false;

        // activeSelf checks only the checkbox's own object. After DisplayConfirmOption hides it, a
        // tick left from an earlier checkbox dialog still reports false.
        if (confirmOptionSelected != null) confirmOptionSelected(true, option_ChkBx.gameObject.activeSelf && option_ChkBx.isOn);
    }

    /// <summary>
    /// Same order as ChoiceConfirm, with confirmed set to false. The checkbox state is still
    /// reported, so a listener can use it even on cancel.
    /// </summary>
    public void ChoiceCancel()
    {
        if (returnModalButton != null) returnModalButton.Return();
        modalPanelObject.SetActive(false);
        waitingForOptionChoice = false;

        if (confirmOptionSelected != null) confirmOptionSelected(false, option_ChkBx.gameObject.activeSelf && option_ChkBx.isOn);
    }
    
    /// <summary>
    /// If quitToMain_Btn is unassigned, the quit panel opens with every container hidden and
    /// nothing selected.
    /// </summary>
    public void ChoiceQuitToMain()
    {
        modalPanelObject.SetActive(true);
        bigHorizTMP.text = "Leaving So Soon?";
        smallHorizTMP.text = "This will take you to the Main Menu";
        modalQuitPanel.gameObject.SetActive(true);
        modalBrowserPanel.gameObject.SetActive(false);
        modalNotificationPanel.gameObject.SetActive(false);
        quitGame_Btn.transform.parent.gameObject.SetActive(false);
        resetSoundSettings_Btn.transform.parent.gameObject.SetActive(false);
        resetVideoSettings_Btn.transform.parent.gameObject.SetActive(false);
        resetControlSettings_Btn.transform.parent.gameObject.SetActive(false);
        resetKeybindSettings_Btn.transform.parent.gameObject.SetActive(false);
        if(quitToMain_Btn != null)
        {
            quitToMain_Btn.transform.parent.gameObject.SetActive(true);
            quitToMain_Btn.Select();
        }
        if(loadCheckpoint_Btn != null)
        {
            loadCheckpoint_Btn.transform.parent.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// The title is blanked, so only the warning in the body shows.
    /// </summary>
    public void ChoiceLoadCheckpoint()
    {
        modalPanelObject.SetActive(true);
        bigHorizTMP.text = "";
        smallHorizTMP.text = "Any unsaved progress will be lost.";
        modalQuitPanel.gameObject.SetActive(true);
        modalBrowserPanel.gameObject.SetActive(false);
        modalNotificationPanel.gameObject.SetActive(false);
        quitGame_Btn.transform.parent.gameObject.SetActive(false);
        resetSoundSettings_Btn.transform.parent.gameObject.SetActive(false);
        resetVideoSettings_Btn.transform.parent.gameObject.SetActive(false);
        resetControlSettings_Btn.transform.parent.gameObject.SetActive(false);
        resetKeybindSettings_Btn.transform.parent.gameObject.SetActive(false);
        if (quitToMain_Btn != null)
        {
            quitToMain_Btn.transform.parent.gameObject.SetActive(false);
        }
        if (loadCheckpoint_Btn != null)
        {
            loadCheckpoint_Btn.transform.parent.gameObject.SetActive(true);
            loadCheckpoint_Btn.Select();
        }
    }

    /// <summary>
    /// These two have no hierarchy fallback in Start and may stay null.
    /// </summary>
    [SerializeField]
    Selectable quitToMain_Btn;
    [SerializeField]
    Selectable loadCheckpoint_Btn;

    /// <summary>
    /// Shows only the acknowledge button. It neither sets waitingForOptionChoice nor raises either
    /// event.
    /// </summary>
    public void DisplayNotification(string titleText, string bodyText)
    {
        modalPanelObject.SetActive(true);
        bigNotificationTMP.text = titleText;
        smallNotificationTMP.text = bodyText;
        modalBrowserPanel.gameObject.SetActive(false);
        modalQuitPanel.gameObject.SetActive(false);
        modalNotificationPanel.gameObject.SetActive(true);

        notificationAknowlegde_Btn.gameObject.SetActive(true);
        confirmOption_Btn.gameObject.SetActive(false);
        cancelOption_Btn.gameObject.SetActive(false);
        option_ChkBx.gameObject.SetActive(false);

        // Navigation is a struct, so it is copied, edited and assigned back. Clearing selectOnUp
        // stops Up from reaching the checkbox, which is hidden here but may still be the target
        // left by DisplayConfirmOptionWithCheckbox.
        Navigation nav = confirmOption_Btn.navigation;
        nav.selectOnUp = null;
        confirmOption_Btn.navigation = nav;
        nav = cancelOption_Btn.navigation;
        nav.selectOnUp = null;
        cancelOption_Btn.navigation = nav;

        notificationAknowlegde_Btn.Select();
    }

    /// <summary>
    /// Like DisplayNotification, but shows the confirm and cancel buttons and waits for a choice.
    /// Cancel gets the first focus, so an immediate submit answers false.
    /// </summary>
    public void DisplayConfirmOption(string titleText, string bodyText)
    {
        modalPanelObject.SetActive(true);
        bigNotificationTMP.text = titleText;
        smallNotificationTMP.text = bodyText;
        modalBrowserPanel.gameObject.SetActive(false);
        modalQuitPanel.gameObject.SetActive(false);
        modalNotificationPanel.gameObject.SetActive(true);

        notificationAknowlegde_Btn.gameObject.SetActive(false);
        confirmOption_Btn.gameObject.SetActive(true);
        cancelOption_Btn.gameObject.SetActive(true);
        option_ChkBx.gameObject.SetActive(false);

        Navigation nav = confirmOption_Btn.navigation;
        nav.selectOnUp = null;
        confirmOption_Btn.navigation = nav;
        nav = cancelOption_Btn.navigation;
        nav.selectOnUp = null;
        cancelOption_Btn.navigation = nav;

        waitingForOptionChoice = true;
        cancelOption_Btn.Select();

        if (confirmOptionShown != null) confirmOptionShown();
    }

    /// <summary>
    /// Same as DisplayConfirmOption, but also shows the checkbox with its label and a starting
    /// value. Up from either button now leads to the checkbox.
    /// </summary>
    public void DisplayConfirmOptionWithCheckbox(string titleText, string bodyText, string checkboxText, bool defaultCheckboxState)
    {
        modalPanelObject.SetActive(true);
        bigNotificationTMP.text = titleText;
        smallNotificationTMP.text = bodyText;
        modalBrowserPanel.gameObject.SetActive(false);
        modalQuitPanel.gameObject.SetActive(false);
        modalNotificationPanel.gameObject.SetActive(true);

        notificationAknowlegde_Btn.gameObject.SetActive(false);
        confirmOption_Btn.gameObject.SetActive(true);
        cancelOption_Btn.gameObject.SetActive(true);
        option_ChkBx.gameObject.SetActive(true);
        // Reset on every call, so a tick from the previous dialog does not carry over into this
        // one.
        option_ChkBx.isOn = defaultCheckboxState;
        notificationCheckboxTMP.text = checkboxText;

        Navigation nav = confirmOption_Btn.navigation;
        nav.selectOnUp = option_ChkBx;
        confirmOption_Btn.navigation = nav;
        nav = cancelOption_Btn.navigation;
        nav.selectOnUp = option_ChkBx;
        cancelOption_Btn.navigation = nav;

        waitingForOptionChoice = true;
        cancelOption_Btn.Select();

        if (confirmOptionShown != null) confirmOptionShown();
    }
}

/*
 * Opens one kind of confirmation dialog on manageModalPanel_V2 and supplies the work that runs if
 * the user confirms. Awake resolves the panel and settings singletons and binds each UnityAction
 * field to a Test_ method. EnumModalFunction, or modalOptionsQuitToMain and modalOptionsFeedback
 * for dialogs that need a level name or URL, calls Leave and passes those actions to the panel.
 * Each confirm action does its work and then calls ChoiceCancel, which calls Return here to
 * restore this button's group and selection.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.AI;

public class openModal_v2 : MonoBehaviour
{

    public CanvasGroup    myCanvasGroup;

    public Selectable returnSelectable;

    private manageModalPanel_V2 modalPanel;
    private modalSettingsControl modalSettings;

    /// <summary>
    /// Both strings are stored when a dialog opens and read later by the confirm actions.
    /// </summary>
    public string assignSetting, assignURL;

    /// <summary>
    /// Chooses which checkpoint Test_LoadCheckpoint_Function reverts to: false uses the last
    /// checkpoint, and true uses the last soft checkpoint.
    /// </summary>
    bool softLoad;

    public string assignLevelName;

    /// <summary>
    /// When true, returning to the main menu disables all player controls before the level load
    /// starts.
    /// </summary>
    public bool lockControlsOnStart;

    private LoadCheckpoint loadCheckpoint;

    private PauseManager pauseManager;


    public ModalOptions myModalOptions;

    /// <summary>
    /// Bound once in Awake, so the same delegates are handed to the panel on every call.
    /// </summary>
    UnityAction myQuitGameAction;
    UnityAction myLoadCheckpointAction;
    UnityAction myQuitToMainAction;
    UnityAction myResetSoundAction;
    UnityAction myResetVideoAction;
    UnityAction myResetControlsAction;
    UnityAction myResetKeybindsAction;
    UnityAction myResetAllAction;
    UnityAction myLeaveFeedbackAction;
    UnityAction myApplySoundAction;
    UnityAction myApplyVideoAction;
    UnityAction myApplyControlsAction;
    UnityAction myApplyKeybindsAction;

    /// <summary>
    /// Unity serializes enum fields by their numeric value, so changing these numbers changes what
    /// existing inspector assignments select.
    /// </summary>
    public enum ModalOptions {
        Quit = 0,
        QuitMain = 1,
        Checkpoint = 2,
        DefaultAll = 3,
        DefaultSound = 4,
        DefaultGraphics = 5,
        DefaultControls = 6,
        DefaultKeybinds = 7,
        ApplyAll = 8,
        ApplyGraphics = 9,
        ApplySound = 10,
        ApplyControls = 11,
        ApplyKeybinds= 12,
        Feedback = 13
    }


    /// <summary>
    /// Both singletons are resolved here, so they must be active in the scene when this object
    /// awakes.
    /// </summary>
    void Awake ()
    {
        modalPanel = manageModalPanel_V2.Instance ();
        modalSettings = modalSettingsControl.Instance();


        if (returnSelectable == null)
        {
            returnSelectable = GetComponent<Selectable>();
        }


        myQuitGameAction = Test_QuitGame_Function;
        myLoadCheckpointAction = Test_LoadCheckpoint_Function;
        myQuitToMainAction = Test_QuitToMain_Function;

        myResetSoundAction = Test_ResetSound_Function;
        myResetVideoAction = Test_ResetVideo_Function;
        myResetControlsAction = Test_ResetControls_Function;
        myResetKeybindsAction = Test_ResetKeybinds_Function;
        myResetAllAction = Test_ResetAll_Function;

        myLeaveFeedbackAction = Test_LeaveFeedback_Function;

        myApplySoundAction = Test_ApplySound_Function;
        myApplyVideoAction = Test_ApplyVideo_Function;
        myApplyControlsAction = Test_ApplyControls_Function;
        myApplyKeybindsAction = Test_ApplyKeybinds_Function;

    }


   // Use this function for all inputs of the new direct function ----->
public void EnumModalFunction() {

    // The Default and Apply cases pass all actions plus a key string; for example, DefaultGraphics
    // sends "video", so the panel attaches myResetVideoAction. QuitMain, ApplyAll and Feedback
    // have no case here and reach the warning.
    switch (myModalOptions)
    {
    case ModalOptions.Quit:
        Leave();
        modalPanel.ChoiceQuit (myQuitGameAction);
        break;

    case ModalOptions.Checkpoint:
        Leave();
        modalPanel.ChoiceLoadCheckpoint (myLoadCheckpointAction);
        break;

    case ModalOptions.DefaultAll:
        Leave();
        modalPanel.ChoiceDefault ("all", myResetSoundAction, myResetVideoAction, myResetControlsAction, myResetKeybindsAction, myResetAllAction);
        break;

    case ModalOptions.DefaultControls:
        Leave();
        modalPanel.ChoiceDefault ("controls", myResetSoundAction, myResetVideoAction, myResetControlsAction, myResetKeybindsAction, myResetAllAction);
        break;

    case ModalOptions.DefaultGraphics:
        Leave();
        modalPanel.ChoiceDefault ("video", myResetSoundAction, myResetVideoAction, myResetControlsAction, myResetKeybindsAction, myResetAllAction);
        break;

    case ModalOptions.DefaultSound:
        Leave();
        modalPanel.ChoiceDefault ("sound", myResetSoundAction, myResetVideoAction, myResetControlsAction, myResetKeybindsAction, myResetAllAction);
        break;

    case ModalOptions.DefaultKeybinds:
        Leave();
        modalPanel.ChoiceDefault ("keybinds", myResetSoundAction, myResetVideoAction, myResetControlsAction, myResetKeybindsAction, myResetAllAction);
        break;

    case ModalOptions.ApplySound:
        Leave();
        modalPanel.ChoiceApply ("applySound", myApplySoundAction, myApplyVideoAction, myApplyControlsAction, myApplyKeybindsAction);
        break;

    case ModalOptions.ApplyGraphics:
        Leave();
        modalPanel.ChoiceApply ("applyVideo", myApplySoundAction, myApplyVideoAction, myApplyControlsAction, myApplyKeybindsAction);
        break;

    case ModalOptions.ApplyControls:
        Leave();
        modalPanel.ChoiceApply ("applyControls", myApplySoundAction, myApplyVideoAction, myApplyControlsAction, myApplyKeybindsAction);
        break;

    case ModalOptions.ApplyKeybinds:
        Leave();
        modalPanel.ChoiceApply ("applyKeybinds", myApplySoundAction, myApplyVideoAction, myApplyControlsAction, myApplyKeybindsAction);
        break;



    default:
        Debug.LogWarning ("Unknown Input Function", this);
        break;
    }

    // Runs after every branch, including the warning, at the moment the dialog opens rather than
    // when its primary button is pressed.
    Singleton<SettingsManager>.instance.SaveSettings ();


}



    /// <summary>
    /// Stores the target level for Test_QuitToMain_Function before opening the dialog.
    /// </summary>
    public void modalOptionsQuitToMain(string levelName){
        assignLevelName = levelName;
        Leave();
        modalPanel.ChoiceQuitToMain (myQuitToMainAction);
    }


  public void Test_QuitGame_Function () {
       Application.Quit();
  }


  /// <summary>
  /// Runs in this order: controls are optionally locked, the fade-and-load begins, ChoiceCancel
  /// closes the dialog, and the pause menu is hidden.
  /// </summary>
  public void Test_QuitToMain_Function () {
   

   
    if (lockControlsOnStart){
      Singleton<ControlManager>.instance.DisableAllPlayerControls();

    }
    
      ScreenFade.LoadLevel(assignLevelName);

      modalPanel.ChoiceCancel();

      Singleton<PauseManager>.instance.HideMenu();

  }

  /// <summary>
  /// Reverts the journal before loading the save, then closes the dialog and unpauses.
  /// </summary>
  public void Test_LoadCheckpoint_Function () {

      if (!softLoad){
          Singleton<JournalManager>.instance.RevertToLastCheckPoint();
          Singleton<SaveManager>.instance.LoadLastCheckpoint ();
  
      } else {
         Singleton<JournalManager>.instance.RevertToLastSoftCheckPoint();
          Singleton<SaveManager>.instance.LoadLastSoftCheckpoint();

      }

      modalPanel.ChoiceCancel();

      Singleton<PauseManager>.instance.Unpause ();
  
  }

    /// <summary>
    /// Each reset action restores one settings group to its defaults and then closes the dialog.
    /// </summary>
    void Test_ResetSound_Function () {
        Singleton<SettingsManager>.instance.DefaultSoundSettings ();
        modalPanel.ChoiceCancel();
    }
    void Test_ResetVideo_Function () {
        Singleton<SettingsManager>.instance.DefaultGraphicsSettings ();
        modalPanel.ChoiceCancel();
    }
    void Test_ResetControls_Function () {
        Singleton<SettingsManager>.instance.DefaultControlsSettings ();
        modalPanel.ChoiceCancel();
    }
    void Test_ResetKeybinds_Function () {
        Singleton<KeybindsManager>.instance.ResetKeybinds();
        modalPanel.ChoiceCancel();
    }
    void Test_ResetAll_Function () {
        Singleton<SettingsManager>.instance.DefaultSettings ();
        modalPanel.ChoiceCancel();
    }

    /// <summary>
    /// Keeps the URL for Test_LeaveFeedback_Function, which opens it only after the user confirms.
    /// </summary>
    public void modalOptionsFeedback(string inputURL){
        assignURL = inputURL;
        Leave();
        modalPanel.ChoiceFeedback (myLeaveFeedbackAction);
    }

    public void Test_LeaveFeedback_Function (){
        // Calling Leave again re-registers this object just before ChoiceCancel calls Return, so
        // focus comes back here after the browser opens.
        Leave();
        Application.OpenURL(assignURL);
        modalPanel.ChoiceCancel();
    }

    /// <summary>
    /// Each apply action forwards its key string to modalSettingsControl, which saves the matching
    /// panel, and then closes the dialog.
    /// </summary>
    public void Test_ApplySound_Function () {
        
        modalSettings.inputModalAction("applySound");
        modalPanel.ChoiceCancel();
    }
    void Test_ApplyVideo_Function () {
        modalSettings.inputModalAction("applyVideo");
        modalPanel.ChoiceCancel();
    }
    void Test_ApplyControls_Function () {
        modalSettings.inputModalAction("applyControls");
        modalPanel.ChoiceCancel();
    }
    void Test_ApplyKeybinds_Function () {
        modalSettings.inputModalAction("applyKeybinds");
        modalPanel.ChoiceCancel();
    }




/// <summary>
/// Disables the CanvasGroup only when one is assigned, and always registers this object with the
/// panel.
/// </summary>
public void Leave()
    {
    
        if (myCanvasGroup != null)
        {
            myCanvasGroup.interactable = false;
        }
        modalPanel.returnModalButton = this;
    }
    /// <summary>
    /// Reverses Leave when reached through manageModalPanel_V2.ChoiceCancel; each step is skipped
    /// when its field is null.
    /// </summary>
    public void Return()
    {
        if (myCanvasGroup != null)
        {
            myCanvasGroup.interactable = true;
        }

        if (returnSelectable != null)
        {
            returnSelectable.Select();
        }
    }
}

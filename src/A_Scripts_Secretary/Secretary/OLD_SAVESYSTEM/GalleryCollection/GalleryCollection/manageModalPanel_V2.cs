/*
 * Drives one shared confirmation dialog that has a vertical and a horizontal layout. Each Choice
 * method shows the dialog, fills one layout's heading, body and button captions, hides the other
 * layout, and replaces the primary button's listeners with the action the caller passes in.
 * SetupCancelListener wires the matching secondary button to ChoiceCancel. Callers reach the
 * component through Instance, which finds it in the scene once and caches it. ChoiceCancel hands
 * focus back to the openModal_v2 stored in returnModalButton and then hides the dialog; it also
 * runs when the pause event reports unpausing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;




public class manageModalPanel_V2 : MonoBehaviour {

    [Header("Modal Text")]
    public TextMeshProUGUI bigVertTMP;
    public TextMeshProUGUI smallVertTMP;
    public TextMeshProUGUI bigHorizTMP;
    public TextMeshProUGUI smallHorizTMP;
    public GameObject modalHorizPanel;
    public GameObject modalVertPanel;
    public GameObject modalPanelObject;

    /// <summary>
    /// Set by openModal_v2.Leave before a Choice method runs, and used by ChoiceCancel to call
    /// Return. It is not cleared afterwards, so the last caller stays registered until another
    /// Leave replaces it.
    /// </summary>
    public openModal_v2 returnModalButton;
    
    /// <summary>
    /// Filled lazily by Instance. Unity's overloaded null check in !modalPanel also treats a
    /// destroyed component as missing, so a fresh search runs in that case.
    /// </summary>
    private static manageModalPanel_V2 modalPanel;
    
    
    [Header("Modal Buttons")]
    public Button primaryHorizModal_Btn;
    public Button secondaryHorizModal_Btn;
    public Text primaryHoriz_BtnTxt;
    public Text secondaryHoriz_BtnTxt;

    public Button primaryVertModal_Btn;
    public Button secondaryVertModal_Btn;
    public Text primaryVert_BtnTxt;
    public Text secondaryVert_BtnTxt;

    /// <summary>
    /// Searches the scene only when the cache is empty, then returns the cached component. If no
    /// active instance exists, it logs an error and returns null.
    /// </summary>
    public static manageModalPanel_V2 Instance ()
    {
        if (!modalPanel)
        {
            modalPanel = FindObjectOfType (typeof(manageModalPanel_V2)) as manageModalPanel_V2;
            if (!modalPanel)
                Debug.LogError ("There needs to be one active ModalPanel script on a GameObject in your scene.");
        }

        return modalPanel;
    }

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable keeps the static event from calling this
    /// component while it is disabled or destroyed.
    /// </summary>
    void OnEnable()
    {
        PauseManager.pauseEvent += PauseManagerOnpauseEvent;
    }

    void OnDisable()
    {
        PauseManager.pauseEvent -= PauseManagerOnpauseEvent;
    }

    /// <summary>
    /// Only the unpause transition closes the dialog, so resuming play never leaves a confirmation
    /// open. Pausing does nothing here.
    /// </summary>
    void PauseManagerOnpauseEvent(bool paused)
    {
        if(!paused) ChoiceCancel();
    }

    /// <summary>
    /// Uses the vertical layout. RemoveAllListeners drops the action from any earlier dialog, so
    /// only leaveFeedbackEvent runs on the primary click.
    /// </summary>
    public void ChoiceFeedback(UnityAction leaveFeedbackEvent)
    {
        modalPanelObject.SetActive (true);




        bigVertTMP.text = "Wot,\r\nWot!";
        smallVertTMP.text = "You are about to leave the game\r\n"+
        "and open your browser.";
        
        primaryVert_BtnTxt.text = "Continue";
        secondaryVert_BtnTxt.text = "Cancel";

        modalVertPanel.gameObject.SetActive(true);
        modalHorizPanel.gameObject.SetActive(false);
        primaryVertModal_Btn.onClick.RemoveAllListeners ();
        primaryVertModal_Btn.onClick.AddListener (leaveFeedbackEvent);

        SetupCancelListener(1);
    }

    /// <summary>
    /// All four actions are passed in, but only one is attached, chosen by exact match on
    /// applyWhat; for example, "applyVideo" attaches applyVideoEvent. Any other value leaves the
    /// primary button with no listener, because it was cleared just before.
    /// </summary>
    public void ChoiceApply (string applyWhat, UnityAction applySoundEvent, UnityAction applyVideoEvent, UnityAction applyControlsEvent, UnityAction applyKeybindsEvent)
    {
        modalPanelObject.SetActive (true);

        bigVertTMP.text = "Apply \r\n changes?";
        smallVertTMP.text = " ";
        primaryVert_BtnTxt.text = "Apply";
        secondaryVert_BtnTxt.text = "Cancel";

        modalVertPanel.gameObject.SetActive(true);
        modalHorizPanel.gameObject.SetActive(false);
        primaryVertModal_Btn.onClick.RemoveAllListeners ();

        SetupCancelListener(1);

        if ( applyWhat == "applySound"){
            primaryVertModal_Btn.onClick.AddListener (applySoundEvent);

        }else if ( applyWhat == "applyVideo"){
            primaryVertModal_Btn.onClick.AddListener (applyVideoEvent);

        }else if ( applyWhat == "applyControls"){
            primaryVertModal_Btn.onClick.AddListener (applyControlsEvent);

        }else if ( applyWhat == "applyKeybinds"){
            primaryVertModal_Btn.onClick.AddListener (applyKeybindsEvent);

        }
    }
 
    public void ChoiceQuit (UnityAction quitGameEvent)
    {
        modalPanelObject.SetActive (true);
        bigHorizTMP.text = "Leaving so soon?";
        smallHorizTMP.text = "Are you sure you want to quit?";
        primaryHoriz_BtnTxt.text = "Quit";
        secondaryHoriz_BtnTxt.text = "Cancel";
        modalHorizPanel.gameObject.SetActive(true);
        modalVertPanel.gameObject.SetActive(false);
        primaryHorizModal_Btn.onClick.RemoveAllListeners ();
        primaryHorizModal_Btn.onClick.AddListener (quitGameEvent);
        SetupCancelListener(0);
    }

      /// <summary>
      /// resetWhat is shown in the heading, so "all" gives "Reset all to defaults?". It is also
      /// matched against five lowercase strings to pick the primary action. Any other value shows
      /// the text but attaches nothing.
      /// </summary>
      public void ChoiceDefault (string resetWhat, UnityAction resetSoundEvent, UnityAction resetVideoEvent, UnityAction resetControlsEvent, UnityAction resetKeybindsEvent, UnityAction resetAllEvent)
    {
        modalPanelObject.SetActive (true);
        bigHorizTMP.text = "Reset "+resetWhat+" to defaults?";
        smallHorizTMP.text = "Changes will be lost.";
        modalHorizPanel.gameObject.SetActive(true);
        modalVertPanel.gameObject.SetActive(false);
        primaryHoriz_BtnTxt.text = "Reset";
        secondaryHoriz_BtnTxt.text = "Cancel";

        SetupCancelListener(0);
        primaryHorizModal_Btn.onClick.RemoveAllListeners ();

        if (resetWhat == "sound"){
            primaryHorizModal_Btn.onClick.AddListener (resetSoundEvent);

        }else if (resetWhat == "video"){
            primaryHorizModal_Btn.onClick.AddListener (resetVideoEvent);

        }else if (resetWhat == "controls"){
            primaryHorizModal_Btn.onClick.AddListener (resetControlsEvent);

        }else if (resetWhat == "keybinds"){
            primaryHorizModal_Btn.onClick.AddListener (resetKeybindsEvent);

        }else if (resetWhat == "all"){
            primaryHorizModal_Btn.onClick.AddListener (resetAllEvent);

        }
        
    }


        public void ChoiceLoadCheckpoint(UnityAction loadCheckpointEvent)
    {

        modalPanelObject.SetActive (true);
        bigHorizTMP.text = "Are you sure?";
        smallHorizTMP.text = "Any unsaved progress will be lost.";
        primaryHoriz_BtnTxt.text = "Continue";
        secondaryHoriz_BtnTxt.text = "Cancel";
        modalHorizPanel.gameObject.SetActive(true);
        modalVertPanel.gameObject.SetActive(false);
        primaryHorizModal_Btn.onClick.RemoveAllListeners ();
        primaryHorizModal_Btn.onClick.AddListener (loadCheckpointEvent);
        SetupCancelListener(0);
    }

      public void ChoiceQuitToMain (UnityAction quitToMainEvent)
    {
        modalPanelObject.SetActive (true);
        bigHorizTMP.text = "Leaving so soon?";
        smallHorizTMP.text = "This will take you to the main menu";
        modalHorizPanel.gameObject.SetActive(true);
        modalVertPanel.gameObject.SetActive(false);
        primaryHoriz_BtnTxt.text = "Quit";
        secondaryHoriz_BtnTxt.text = "Cancel";
        primaryHorizModal_Btn.onClick.RemoveAllListeners ();
        primaryHorizModal_Btn.onClick.AddListener (quitToMainEvent);
        SetupCancelListener(0);
    }

   /// <summary>
   /// 0 rewires the horizontal cancel button and 1 the vertical one; other values change nothing.
   /// Clearing first stops repeated dialogs from stacking duplicate ChoiceCancel listeners.
   /// </summary>
   public void SetupCancelListener (int whichModal)
    {
            if (whichModal == 0 ){
        secondaryHorizModal_Btn.onClick.RemoveAllListeners ();
            
        secondaryHorizModal_Btn.onClick.AddListener (ChoiceCancel);

            }
            if (whichModal == 1 ){
                                    secondaryVertModal_Btn.onClick.RemoveAllListeners ();
            
        secondaryVertModal_Btn.onClick.AddListener (ChoiceCancel);

            }
} 


    /// <summary>
    /// Restores the opener's interactivity and selection before hiding, so focus lands back on the
    /// button that opened the dialog. The confirm actions in openModal_v2 also end by calling this.
    /// </summary>
    public void ChoiceCancel ()
    {
        if(returnModalButton != null) returnModalButton.Return();
        
        modalPanelObject.SetActive (false);
    }
}

/*
 * Runs the in-game notebook overlay. It opens, switches and closes its panels from keybinds, and
 * while it is open it takes away player controls, the HUD and pausing, then gives them back on
 * close. Journal popups are queued in popupQueue: the head entry is shown with a sound, and the
 * toast animator receives the queue length as a stack count. Dialog start and stop hold back and
 * resume the queue. Opening and closing run as coroutines that wait frames between steps, so a
 * call to ShowPanel or Hide takes effect only on later frames. The class also picks the map sprite
 * for the active scene, forwards map reveal calls to the map panel, and saves and loads biography
 * unlock flags as flat JSON keys indexed by list position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CMSimpleJSON;
using DarkTonic.MasterAudio;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
 
public class NotebookManager : Singleton<NotebookManager> 
{
    /// <summary>
    /// Name of the integer animator parameter on toastAnimator that receives how many popups are
    /// queued.
    /// </summary>
    private string toastCount = "PopupStack";

    public CanvasGroup mainCanvasGroup = null;
    public PanelManager panels = null;
    public Animator toastAnimator = null;
    public TMP_Text popupText = null;
    public Image mapImage = null;
    public PlayerInventory playerInv = null;
    public DocumentUIManager loreUIManager = null;

    /// <summary>
    /// UpdateMapImage scans these in order and uses the first entry whose scene matches the active
    /// scene name; mapImageName is a path under a Resources/LevelMaps folder.
    /// </summary>
    public SceneMapRelation[] sceneMapRelations = null;

    /// <summary>
    /// These strings are what PanelManager is asked to show, find or test, so each must match a
    /// panel name registered there.
    /// </summary>
    public string mapPanelName = "MapPanel";
    public string objectivePanelName = "ObjectivesPanel";
    public string progressPanelName = "ProgressPanel";
    public string documentsPanelName = "DocumentsPanel";
    public string scentsPanelName = "ScentsPanel";
    public string biographiesPanelName = "BiographiesPanel";

    /// <summary>
    /// After a panel opens, its toggle is selected and switched on so the tab row matches the shown
    /// panel.
    /// </summary>
    public Toggle mapPanelButton = null;
    public Toggle objectivePanelButton = null;
    public Toggle progressPanelButton = null;
    public Toggle documentsPanelButton = null;
    public Toggle scentsPanelButton = null;
    public Toggle biographiesPanelButton = null;

    // Info popups are queued and run through in the order added
    // Some popups can end up out of order because they are started by coroutines and async events
    // These variables keep track of the info popups being displayed and the popups waiting
    [SerializeField] protected NotebookMapPanel myMapPanel = null;
    /// <summary>
    /// Starts as None, the enum's zero value, so the first open by the notebook key falls back to
    /// the Map panel.
    /// </summary>
    private NotebookPanel lastOpenedPanel;
    /// <summary>
    /// Index 0 is the popup currently displayed; later entries wait behind it.
    /// </summary>
    [SerializeField] private List<PopupInfo> popupQueue;
    public Animator[] notebookAnimators;

    // Event Sounds
    [Header("Event Sounds")]
    [SoundGroup]
    public string openSound;
    [SoundGroup]
    public string closeSound;
    [SoundGroup]
    public string changeTabSound;
    [SoundGroup]
    public string infoPopupSound;
    [SoundGroup]
    public string objectiveObtainedPopupSound;
    [SoundGroup]
    public string objectiveCompletePopupSound;

    /// <summary>
    /// The same array is passed to both DisablePlayerControls and EnablePlayerControls, with this
    /// component as the owner, so opening and closing act on the same set of controls.
    /// </summary>
    ControlManager.ControlType[] controlsToDisableWhileNotebookActive = new ControlManager.ControlType[]{
        ControlManager.ControlType.Movement,
        ControlManager.ControlType.Camera,
        ControlManager.ControlType.Interaction,
        ControlManager.ControlType.Mobility,
        ControlManager.ControlType.Tools,
        ControlManager.ControlType.Grouping,
        ControlManager.ControlType.Lantern,
        ControlManager.ControlType.ActiveSense
    };

    [Header("Critter Tab Variables")]
    public Sprite unknownPreference;
    public Sprite lockedCardSprite;
    public Sprite jesterSprite;
    public Sprite knightSprite;
    public Sprite philosopherSprite;
    public Sprite wardenSprite;
    public Sprite actsOfServiceSprite;
    public Sprite giftsSprite;
    public Sprite qualityTimeSprite;
    public Sprite wordsOfAffirmationSprite;
    public Sprite kingSprite;
    public Sprite sageSprite;
    public Sprite scholarSprite;
    public Sprite shepherdSprite;
    [ArrayElementTitle("character")]
    public List<BiographyData> biographyData;

    // Journal Events

    public bool documentShowing = false;
    public bool scentShowing = false;
    public bool biographyShowing = false;

    /// <summary>
    /// pauseToasts is true while a dialog runs. waitingToStart is true during the two-frame delay
    /// before a batch of popups is shown.
    /// </summary>
    bool pauseToasts = false;
    bool waitingToStart = false;

    public delegate void NotebookOpened();
    public static event NotebookOpened notebookOpened;

    public delegate void NotebookPanelOpened(NotebookPanel openedPanel);
    public static event NotebookPanelOpened notebookPanelOpened;

    public delegate void NotebookClosed();
    public static event NotebookClosed notebookClosed;


    public bool detailPageShowing 
    { 
        get { return documentShowing || scentShowing || biographyShowing; }
    }

    /// <summary>
    /// Replacing popupQueue here drops anything left queued from before the component was disabled.
    /// </summary>
    private void OnEnable()
    {
        JournalManager.newObjectivePopup += NewObjectivePopup;
        SceneManager.activeSceneChanged += SceneChanged;
        DialogManager.dialogStarted += DialogStarted;
        DialogManager.dialogStopped += DialogStopped;                

        popupQueue = new List<PopupInfo>();

        StartCoroutine("PauseHide");
    }

    /// <summary>
    /// Rebinds every notebook animator and yields a frame after the 1st, 5th, 9th and later every
    /// fourth one (i is 0, 4, 8 when tested), which spreads the work over frames. After one more
    /// frame it hides the notebook, so the overlay starts closed.
    /// </summary>
    private IEnumerator PauseHide()
    {
        int i = 0;
        foreach (Animator a in notebookAnimators)
        {
            a.Rebind();
            if (i++ % 4 == 0)
            {
                yield return null;
            }
        }
        yield return null;

        Hide();
    }

    /// <summary>
    /// Unsubscribes the same four handlers OnEnable adds, so a disabled manager gets no static
    /// events.
    /// </summary>
    private void OnDisable()
    {
        JournalManager.newObjectivePopup -= NewObjectivePopup;
        SceneManager.activeSceneChanged -= SceneChanged;
        DialogManager.dialogStarted -= DialogStarted;
        DialogManager.dialogStopped -= DialogStopped;
    }

    /// <summary>
    /// Popups still queue during dialog, but WaitToStartPopup will not show them while this flag is
    /// set.
    /// </summary>
    void DialogStarted()
    {
        pauseToasts = true;
    }

    /// <summary>
    /// If the two-frame wait is still pending, that coroutine shows the queue itself, so it is
    /// skipped here to avoid starting the display twice.
    /// </summary>
    void DialogStopped()
    {
        pauseToasts = false;
        if (popupQueue != null && popupQueue.Count > 0 && !waitingToStart)
        {
            ShowPopupQueue();
        }
    }

    /// <summary>
    /// Updates the map for the new scene and discards all queued popups, so toasts from the old
    /// scene are not carried over.
    /// </summary>
    void SceneChanged(Scene oldScene, Scene newScene)
    {
        UpdateMapImage();
        if (myMapPanel != null)
        {
            myMapPanel.SceneChanged(newScene.name);
        }
        ClearPopups();
    }

    /// <summary>
    /// Empty or null text is ignored. Only the first popup in a burst starts the wait coroutine;
    /// popups added during the wait join the same display.
    /// </summary>
    void NewObjectivePopup(string thePopupText, JournalManager.PopupType popupType)
    {
        Debug.Log("New Popup: " + thePopupText);
        if (!string.IsNullOrEmpty(thePopupText))
        {
            if (popupQueue == null)
            {
                popupQueue = new List<PopupInfo>();
            }
            PopupInfo newPopup = new PopupInfo();
            newPopup.text = thePopupText;
            newPopup.type = popupType;
            popupQueue.Add(newPopup);

            if (!waitingToStart)
            {
                StartCoroutine(WaitToStartPopup());
            }
        }
    }

    /// <summary>
    /// Waiting two frames lets popups raised in the same or next frame all be counted before the
    /// animator is given the stack size.
    /// </summary>
    private IEnumerator WaitToStartPopup()
    {
        waitingToStart = true;
        yield return null;
        yield return null;
        waitingToStart = false;

        if (!pauseToasts)
        {
            ShowPopupQueue();
        }
    }

    [ContextMenu("Show Popup Queue")]
    public void ShowPopupQueue()
    {
        ShowTopPopup();
        UpdateToastAnimator();
    }

    /// <summary>
    /// Sets the text and plays a sound for popupQueue[0] without removing it; objectiveFail reuses
    /// the info sound.
    /// </summary>
    public void ShowTopPopup()
    {
        if (popupQueue != null && popupQueue.Count > 0)
        {
            if(popupText != null)
            {
                popupText.text = popupQueue[0].text;
            }

            switch (popupQueue[0].type)
            {
                case JournalManager.PopupType.info:
                    MasterAudio.PlaySoundAndForget(infoPopupSound);
                    break;
                case JournalManager.PopupType.objectiveObtain:
                    MasterAudio.PlaySoundAndForget(objectiveObtainedPopupSound);
                    break;
                case JournalManager.PopupType.objectiveComplete:
                    MasterAudio.PlaySoundAndForget(objectiveCompletePopupSound);
                    break;
                case JournalManager.PopupType.objectiveFail:
                    MasterAudio.PlaySoundAndForget(infoPopupSound);
                    break;
                default:                    
                    Debug.LogWarning("Unsupported popup type, no sound will be played");
                    break;
            }
        }
    }

    /// <summary>
    /// Drops the head popup. When not paused, the next one is shown and the animator gets the
    /// remaining count. When paused, the animator is set to 0 so toasts hide, but the remaining
    /// entries stay queued. For example, with 3 queued during dialog, one is removed, the animator
    /// gets 0, and DialogStopped later shows the other 2.
    /// </summary>
    public void RemoveTopPopup()
    {
        if (!pauseToasts)
        {
            if (popupQueue != null && popupQueue.Count > 0)
            {
                popupQueue.RemoveAt(0);
                if (popupQueue.Count > 0)
                {
                    ShowTopPopup();
                }
            }
            UpdateToastAnimator();
        }
        else
        {
            if (popupQueue != null && popupQueue.Count > 0)
            {
                popupQueue.RemoveAt(0);
            }
            UpdateToastAnimator(0);
        }
    }

    /// <summary>
    /// Null-checks the animator, then forwards the queue length (0 when there is no queue). The int
    /// overload below does not check the animator.
    /// </summary>
    public void UpdateToastAnimator()
    {
        if (toastAnimator != null)
        {
            if (popupQueue != null)
            {
                UpdateToastAnimator(popupQueue.Count);
            }
            else
            {
                UpdateToastAnimator(0);
            }
        }
    }

    public void UpdateToastAnimator(int toastCountInt)
    {
        toastAnimator.SetInteger(toastCount, toastCountInt);
    }

    /// <summary>
    /// Sets the stack count to 0, jumps the animator straight to its Hidden state, and empties the
    /// queue.
    /// </summary>
    public void ClearPopups()
    {
        UpdateToastAnimator(0);
        toastAnimator.Play("Hidden");
        popupQueue.Clear();
    }

    void Start()
    {
        UpdateMapImage();
    }
    
    /// <summary>
    /// Input is ignored while the container inventory is open. The else-if chain handles at most
    /// one notebook toggle key per frame, and canvas alpha above 0 is treated as "notebook open".
    /// </summary>
    void Update ()
    {
        if (mainCanvasGroup != null && !Singleton<ContainerInventory>.instance.inventoryOpen)
        {
            if (Singleton<KeybindsManager>.instance.GetButtonDown("ToggleNotebook"))
            {
                if (mainCanvasGroup.alpha > 0)
                {
                    Hide();
                }
                else
                {
                    if (Singleton<PauseManager>.instance.MenusAllowed())
                    {
                        if (Singleton<ControlManager>.instance.IsPlayerControlEnabled(ControlManager.ControlType.Notebook))
                        {
                            // Reopens the panel that was last shown, or Map if none has been shown
                            // yet.
                            ShowPanel(lastOpenedPanel == NotebookPanel.None ? NotebookPanel.Map : lastOpenedPanel);
                        }
                    }
                }
            }
            else if (Singleton<KeybindsManager>.instance.GetButtonDown("ToggleMapPanel"))
            {
                TogglePanel(NotebookPanel.Map);
            }
            else if (Singleton<KeybindsManager>.instance.GetButtonDown("ToggleObjectivesPanel"))
            {
                TogglePanel(NotebookPanel.Objectives);
            }
            else if (Singleton<KeybindsManager>.instance.GetButtonDown("ToggleProgressPanel"))
            {
                TogglePanel(NotebookPanel.Progress);
            }
            else if (Singleton<KeybindsManager>.instance.GetButtonDown("ToggleDocumentsPanel"))
            {
                TogglePanel(NotebookPanel.Documents);
            }
            else if (Singleton<KeybindsManager>.instance.GetButtonDown("ToggleScentsPanel"))
            {
                TogglePanel(NotebookPanel.Scents);
            }
            else if (Singleton<KeybindsManager>.instance.GetButtonDown("ToggleBiographiesPanel"))
            {
                TogglePanel(NotebookPanel.Biographies);
            }

            // Close the notebook if it is open and the user pauses the game
            if (mainCanvasGroup.alpha > 0 && Singleton<KeybindsManager>.instance.GetButtonDown("TogglePause"))
            {
                Hide();
            }
        }
    }

    /// <summary>
    /// Tries to toggle the given notebook panel.
    /// If <paramref name="panelToToggle"/> is None, it will Hide the panel.
    /// </summary>
    /// <returns>
    /// <c>true</c> if the notebook panel was toggled; otherwise, <c>false</c>.
    /// </returns>
    private bool TogglePanel(NotebookPanel panelToToggle)
    {
        Debug.Log($"Toggling Panel: {panelToToggle.ToString()}", this);

		// Closes when the notebook is open and the requested panel is already active. For example,
		// pressing the objectives key while Objectives is shown hides the notebook, but pressing
		// it while Map is shown switches panels. None closes an open notebook.
		if (mainCanvasGroup.alpha > 0 && (panelToToggle == NotebookPanel.None || panels.IsPanelActive(GetPanelName(panelToToggle))))
		{
            Debug.Log("Hiding Panel");
			Hide();
		}
		else
        {
            // An already open notebook can switch panels even when MenusAllowed is false; opening
            // from closed needs both menus allowed and the notebook control enabled.
            if (Singleton<PauseManager>.instance.MenusAllowed() || mainCanvasGroup.alpha > 0)
            {
                if (Singleton<ControlManager>.instance.IsPlayerControlEnabled(ControlManager.ControlType.Notebook))
                {
                    ShowPanel(panelToToggle);
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Takes the enum's numeric value (1 is Map, 6 is Biographies); 0 maps to None and does
    /// nothing.
    /// </summary>
    public void ShowPanel(int panelToShow)
    {
        ShowPanel((NotebookPanel) panelToShow);
    }
    public void ShowPanel(NotebookPanel panelToShow)
    {
        Debug.Log($"NotebookManager.ShowPanel({panelToShow})", this);

        if (panelToShow == NotebookPanel.None) return;

        // Records the target panel's index on the PanelManager before the coroutine starts.
        panels.initialPanel = panels.GetPanelIndex(GetPanelName(panelToShow));
        
        StartCoroutine(ShowWithPause(panelToShow));
    }

    /// <summary>
    /// alreadyOpen is read before the canvas is activated, so notebookOpened fires only on a
    /// closed-to-open change. notebookPanelOpened fires on every show, including tab switches. The
    /// canvas is activated after one frame, set up after another, and the toggle is selected a
    /// frame after that.
    /// </summary>
    private IEnumerator ShowWithPause(NotebookPanel panelToShow)
    {
        bool alreadyOpen = mainCanvasGroup.gameObject.activeSelf;

        yield return null;
        mainCanvasGroup.gameObject.SetActive(true);
        yield return null;

        mainCanvasGroup.alpha = 1;
        mainCanvasGroup.interactable = true;
        mainCanvasGroup.blocksRaycasts = true;
        Singleton<CursorManager>.instance.ShowCursor(this);
        // Hides every panel first so only the requested one is visible, even when switching tabs
        // while already open.
        panels.HideAllPanels();
        panels.ShowPanel(GetPanelName(panelToShow));
        lastOpenedPanel = panelToShow;

        yield return null;


        // Initial Select based on which panel is being shown
        Toggle panelToggle = GetPanelToggle(panelToShow);
        if (panelToggle != null)
        {
            panelToggle.Select();
            panelToggle.isOn = true;
        }

        Singleton<ControlManager>.instance.DisablePlayerControls(this, controlsToDisableWhileNotebookActive);
        Singleton<UIManager>.instance.HideAllUITypes(this);
        Singleton<PauseManager>.instance.BlockPause(this);

        // The open sound plays on each ShowPanel call, tab switches included; an empty sound name
        // plays nothing.
        if (openSound != "")
        {
            MasterAudio.PlaySoundAndForget(openSound);
        }

        if (!alreadyOpen && notebookOpened != null)
        {
            notebookOpened();
        }

        if (notebookPanelOpened != null)
        {
            notebookPanelOpened(panelToShow);
        }
    }

    /// <summary>
    /// Returns without closing while a document, scent or biography detail page is shown, so
    /// neither the notebook key nor the pause key closes the notebook from there.
    /// </summary>
    public void Hide()
    {
        Debug.Log("NotebookManager.Hide()");

        if (documentShowing || scentShowing || biographyShowing) return;

        StartCoroutine(HideNotebook());        
    }

    /// <summary>
    /// The canvas is hidden and deactivated right away, while controls, HUD and pausing are
    /// restored one frame later, followed by notebookClosed.
    /// </summary>
    private IEnumerator HideNotebook()
    {
        mainCanvasGroup.alpha = 0;
        mainCanvasGroup.interactable = false;
        mainCanvasGroup.blocksRaycasts = false;
        // Stops a pending tutorial coroutine so it cannot show its document after the notebook has
        // closed.
        if (showingTutorialDocumentCoroutine != null)
        {
            StopCoroutine(showingTutorialDocumentCoroutine);
        }
        loreUIManager.HideDocument();
        mainCanvasGroup.gameObject.SetActive(false);
        Singleton<CursorManager>.instance.HideCursor(this);

        if (closeSound != "")
        {
            MasterAudio.PlaySoundAndForget(closeSound);
        }

        yield return null;

        Singleton<ControlManager>.instance.EnablePlayerControls(this, controlsToDisableWhileNotebookActive);
        Singleton<UIManager>.instance.ShowAllUITypes(this);
        Singleton<PauseManager>.instance.UnblockPause(this);

        if (notebookClosed != null)
        {
            notebookClosed();
        }
    }

    /// <summary>
    /// None and any unlisted value both resolve to the map panel's name.
    /// </summary>
    private string GetPanelName(NotebookPanel panel)
    {
        switch (panel)
        {
            case NotebookPanel.None:
            case NotebookPanel.Map:
                return mapPanelName;
            case NotebookPanel.Objectives:
                return objectivePanelName;
            case NotebookPanel.Progress:
                return progressPanelName;
            case NotebookPanel.Documents:
                return documentsPanelName;
            case NotebookPanel.Scents:
                return scentsPanelName;
            case NotebookPanel.Biographies:
                return biographiesPanelName;
            default:
                return mapPanelName;
        }
    }

    /// <summary>
    /// Uses the same mapping as GetPanelName: None and unknown values give the map toggle.
    /// </summary>
    private Toggle GetPanelToggle(NotebookPanel panel)
    {
        switch (panel)
        {
            case NotebookPanel.None:
            case NotebookPanel.Map:
                return mapPanelButton;
            case NotebookPanel.Objectives:
                return objectivePanelButton;
            case NotebookPanel.Progress:
                return progressPanelButton;
            case NotebookPanel.Documents:
                return documentsPanelButton;
            case NotebookPanel.Scents:
                return scentsPanelButton;
            case NotebookPanel.Biographies:
                return biographiesPanelButton;
            default:
                return mapPanelButton;
        }
    }

    /// <summary>
    /// Kept so HideNotebook can stop the coroutine; it is set back to null when the coroutine
    /// finishes normally.
    /// </summary>
    Coroutine showingTutorialDocumentCoroutine;
    public void ShowTutorialDocument(string imageName)
    {
        showingTutorialDocumentCoroutine = StartCoroutine(ShowTutorialDocumentCoroutine(imageName));
    }

    /// <summary>
    /// Opens the Documents panel when menus are allowed or the notebook is already open, then waits
    /// 0.75 s of scaled time before asking the document UI to show the image. The document request
    /// is made after the wait even if the panel was not opened.
    /// </summary>
    private IEnumerator ShowTutorialDocumentCoroutine(string imageName)
    {
        if (Singleton<PauseManager>.instance.MenusAllowed() || mainCanvasGroup.alpha > 0) // Show notebook if it is not currently active
        {
            ShowPanel(NotebookPanel.Documents);
        }
        yield return new WaitForSeconds(0.75f);

        if (loreUIManager != null)
        {
            loreUIManager.ShowDocument(DocumentType.Lore, imageName);
        }
        showingTutorialDocumentCoroutine = null;
    }

    /// <summary>
    /// Without a matching entry the sprite stays null and the image color becomes clear, so an
    /// empty map image is invisible rather than drawn white.
    /// </summary>
    public void UpdateMapImage()
    {
        string sceneName = SceneManager.GetActiveScene().name;
        Sprite mapSprite = null;
        foreach (SceneMapRelation SMR in sceneMapRelations)
        {
            if (SMR.scene == sceneName)
            {
                mapSprite = Resources.Load<Sprite>("LevelMaps/" + SMR.mapImageName);
                break;
            }
        }

        mapImage.sprite = mapSprite;
        mapImage.color = mapSprite != null ? Color.white : Color.clear;
    }

    /// <summary>
    /// Does nothing when no map panel is assigned.
    /// </summary>
    public void RevealMapArea(int mapFogID)
    {
        if (myMapPanel != null)
        {
            myMapPanel.RevealMapArea(mapFogID);
        }
    }

    public void ResetAllMapRevealProgress()
    {
        if (myMapPanel != null)
        {
            myMapPanel.ResetAllMapRevealProgress();
        }
    }

    /// <summary>
    /// Linear search returning the first entry for the character, or null if none matches.
    /// </summary>
    public BiographyData GetBiographyDataForCharacter(BiographyData.Character character)
    {
        BiographyData tempData = null;
        for (int i = 0; i < biographyData.Count; i++)
        {
            if (biographyData[i].character == character)
            {
                tempData = biographyData[i];
                break;
            }
        }

        return tempData;
    }

    /// <summary>
    /// Every flag and every like and dislike is set to one value per entry: true for the two
    /// characters tested below, false for all others.
    /// </summary>
    [ContextMenu("Reset Biography Progress")]
    public void ResetBiographyProgress()
    {
        foreach(BiographyData bd in biographyData)
        {
            // Liam and Sophia are always unlocked
            bool unlocked = bd.character == BiographyData.Character.Liam_Rivermouse || bd.character == BiographyData.Character.Sophia_Ryemaid;

            bd.unlockedBiography = unlocked;
            bd.unlockedTemperament1 = unlocked;
            bd.unlockedTemperament2 = unlocked;
            bd.unlockedLoveLanguage = unlocked;
            bd.unlockedCoreValue1 = unlocked;
            bd.unlockedCoreValue2 = unlocked;

            foreach (BiographyData.UnlockableSprite s in bd.likes)
            {
                s.unlocked = unlocked;
            }
            foreach (BiographyData.UnlockableSprite s in bd.dislikes)
            {
                s.unlocked = unlocked;
            }

            // This character's first like is unlocked after the reset loop, whatever value it was
            // given above.
            if (bd.character == BiographyData.Character.Ichabod_Cornsilk)
            {
                bd.likes[0].unlocked = true; // Unlock Ichabod's Fav Memory
            }
        }
    }

    public void CheckForBiographyAchievementUnlocks()
    {
    }

    /// <summary>
    /// Writes per-biography keys suffixed with the list index i, using "t" or "f" values. Like and
    /// dislike flags are keyed by item index, then biography index, so biography 2's like 0 is
    /// "unlockedLikes_0_2". Keys follow list order, so reordering biographyData moves saved
    /// progress to other entries. On an exception the error is logged and the partly filled node is
    /// returned.
    /// </summary>
    public JSONClass SaveMe()
    {
        var N = new JSONClass();

        try
        {
            if (myMapPanel != null)
            {
                N["MapRevealProgress"] = myMapPanel.SaveMe();
            }

            if (biographyData != null)
            {
                N["Biography_Count"] = biographyData.Count.ToString();
                for (int i = 0; i < biographyData.Count; i++)
                {
                    if (biographyData[i] != null)
                    {
                        N["unlockedBiography_" + i] = biographyData[i].unlockedBiography ? "t" : "f";
                        N["unlockedTemperament1_" + i] = biographyData[i].unlockedTemperament1 ? "t" : "f";
                        N["unlockedTemperament2_" + i] = biographyData[i].unlockedTemperament2 ? "t" : "f";
                        N["unlockedLoveLanguage_" + i] = biographyData[i].unlockedLoveLanguage ? "t" : "f";
                        N["unlockedCoreValue1_" + i] = biographyData[i].unlockedCoreValue1 ? "t" : "f";
                        N["unlockedCoreValue2_" + i] = biographyData[i].unlockedCoreValue2 ? "t" : "f";

                        N["unlockedLikes_Count_" + i] = biographyData[i].likes.Count.ToString();
                        for (int j = 0; j < biographyData[i].likes.Count; j++)
                        {
                            N["unlockedLikes_" + j + "_" + i] = biographyData[i].likes[j].unlocked ? "t" : "f";
                        }

                        N["unlockedDislikes_Count_" + i] = biographyData[i].dislikes.Count.ToString();
                        for (int j = 0; j < biographyData[i].dislikes.Count; j++)
                        {
                            N["unlockedDislikes_" + j + "_" + i] = biographyData[i].dislikes[j].unlocked ? "t" : "f";
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError("<color=red>EXCEPTION ENCOUNTERED: in script " + GetType() + " on object " + name + " while saving: " + e + "</color>", gameObject);
        }
        return N;
    }

    /// <summary>
    /// Reads the keys SaveMe writes. Saved entries beyond the current list length are skipped, and
    /// list entries beyond the saved count keep their current values. Any value other than "t"
    /// loads as false.
    /// </summary>
    public void LoadMe(JSONNode data)
    {
        try
        {
            if (myMapPanel != null)
            {
                myMapPanel.LoadMe(data["MapRevealProgress"]);
            }

            int biographyDataCount = data["Biography_Count"].AsInt;
            int tempCount;
            for (int i = 0; i < biographyDataCount; i++)
            {
                if (biographyData.Count > i)
                {
                    biographyData[i].unlockedBiography = data["unlockedBiography_" + i].Value == "t";
                    biographyData[i].unlockedTemperament1 = data["unlockedTemperament1_" + i].Value == "t";
                    biographyData[i].unlockedTemperament2 = data["unlockedTemperament2_" + i].Value == "t";
                    biographyData[i].unlockedLoveLanguage = data["unlockedLoveLanguage_" + i].Value == "t";
                    biographyData[i].unlockedCoreValue1 = data["unlockedCoreValue1_" + i].Value == "t";
                    biographyData[i].unlockedCoreValue2 = data["unlockedCoreValue2_" + i].Value == "t";

                    tempCount = data["unlockedLikes_Count_" + i].AsInt;
                    for (int j = 0; j < tempCount; j++)
                    {
                        if (biographyData[i].likes.Count > j)
                        {
                            biographyData[i].likes[j].unlocked = data["unlockedLikes_" + j + "_" + i].Value == "t";
                        }
                    }

                    tempCount = data["unlockedDislikes_Count_" + i].AsInt;
                    for (int j = 0; j < tempCount; j++)
                    {
                        if (biographyData[i].dislikes.Count > j)
                        {
                            biographyData[i].dislikes[j].unlocked = data["unlockedDislikes_" + j + "_" + i].Value == "t";
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError("<color=red>EXCEPTION ENCOUNTERED: in script " + GetType() + " on object " + name + " while loading: " + e + "</color>", gameObject);
            ResetBiographyProgress();
        }
    }

    /// <summary>
    /// Sets only the main biography flag; temperament, love language, core value, like and dislike
    /// flags keep their values.
    /// </summary>
    [ContextMenu("Unlock All Biographies")]
    public void UnlockAllBiographies()
    {
        foreach (BiographyData bd in biographyData)
        {
            bd.unlockedBiography = true;
        }
    }

    /// <summary>
    /// Unlocks every flag and every like and dislike on all entries.
    /// </summary>
    [ContextMenu("Unlock All Biographies With Data")]
    public void UnlockAllBiographiesWithData()
    {
        foreach (BiographyData bd in biographyData)
        {
            bd.unlockedBiography = true;
            bd.unlockedTemperament1 = true;
            bd.unlockedTemperament2 = true;
            bd.unlockedLoveLanguage = true;
            bd.unlockedCoreValue1 = true;
            bd.unlockedCoreValue2 = true;

            foreach (BiographyData.UnlockableSprite s in bd.likes)
            {
                s.unlocked = true;
            }
            foreach (BiographyData.UnlockableSprite s in bd.dislikes)
            {
                s.unlocked = true;
            }
        }
    }

    /// <summary>
    /// The numeric values matter because ShowPanel(int) casts an int straight to this enum.
    /// </summary>
    public enum NotebookPanel
    {
        None = 0,   // Used for map panel when transitioning between scenes
        Map,        // 1     
        Objectives, // 2
        Progress,   // 3
        Documents,  // 4
        Scents,     // 5
        Biographies // 6
    }
}

/*
 * Runs Ink-scripted dialog: it loads the Ink story that matches the current scene and player
 * character, steps through a chosen chapter.paragraph path one line at a time, and turns each
 * line's tags into effects such as voice audio, speaker portraits, journal and objective entries,
 * stat changes, chapter titles and response timers. A start call locks player controls and hides
 * other UI, then ContinueStory and NextLine advance the story. Update keeps advancing when the
 * line's clip ends or after a fixed delay, or when the player presses continue or skip-all. At a
 * choice point the manager builds choice buttons and waits for MakeChoice, which applies the pick
 * two frames later and resumes. When the story runs out, EndDialog restores controls, UI, camera
 * and participants. Scene load and unload, pause, checkpoint reset and player-character events
 * from other managers reload the story or reset this state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.SceneManagement;
using UnityEngine.Animations;
using DarkTonic.MasterAudio;
using UnityEngine.EventSystems;

using Ink.Runtime;

/// <summary>
/// Reached from other code through Singleton&lt;DialogManager&gt;.instance. Most runtime state
/// lives in the fields below and is reset by EndDialog and by scene events.
/// </summary>
public class DialogManager : Singleton<DialogManager> {

    #region Declarations
    #region Events
    /// <summary>
    /// Raised at the end of every LoadStory, once the new Ink story object exists and storyIsLoaded
    /// is true, so listeners can register variable observers on it.
    /// </summary>
    public delegate void StoryLoaded();
    public static event StoryLoaded storyLoaded;
    /// <summary>
    /// The three typed events below fire only for variables registered through ObserveVariable;
    /// each Ink observer callback casts the new value to the type chosen when it was registered.
    /// </summary>
    public delegate void IntDialogVariableChanged(string variable, int value);
    public static event IntDialogVariableChanged intDialogVariableChanged;
    public delegate void StringDialogVariableChanged(string variable, string value);
    public static event StringDialogVariableChanged stringDialogVariableChanged;
    public delegate void BoolDialogVariableChanged(string variable, bool value);
    public static event BoolDialogVariableChanged boolDialogVariableChanged;
    /// <summary>
    /// Raised with the trimmed value of each act=... tag, in tag order, while NextLine reads a
    /// line.
    /// </summary>
    public delegate void StoryAction(string action);
    public static event StoryAction storyAction;
    /// <summary>
    /// Raised from StartStory() before other UI is hidden and player controls are locked.
    /// </summary>
    public delegate void DialogStarted();
    public static event DialogStarted dialogStarted;
    /// <summary>
    /// Raised only when the story has neither more content nor choices, just before EndDialog.
    /// EndDialog reached from a scene unload or a checkpoint reset does not raise it.
    /// </summary>
    public delegate void DialogStopped();
    public static event DialogStopped dialogStopped;
    /// <summary>
    /// Raised on every MakeChoice call, including a call whose choice is dropped because an earlier
    /// choice is still pending.
    /// </summary>
    public delegate void DialogChoiceMade();
    public static event DialogChoiceMade dialogChoiceMade;
    /// <summary>
    /// Raised once for each displayed line; hasAudio is true when an aud tag loaded a clip for that
    /// line.
    /// </summary>
    public delegate void LineStarted(bool hasAudio, bool isNarration);
    public static event LineStarted lineStarted;
    public delegate void VariableChange(string variable, float change, string npc);
    public static event VariableChange variableChange;
    #endregion

    /// <summary>
    /// Selects the cast that ObserveVariable applies to the value Ink reports.
    /// </summary>
    public enum VariableType { boolean, str, integer }
    /// <summary>
    /// MakeChoice(ChoiceType) passes the member's integer value as the choice index, so Phlegmetic
    /// picks choice 0 and Supine picks choice 4.
    /// </summary>
    public enum ChoiceType { Phlegmetic = 0,
                             Sanguine,
                             Choleric,
                             Melancholy,
                             Supine }

    /// <summary>
    /// Seconds after PlayDialog before a line with no audio clip lets Update move on by itself.
    /// </summary>
    protected const float noAudioContinueDelay = 5f;
    /// <summary>
    /// Time.time at which the current clip-less line may auto-advance; PlayDialog sets it to
    /// Time.time plus noAudioContinueDelay.
    /// </summary>
    protected float noAudioContinueTime = 0f;
    /// <summary>
    /// Names of portrait sprites that failed to load, added by UpdateSpeakerPortrait without
    /// duplicates. The names keep the speaker name as written, spaces included.
    /// </summary>
    public List<string> missingSpeakerPortraits;
    private TextAsset myInkJSON;
    private Story story;
    [SerializeField] private List<SceneInkDialogAssociation> sceneInkAssociations;
    /// <summary>
    /// Audio and timing data for lines read by NextLine. ContinueStory plays and removes the front
    /// entry after each NextLine, and unloading the story's scene empties it.
    /// </summary>
    [SerializeField] private List<DialogAudioData> dialogQueue;
    [SerializeField] private List<DialogAudioData> subtitleQueue;
    /// <summary>
    /// Chapter titles queued by ct tags; LateUpdate shows them one at a time and removes each one
    /// when its display time runs out.
    /// </summary>
    [SerializeField] private List<string> chapterTitles;
    /// <summary>
    /// Name-to-transform links registered by scene objects, used by s tags to find the speaking
    /// character. Lookups prune entries whose transform has been destroyed.
    /// </summary>
    [SerializeField] private List<SceneCharacterAssociations> charactersInScene;
    public bool debug = false;
    /// <summary>
    /// Set by quest tags: true after q_ns or q_nsp, false after q or q_p.
    /// </summary>
    public bool noSave;
    /// <summary>
    /// Demeanor names from the latest ex tag, split on '|'. ChangeEmotion indexes into it, and
    /// MakeChoice and EndDialog empty it. While it is non-empty, the choice screen keeps the
    /// current speaker instead of switching to the player.
    /// </summary>
    public string[] emotions = new string[] { };
    /// <summary>
    /// Reminder panel text from a rem tag; when empty, UpdateReminderText hides the panel.
    /// </summary>
    public string reminderString = "";

    [Header("External References")]
    public Animator dialogAnimator;
    public Animator chapterAnimator;
    public Text chapterText;
    /// <summary>
    /// Looked up on narration lines that have text, then used to hide subtitles when a spoken line
    /// follows or the dialog ends.
    /// </summary>
    private SubtitleManager subManager;
    [SerializeField] 
    private AudioSource myAudioSource;
    [Header("Dialog Element References")]
    public Text message;
    public Text nPCLabel;
    public Image nPCPortrait;
    public Text pCLabel;
    public Image pCPortrait;
    public DialogChoiceWheel choiceWheel = null;
    /// <summary>
    /// Parent for the instantiated choice buttons; all its children are destroyed whenever the
    /// story starts or continues.
    /// </summary>
    public GridLayoutGroup pCResponse;
    public GameObject choicePrefab;
    /// <summary>
    /// Used instead of choicePrefab for the choice index given by the latest dr tag.
    /// </summary>
    public GameObject mvpChoicePrefab;
    public GameObject reminderPanel;
    public Text reminderText;
    [Header("Rumble Options")]
    [Range(0f, 1f)]
    public float lowFreq;
    [Range(0f, 1f)]
    public float highFreq;
    public float rumbleDuration;
    public int rumblePriority;
    [Header("Response Timer Variables")]
    public GameObject responseTimerUIBase;
    /// <summary>
    /// Not played normally: Update samples its clip every frame at a time proportional to the
    /// elapsed response time.
    /// </summary>
    public Animation responseTimerAnimation;
    [Header("Favor Meter Variables")]
    public Slider favorSlider;
    /// <summary>
    /// Favor meter root; ShowFavorMeter and HideFavorMeter do nothing while it is unassigned.
    /// </summary>
    public GameObject health;
    [SerializeField]
    private DialogGameHeartController heartController = null;
    /// <summary>
    /// While true, choice buttons are placed in random order and each ContinueStory refreshes the
    /// hearts from the Favor variable.
    /// </summary>
    private bool showingFavorMeter = false;
    /// <summary>
    /// Last Favor value seen; the next value is compared with it to choose the increased, decreased
    /// or unchanged sound.
    /// </summary>
    private int currentFavor = 0;
    [SoundGroup]
    public string favorIncreasedSound;
    [SoundGroup]
    public string favorDecreasedSound;
    [SoundGroup]
    public string favorUnchangedSound;
    [Header("Camera References")]
    public DialogCameraOperator defaultDialogCamera;
    /// <summary>
    /// Camera operator for the running dialog, set by StartStory or OverrideCurrentDialogCamera. It
    /// is activated at start, refocused when the speaker changes, and exited and deactivated by
    /// EndDialog.
    /// </summary>
    private DialogCameraOperator myDialogCamera;

    /// <summary>
    /// Reads through currentSpeakingParticipant, which ReleaseSpeakingParticipants sets to null
    /// when a dialog ends.
    /// </summary>
    public Transform currentSpeakerTransform {
        get {
            return currentSpeakingParticipant.transform;
        }
    }
    /// <summary>
    /// Participant that the camera focuses on and whose talking state is on; s tags and player
    /// lines switch it.
    /// </summary>
    [SerializeField] private CDialogParticipant currentSpeakingParticipant = null;
    /// <summary>
    /// Every character taking part in the current dialog. New entries are turned to face the
    /// player, and EndDialog releases them all.
    /// </summary>
    [SerializeField] private List<CDialogParticipant> speakingParticipants = null;
    /// <summary>
    /// Wraps the player's transform; it is kept between dialogs and its transform is refreshed from
    /// PlayerManager at each start.
    /// </summary>
    [SerializeField] private CDialogParticipant playerParticipant = null;
    /// <summary>
    /// Becomes true once RotateParticipants has turned the speakers toward the player. While it is
    /// true, later lines and choice screens skip the rotation; a narration line or EndDialog sets
    /// it back to false.
    /// </summary>
    [SerializeField] private bool isConversation = false;

    [Header("Character References")]
    public PlayerCharacter thePC;
    public Smell activeSense;
    /// <summary>
    /// Set from the starting speaker's transform; rel_ tags change its values and are ignored when
    /// it is null.
    /// </summary>
    public Refugee theRefugee;
    public Refugee_AI theRefugeeAI;

    /// <summary>
    /// True from StartStory() until EndDialog.
    /// </summary>
    public bool dialogIsShowing {
        get {
            return storyIsStarted;
        }
    }

    [Header("Misc Tracking")]
    public bool playing = false;
    /// <summary>
    /// Mirrors the last pause event; PlayDialog does not start a clip while it is true.
    /// </summary>
    public bool paused = false;
    /// <summary>
    /// Tracks whether other UI is currently shown, so ContinueStory calls UIManager only on a
    /// change: shown for narration lines, hidden for spoken ones.
    /// </summary>
    public bool uiShown = false;
    /// <summary>
    /// True for a line that carries a nar tag. Such lines go to subtitles, keep player controls
    /// enabled and ignore the continue and skip keys while their clip plays.
    /// </summary>
    public bool narration = false;
    public bool playerSpeaking = false;
    /// <summary>
    /// Set per line when the s tag names a different speaker. Together with demeanorChanged and
    /// firstLoad it decides whether portraits reload and whether the SpeakerChanged trigger fires.
    /// </summary>
    public bool speakerChanged = false;
    public bool demeanorChanged = false;
    /// <summary>
    /// True only from StartStory until the first UpdateAnimator, so the first line always loads a
    /// portrait.
    /// </summary>
    public bool firstLoad = false;
    public string currentSpeakerName;
    public string currentSpeakerDemeanor;
    private bool storyIsLoaded = false;
    private bool storyIsStarted = false;
    /// <summary>
    /// True when the matched scene name starts with "cutscene"; stories for such scenes start as
    /// soon as they are loaded.
    /// </summary>
    private bool inCutscene = false;
    /// <summary>
    /// True while choice buttons are shown; in that state Update stops auto-advancing and the
    /// response timer runs.
    /// </summary>
    private bool waitingForPlayerChoice = false;
    /// <summary>
    /// Guards MakeChoiceASYNC, so a second choice made during its two-frame wait is dropped.
    /// </summary>
    private bool makingChoice = false;
    /// <summary>
    /// True from an applied choice until the end of the ContinueStory that follows it; the favor
    /// meter plays its sounds only in that window.
    /// </summary>
    private bool madeChoice = false;
    /// <summary>
    /// Selectables of the shown choice buttons, used to restore focus after a pause.
    /// </summary>
    private List<Selectable> currentChoices;
    private int lastSelectedChoice;
    /// <summary>
    /// Index from the latest dr tag, or -1. It marks the choice drawn with mvpChoicePrefab and the
    /// choice taken automatically while skipping all dialog.
    /// </summary>
    private int mvpChoice = -1;
    /// <summary>
    /// Choice index submitted when the response timer runs out; -1 means no timer is set.
    /// </summary>
    private int responseTimerFailChoice = -1;
    private float waitTimer = 0;

    [Header("Chapter Title Variables")]
    public bool showingChapter = false;
    /// <summary>
    /// chapterShown marks a finished title display whose object LateUpdate still has to deactivate;
    /// chapterWait delays that check by one LateUpdate.
    /// </summary>
    public bool chapterShown = false;
    public bool chapterWait = false;
    /// <summary>
    /// Seconds each chapter title stays on screen.
    /// </summary>
    public float showChapterFor = 4f;
    public float showChapterTime = 0f;
    /// <summary>
    /// Resources folder prefix for the aud and st clips, taken from the matched scene association.
    /// </summary>
    private string currentDialogPath;
    [Header("Objective Manager")]
    public ObjectiveManager objectiveManager;
    /// <summary>
    /// Last loaded scene other than a Managers or Splash scene; unloading this scene tears the
    /// dialog down.
    /// </summary>
    private string currentSceneName;
    /// <summary>
    /// Full length of the response timer from the tr tag; responseTimer counts down from this
    /// value.
    /// </summary>
    private float responseTime = 0;
    private float responseTimer = 0;
    /// <summary>
    /// True while skipping ahead to the next choice point that has no usable dr index, or to the
    /// end of the story.
    /// </summary>
    private bool skippingAll = false;
    /// <summary>
    /// Resources folder prefix for speaker portraits.
    /// </summary>
    public string dialogPortraitsLocation = "Dialog/Portraits/";
    #endregion
    #region Built-in Functions
    /// <summary>
    /// Each subscription here is removed in OnDisable, so a disabled manager receives no scene,
    /// pause, checkpoint or player events.
    /// </summary>
    private void OnEnable()
    {
        SceneManager.sceneLoaded += SceneLoaded;
        SceneManager.sceneUnloaded += SceneManager_sceneUnloaded;
        PauseManager.pauseEvent += PauseEvent;
        SaveManager.checkPointResetStarted += SaveManager_checkPointResetStarted;
        PlayerManager.playerCharacterSet += PlayerManager_playerCharacterSet;
    }

    private void OnDisable()
    {
        SceneManager.sceneLoaded -= SceneLoaded;
        SceneManager.sceneUnloaded -= SceneManager_sceneUnloaded;
        PauseManager.pauseEvent -= PauseEvent;
        SaveManager.checkPointResetStarted -= SaveManager_checkPointResetStarted;
        PlayerManager.playerCharacterSet -= PlayerManager_playerCharacterSet;
    }

    /// <summary>
    /// Picks a demeanor by index from the ex tag list; for example, with emotions [Happy, Sad]
    /// index 1 sets Sad. An out-of-range index leaves the demeanor as it was, but the portrait is
    /// still refreshed if an earlier line left demeanorChanged true.
    /// </summary>
    public void ChangeEmotion(int choiceIndex) {
        if (emotions.Length > choiceIndex) {
            currentSpeakerDemeanor = emotions[choiceIndex];
            demeanorChanged = true;
        }
        if (demeanorChanged) {
            UpdateSpeakerPortrait();
        }

    }

    /// <summary>
    /// Applies pause state to the voice clip and to the focus on the choice buttons.
    /// </summary>
    private void PauseEvent(bool p)
    {
        paused = p;
        if (playing)
        {
            if (p)
            {
                if (myAudioSource.isPlaying)
                {
                    myAudioSource.Pause();
                }
            } else
            {
                if (!myAudioSource.isPlaying)
                {
                    myAudioSource.Play();
                }
            }
        }
        // On pause, the index of the highlighted choice is stored; on unpause that choice is
        // selected again, or the first choice if the stored index no longer exists.
        if (waitingForPlayerChoice)
        {
            if (p)
            {
                GameObject g = EventSystem.current.currentSelectedGameObject;
                for (int c = 0; c < currentChoices.Count; c++)
                {
                    if (currentChoices[c].gameObject == g)
                    {
                        lastSelectedChoice = c;
                        break;
                    }
                }
            } else
            {
                if (lastSelectedChoice < currentChoices.Count && currentChoices[lastSelectedChoice] != null)
                {
                    currentChoices[lastSelectedChoice].Select();
                }
                else if (currentChoices.Count > 0 && currentChoices[0] != null)
                {
                    currentChoices[0].Select();
                }
            }
        }
    }

    /// <summary>
    /// A checkpoint reset stops the clip, restores the UI and ends any dialog, so the reset begins
    /// from gameplay state.
    /// </summary>
    private void SaveManager_checkPointResetStarted()
    {
        if (playing)
        {
            myAudioSource.Stop();
            playing = false;
        }
        Singleton<UIManager>.instance.ShowAllUITypes(this);

        EndDialog();
    }

    /// <summary>
    /// Reloads the story for the newly selected character, using the active scene when no scene has
    /// been recorded yet.
    /// </summary>
    private void PlayerManager_playerCharacterSet(PlayerManager.Character character, PlayerMovement_Base playerMovement)
    {
        LoadAssociatedStory(string.IsNullOrEmpty(currentSceneName) ? SceneManager.GetActiveScene().name : currentSceneName, character);
        if (activeSense == null)
        {
            activeSense = PlayerManager.instance.playerMovement.GetComponent<Smell>();
        }
    }

    /// <summary>
    /// chapterShown and chapterWait start true, so after one LateUpdate pass the chapter object is
    /// deactivated once its animator is out of transition.
    /// </summary>
    void Start()
    {
        chapterAnimator.SetBool("Showing", false);
        chapterShown = true;
        chapterWait = true;

        currentChoices = new List<Selectable>();
    }

    /// <summary>
    /// Marks the story as unloaded, hides the dialog and chapter UI and re-enables player controls
    /// before loading the new scene's story.
    /// </summary>
    void SceneLoaded(Scene scene, LoadSceneMode loadMode)
    {
        Debug.Log("DialogManager.SceneLoaded()\nScene: " + scene.name);
        storyIsLoaded = false;
        
        if (chapterTitles == null)
        {
            chapterTitles = new List<string>();
        }

        if (dialogAnimator != null) {
            dialogAnimator.SetBool("Showing", false);
            dialogAnimator.gameObject.SetActive(false);
        }
        if (chapterAnimator != null) {
            chapterAnimator.SetBool("Showing", false);
        }

        Singleton<ControlManager>.instance.EnableAllPlayerControls(this);

        // Managers and Splash scenes keep the previous currentSceneName and load no story.
        if (!scene.name.StartsWith("Managers") && !scene.name.StartsWith("Splash"))
        {
            if (debug)
            {
                Debug.Log("DialogManager has new currentScene: " + scene.name);
            }
            currentSceneName = scene.name;
            LoadAssociatedStory(currentSceneName, Singleton<PlayerManager>.instance.playerCharacter);
        }
    }

    /// <summary>
    /// Only unloading the scene that owns the current story clears dialog state; unloading any
    /// other scene leaves a running dialog alone.
    /// </summary>
    private void SceneManager_sceneUnloaded(Scene scene)
    {
        if (scene.name == currentSceneName)
        {
            // Stops pending skip, choice and control coroutines before EndDialog starts its own
            // control coroutine.
            StopAllCoroutines();
            EndDialog();
            story = null;
            skipping = false;
            dialogQueue = new List<DialogAudioData>();
            if (myAudioSource != null)
            {
                myAudioSource.Stop();
                myAudioSource.clip = null;
            }
        }
    }

    #endregion
    #region My Functions
    /// <summary>
    /// Loads every association whose scene name matches, in list order, so with duplicate entries
    /// the last match's story is kept. A character-specific ink file is used when set, otherwise
    /// defaultInk. With no match, nothing is loaded and storyIsLoaded keeps its current value.
    /// </summary>
    public void LoadAssociatedStory(string sceneName, PlayerManager.Character character)
    {
        if (debug)
        {
            Debug.Log("DialogManager trying to load story for scene: " + sceneName + " and character: " + character.ToString());
        }
        foreach (SceneInkDialogAssociation x in sceneInkAssociations)
        {
            if (x.scene == sceneName)
            {
                inCutscene = x.scene.StartsWith("cutscene");
                currentDialogPath = x.dialogPath;
                switch (character)
                {
                    case (PlayerManager.Character.None):
                        if (x.defaultInk != null)
                        {
                            LoadStory(x.defaultInk);
                        }
                        break;
                    case (PlayerManager.Character.Liam):
                        if (x.liamInk != null)
                        {
                            LoadStory(x.liamInk);
                        }
                        else if (x.defaultInk != null)
                        {
                            LoadStory(x.defaultInk);
                        }
                        break;
                    case (PlayerManager.Character.Sophia):
                        if (x.sophiaInk != null)
                        {
                            LoadStory(x.sophiaInk);
                        }
                        else if (x.defaultInk != null)
                        {
                            LoadStory(x.defaultInk);
                        }
                        break;
                    default:
                        if (x.defaultInk != null)
                        {
                            LoadStory(x.defaultInk);
                        }
                        break;

                }
            }
        }
    }

    /// <summary>
    /// Builds a new Ink Story from the JSON text, replacing any previous story together with its
    /// state and variable values.
    /// </summary>
    public void LoadStory(TextAsset inkJSON)
    {
        if (debug)
        {
            Debug.Log("Dialog Manager loading story, inCutscene: " + inCutscene);
        }
        myInkJSON = inkJSON;
        story = new Story(myInkJSON.text);
        storyIsLoaded = true;
        if (storyLoaded != null)
        {
            storyLoaded.Invoke();
        }
        // Cutscene stories start at once from the top of the story, with no chapter path and no
        // speaker.
        if (inCutscene)
        {
            StartStory();
        }
    }

    /// <summary>
    /// Resets the Ink state, variables included, without reloading the JSON.
    /// </summary>
    public void ResetStory()
    {
        if (story != null)
        {
            story.ResetState();
        }
    }

    /// <summary>
    /// Registers an Ink observer for one variable; later changes call the typed overload below,
    /// which raises the matching static event. varType must match the Ink variable's type, because
    /// the callback casts the value directly.
    /// </summary>
    public void ObserveVariable(string variable, VariableType varType)
    {
        if (debug)
        {
            Debug.Log("Observe Variable: " + variable);
        }
        if (varType == VariableType.boolean)
        {
            Debug.Log("BOOL Observe Variable: " + variable);
            story.ObserveVariable(variable, (string varName, object newValue) => {
                ObserveVariable(varName, (bool)newValue);
            });
        } else if (varType == VariableType.str)
        {
            Debug.Log("STRING Observe Variable: " + variable);
            story.ObserveVariable(variable, (string varName, object newValue) => {
                ObserveVariable(varName, (string)newValue);
            });
        } else if (varType == VariableType.integer)
        {
            Debug.Log("INT Observe Variable: " + variable);
            story.ObserveVariable(variable, (string varName, object newValue) => {
                ObserveVariable(varName, (int)newValue);
            });
        }
    }

    void ObserveVariable(string VarName, int newValue)
    {
        if (intDialogVariableChanged != null)
        {
            intDialogVariableChanged.Invoke(VarName, newValue);
        }
    }

    void ObserveVariable(string VarName, string newValue)
    {
        if (stringDialogVariableChanged != null)
        {
            stringDialogVariableChanged.Invoke(VarName, newValue);
        }

    }

    void ObserveVariable(string VarName, bool newValue)
    {
        if (boolDialogVariableChanged != null)
        {
            boolDialogVariableChanged.Invoke(VarName, newValue);
        }
    }

    /// <summary>
    /// The strings "true" and "false" are stored as Ink booleans; any other text is stored as a
    /// string. Calls made before a story is loaded do nothing.
    /// </summary>
    public void SetStoryVariable(string variable, string value)
    {
        if (storyIsLoaded)
        {

            if (value == "true")
            {
                story.variablesState[variable] = true;
            }
            else if (value == "false")
            {
                story.variablesState[variable] = false;
            }
            else
            {
                story.variablesState[variable] = value;
            }

        }
    }

    public void SetStoryVariable(string variable, int value)
    {
        if (storyIsLoaded)
        {
            story.variablesState[variable] = value;
        }

    }

    /// <summary>
    /// Returns the variable as an int: -55 when no story is loaded or the variable does not exist,
    /// 0 when its text does not parse as an integer (a float such as 2.5 gives 0), otherwise the
    /// parsed value, for example 12. UpdateFavorMeter treats -55 as a missing variable.
    /// </summary>
    public int GetStoryVariable(string variable)
    {
        int var = -55;
        
        if (storyIsLoaded)
        {
            VariablesState allVars = story.variablesState;
            if (allVars[variable] != null)
            {
                Int32.TryParse(allVars[variable].ToString(), out var);
            } else
            {
                Debug.LogError("<color=red>MISSING STORY VARIABLE: " + variable + "</color>", gameObject);
            }
        }

        return var;
        
    }

    public bool IsStoryVariableBool(string variable) {
        bool isBool = false;
        if (story.variablesState.isBool(variable)) {
            isBool = true;

        }
        return isBool;
    }

    /// <summary>
    /// Returns the live Ink variables object, or null before any story is loaded.
    /// </summary>
    public VariablesState GetAllStoryVariables()
    {
        if (story != null)
        {
            return story.variablesState;
        } else
        {
            return null;
        }
    }

    /// <summary>
    /// Logs each variable through GetStoryVariable, so values that are not integers print as 0.
    /// </summary>
    [ContextMenu("Print Story Variables")]
    public void DebugAllStoryVariables()
    {
        if (story != null)
        {
            foreach (string s in story.variablesState)
            {
                Debug.Log(s + ": " + Singleton<DialogManager>.instance.GetStoryVariable(s));
            }
        }
    }

    public void PrintState() {

        Debug.Log(story.state.ToJson());
    }

    /// <summary>
    /// The public StartStory overloads log the speaker transform and forward to the private
    /// overload. Chapter and paragraph together form the Ink path; paragraph is "default" when not
    /// given, and the camera is null when not given.
    /// </summary>
    public void StartStory(string chapter, Transform speakerTransform = null)
    {
        if (debug)
        {
            if (speakerTransform != null)
            {
                Debug.Log("Dialog Manager has a valid transform reference: " + speakerTransform.name, this);

            } else
            {
                Debug.Log("Dialog Manager has no valid transform reference", this);
            }
        }
        StartStory(chapter, "default", new CDialogParticipant(speakerTransform), null);
    }

    public void StartStory(string chapter, Transform speakerTransform, DialogCameraOperator cameraSetup) {
        if (debug)
        {
            if (speakerTransform != null)
            {
                Debug.Log("Dialog Manager has a valid transform reference: " + speakerTransform.name, this);

            }
            else
            {
                Debug.Log("Dialog Manager has no valid transform reference", this);
            }
        }
        StartStory(chapter, "default", new CDialogParticipant(speakerTransform), cameraSetup);
        
    }

    public void StartStory(string chapter, string paragraph, Transform speakerTransform) {
        if (debug)
        {
            if (speakerTransform != null)
            {
                Debug.Log("Dialog Manager has a valid transform reference: " + speakerTransform.name, this);

            }
            else
            {
                Debug.Log("Dialog Manager has no valid transform reference", this);
            }
        }
        StartStory(chapter, paragraph, new CDialogParticipant(speakerTransform), null);
    }

    public void StartStory(string chapter, string paragraph, Transform speakerTransform, DialogCameraOperator cameraSetup) {
        if (debug)
        {
            if (speakerTransform != null)
            {
                Debug.Log("Dialog Manager has a valid transform reference: " + speakerTransform.name, this);

            }
            else
            {
                Debug.Log("Dialog Manager has no valid transform reference", this);
            }
        }
        StartStory(chapter, paragraph, new CDialogParticipant(speakerTransform), cameraSetup);
    }

    /// <summary>
    /// Loads the scene's story first if needed, then jumps Ink to chapter.paragraph; for example,
    /// ("Market", "Greeting") goes to Market.Greeting. It resets the speaker to a placeholder name,
    /// binds the player participant and the starting speaker, and shows the first line.
    /// </summary>
    private void StartStory(string chapter, string paragraph, CDialogParticipant speakerTransform, DialogCameraOperator cameraSetup) {
        if (debug)
        {
            Debug.Log("DialogManager.StartStory()\nchapter: " + chapter + "\nparagraph: " + paragraph);
        }


        if (!storyIsLoaded)
        {
            // Runs the scene-load path for the active scene to fetch its story on demand.
            SceneLoaded(SceneManager.GetActiveScene(), LoadSceneMode.Single);
        }

        if (storyIsLoaded)
        {
            myDialogCamera = cameraSetup;
            // Clears errors left by a previous run before jumping to the new path.
            story.ResetErrors();
            story.ChoosePathString(chapter + "." + paragraph);
            currentSpeakerName = "";
            currentSpeakerDemeanor = "";
            firstLoad = true;
            currentSpeakingParticipant = speakerTransform;
            // Placeholder name shown until an s tag names the speaker.
            currentSpeakerName = "Mysterious Voice";

            if (playerParticipant == null)
            {
                playerParticipant = new CDialogParticipant();
            }
            // The player's transform comes from PlayerManager once it reports a valid player.
            if (PlayerManager.instance_Initialised && PlayerManager.instance.validPlayer)
            {
                if (playerParticipant.transform != PlayerManager.instance.player.transform)
                {
                    playerParticipant.transform = PlayerManager.instance.player.transform;
                }
            } else if (playerParticipant == null)
            {
                GameObject p = GameObject.FindGameObjectWithTag("Player");
                if (p != null)
                {
                    playerParticipant.transform = p.transform;
                }
                if (playerParticipant != null)
                {
                    thePC = playerParticipant.transform.GetComponent<PlayerCharacter>();
                }
            }

            if (currentSpeakingParticipant != null)
            {
                if (currentSpeakingParticipant.transform != null)
                {
                    // Relationship tags in this dialog act on the Refugee component of the
                    // starting speaker, if it has one.
                    theRefugee = currentSpeakingParticipant.transform.GetComponent<Refugee>();
                    // Earlier participants are released from their rotation before the list is
                    // rebuilt with only this speaker.
                    if (speakingParticipants != null && speakingParticipants.Count > 0) {
                        ReleaseSpeakingParticipants();
                    }
                    speakingParticipants = new List<CDialogParticipant>();
                    AddNewParticipant(speakerTransform);
                } else if (debug)
                {
                    Debug.LogError("Current Speaker has no transform");
                }
            } else if (debug)
                {
                    Debug.LogError("Current Speaker is null");
                }

            StartStory();
        } else if (debug)
        {
            Debug.LogError("NO STORY LOADED", this);
        }

    }

    /// <summary>
    /// Raises the start event, hides UI, locks controls and focuses the camera, then sets
    /// storyIsStarted and reads the first line.
    /// </summary>
    void StartStory()
    {
        if (debug)
        {
            Debug.Log("START STORY");
        }
        
        if (storyIsLoaded)
        {
            if (dialogStarted != null)
            {
                dialogStarted.Invoke();
            }
            Singleton<UIManager>.instance.HideAllUITypes(this);
            uiShown = false;

            if (activeSense != null)
            {
                activeSense.StopSmelling();
            }
              
            Singleton<ControlManager>.instance.DisableAllPlayerControls(this);
            // The dialog camera activates only when one was given and both the player and the
            // speaker exist; otherwise the current camera stays in use.
            if (myDialogCamera != null && playerParticipant != null && currentSpeakingParticipant != null)
            {
                myDialogCamera.gameObject.SetActive(true);
                myDialogCamera.SetCameraFocusVariables(playerParticipant.transform, CDialogParticipant.TransformList(speakingParticipants));
            }
            
            storyIsStarted = true;

            waitingForPlayerChoice = false;
            nPCLabel.text = "";
            message.text = "";
            pCLabel.text = "";
            // Removes choice buttons left over from an earlier dialog.
            for (int i = pCResponse.transform.childCount - 1; i >= 0; i--)
            {
                Destroy(pCResponse.transform.GetChild(i).gameObject);
            }
            ContinueStory();
        }
        else if (debug)
        {
            Debug.LogError("NO STORY LOADED", this);
        }

    }

    /// <summary>
    /// Advances the story one step. A content line goes through NextLine and then starts its queued
    /// audio; a choice point either auto-picks (while skipping all) or builds buttons; when nothing
    /// is left, the dialog ends.
    /// </summary>
    void ContinueStory()
    {
        // Old choices are dropped first, so a choice point never shows buttons left from the
        // previous one.
        currentChoices?.Clear();
        for (int i = pCResponse.transform.childCount - 1; i >= 0; i--)
        {
            Destroy(pCResponse.transform.GetChild(i).gameObject);
        }
        if (debug)
        {
            Debug.Log("DialogManager.ContinueStory()", this);
        }

        if (story.canContinue)
        {
            NextLine();
            // Spoken lines hide the rest of the UI and narration lines show it; uiShown keeps
            // UIManager from being called again when nothing changed.
            if (!narration && storyIsStarted)
            {
                if (uiShown)
                {
                    uiShown = false;
                    Singleton<UIManager>.instance.HideAllUITypes(this);
                }
            }
            else if (!uiShown)
            {
                uiShown = true;
                Singleton<UIManager>.instance.ShowAllUITypes(this);
            }

            // Plays the front queued entry and removes it; while skipping all, nothing plays.
            if (!skippingAll && dialogQueue.Count > 0)
            {
                PlayDialog(dialogQueue[0]);
                dialogQueue.RemoveAt(0);
            }
        }
        else if (story.currentChoices.Count > 0)
        {
            // While skipping all, a valid dr index selects that choice and the story keeps going.
            // Without a valid index, skipping stops here and the choices are shown.
            if (skippingAll && mvpChoice >= 0 && mvpChoice < story.currentChoices.Count)
            {
                story.ChooseChoiceIndex(mvpChoice);
                mvpChoice = -1;
                ContinueStory();

            } else
            {
                skippingAll = false;
                // The player side is treated as the speaker of the choices unless ex tags supplied
                // emotions or no character is selected.
                playerSpeaking = emotions.Length == 0 && PlayerManager.instance.playerCharacter != PlayerManager.Character.None;
                speakerChanged = true;
                ProcessPlayerSpeakerName();
                UpdateSpeakerNameLabels();
                UpdateSpeakerPortrait();
                UpdateReminderText();
                UpdateAnimator();
                ActivateRumble();

                message.text = "";
                Singleton<CursorManager>.instance.ShowCursor(this);

                List<Transform> holding = new List<Transform>();
                for (int i = 0; i < story.currentChoices.Count; i++)
                {
                    // Choices whose text is exactly "Stall" get no button. The remaining buttons
                    // keep their Ink index, so choiceIndex still matches story.currentChoices.
                    if (story.currentChoices[i].text != "Stall")
                    {
                        GameObject choice;
                        if (mvpChoice >= 0 && i == mvpChoice)
                        {
                            choice = Instantiate(mvpChoicePrefab);
                            mvpChoice = -1;
                        }
                        else
                        {
                            choice = Instantiate(choicePrefab);
                        }
                        if (choice != null)
                        {
                            DialogChoice dC = choice.GetComponent<DialogChoice>();
                            if (dC != null)
                            {
                                dC.choiceIndex = i;
                                dC.choiceText.text = story.currentChoices[i].text;
                                holding.Add(choice.transform);
                            }

                            Selectable sel = (Selectable)choice.GetComponentInChildren(typeof(Selectable));

                            if (sel != null)
                            {
                                currentChoices.Add(sel);
                            }
                        }
                    }
                }

                // Buttons are parented in list order, or in random order while the favor meter is
                // shown, and the first one parented receives focus. For example, with three
                // choices and the meter on, each pass takes a random entry from those still in
                // holding.
                bool firstSet = true;
                while (holding.Count > 0)
                {
                    int newIndex = showingFavorMeter ? UnityEngine.Random.Range(0, holding.Count) : 0;
                    holding[newIndex].SetParent(pCResponse.transform);
                    // SetParent keeps the world scale by default, so the local scale is reset to
                    // one under the layout group.
                    holding[newIndex].localScale = Vector3.one;
                    if (firstSet)
                    {
                        firstSet = false;
                        Selectable s = holding[newIndex].GetComponentInChildren<Selectable>();
                        if (s != null)
                        {
                            s.Select();
                        }
                    }

                    holding.RemoveAt(newIndex);
                }

                if (debug)
                {
                    Debug.Log("Current story choice count: " + story.currentChoices.Count, this);
                }

                waitingForPlayerChoice = true;

                if (!isConversation)
                {
                    RotateParticipants();
                }

                // Nobody plays a talking animation while the player is choosing.
                ForceAllSpeakingStates(false);
            }
        }
        else
        {
            // The story is finished: the event is raised, the UI restored, and then the dialog is
            // torn down.
            skippingAll = false;
            if (dialogStopped != null)
            {
                dialogStopped.Invoke();
            }
            Singleton<UIManager>.instance.ShowAllUITypes(this);
            EndDialog();
        }

        // Refreshes the hearts after every step while the meter is on.
        if (showingFavorMeter)
        {
            UpdateFavorMeter();
        }
        // Clears the flag set by MakeChoiceASYNC, so favor sounds play only for the step that
        // follows a choice.
        madeChoice = false;
    }

    /// <summary>
    /// Rumble fires each time choices appear, if a RumbleManager exists.
    /// </summary>
    void ActivateRumble() {
        if (Singleton<RumbleManager>.instance != null) {
            Singleton<RumbleManager>.instance.AddRumbleEvent(lowFreq, highFreq, rumbleDuration, rumblePriority);
        }
    }

    /// <summary>
    /// Reads one Ink line and processes its tags, then displays the line, sends it to subtitles, or
    /// calls ContinueStory again when the line is empty or all dialog is being skipped. Tags are
    /// key=value pairs: the key is lower-cased and trimmed, and the value is the text after the
    /// first '=' up to any second '='.
    /// </summary>
    void NextLine()
    {
        if (debug)
        {
            Debug.Log("DialogManager.NextLine()", this);
        }
        string text = story.Continue().Trim();
        if (debug)
        {
            Debug.Log("text:" + text);
        }
        // Holds this line's clip, volume and wait time; while not skipping all, it is queued for
        // ContinueStory even without an aud tag.
        DialogAudioData newData = new DialogAudioData();

        narration = false;
        String newJournal = "";
        String newQuest = "";
        string popUpText = "";
        speakerChanged = false;
        foreach (string tag in story.currentTags)
        {
            if (debug)
            {
                Debug.Log("Line Tag: " + (tag != null ? tag : "(null)"));
            }
            if (!string.IsNullOrEmpty(tag)) {
                string[] keyValue = tag.Split('=');
                if (debug) {
                    Debug.Log("Entering Tag Switch statment with Tag piece: " + keyValue[0].ToLower().Trim());
                }
                switch (keyValue[0].ToLower().Trim())
                {
                    // si is accepted and ignored.
                    case ("si"):
                        break;
                    case ("aud"):
                        // aud=Name loads currentDialogPath + Name from Resources; when the clip is
                        // found, any playing narration stinger stops.
                        AudioClip fullPath = Resources.Load(currentDialogPath + keyValue[1].Trim()) as AudioClip;
                        if (fullPath != null)
                        {
                            if (debug)
                            {
                                Debug.Log("Queue new audio: " + fullPath.name);
                            }
                            newData.audioClip = fullPath;
                            Singleton<NarrationManager>.instance.StopNarration();
                        }
                        break;
                    case ("wait"):
                        float w = 0;
                        if (float.TryParse(keyValue[1], out w))
                        {
                            newData.waitTime = w;
                        }
                        break;
                    // ex=A|B stores demeanor names for ChangeEmotion; an empty value keeps the
                    // previous list.
                    case ("ex"):
                        string e = keyValue[1];
                        if (e != "")
                        {
                            emotions = e.Split('|');
                        }
                        break;
                    case ("rem"):
                        string r = keyValue[1];
                        if (!string.IsNullOrEmpty(r))
                        {
                            reminderString = r;
                        }
                        break;
                    case ("vol"):
                        float l = 0;
                        if (float.TryParse(keyValue[1], out l))
                        {
                            newData.volume = l;
                        }
                        break;
                    case ("act"):
                        Debug.Log("Story Action:" + keyValue[1].Trim());
                        if (storyAction != null)
                        {
                            storyAction.Invoke(keyValue[1].Trim());
                        }
                        break;
                    // nar marks the line as narration and re-enables player controls one frame
                    // later, so the player can move while it plays.
                    case ("nar"):
                        narration = true;
                        StartCoroutine(DelayedEnableControls());
                        break;
                    // j sets the journal text, with @name@ variables replaced by their values.
                    case ("j"):
                        newJournal = keyValue[1].Trim();
                        newJournal = ParseInkVariables(newJournal);
                        break;
                    // Quest tags: q and q_ns set the objective text; q_p and q_nsp set the popup
                    // text, with $action$ names turned into button text. The _ns forms set noSave.
                    // The journal call after the loop uses these texts.
                    case ("q"):
                        noSave = false;
                        newQuest = keyValue[1].Trim();
                        newQuest = ParseInkVariables(newQuest);
                        break;

                    case ("q_ns"):
                        noSave = true;
                        newQuest = keyValue[1].Trim();
                        newQuest = ParseInkVariables(newQuest);
                        break;
                    case ("q_p"):
                        noSave = false;
                        popUpText = PopupTextWithControlReplace(keyValue[1].Trim());
                        popUpText = ParseInkVariables(popUpText);
                        break;
                    case ("q_nsp"):
                        noSave = true;
                        popUpText = PopupTextWithControlReplace(keyValue[1].Trim());
                        popUpText = ParseInkVariables(popUpText);
                        break;
                    // q_c=ID completes objective ID in the journal and in the objective manager;
                    // q_nsc does the same but passes false to the journal; q_f fails the
                    // objective. IDs that are not integers are ignored.
                    case ("q_c"):
                        int cid = 0;
                        if (Int32.TryParse(keyValue[1].Trim(), out cid))
                        {
                            Singleton<JournalManager>.instance.CompleteObjective(cid);
                            if (objectiveManager != null)
                            {
                                objectiveManager.CompleteObjective(cid);
                            }
                        }
                        break;
                    case ("q_nsc"):
                        int nscid = 0;
                        if (Int32.TryParse(keyValue[1].Trim(), out nscid))
                        {
                            Singleton<JournalManager>.instance.CompleteObjective(nscid, false);
                            if (objectiveManager != null)
                            {
                                objectiveManager.CompleteObjective(nscid);
                            }
                        }
                        break;
                    case ("q_f"):
                        int fid = 0;
                        if (Int32.TryParse(keyValue[1].Trim(), out fid))
                        {
                            Singleton<JournalManager>.instance.FailObjective(fid);
                            if (objectiveManager != null)
                            {
                                objectiveManager.FailObjective(fid);
                            }
                        }
                        break;
                    // ct queues a chapter title for LateUpdate to show.
                    case ("ct"):
                        string ctText = keyValue[1].Trim();
                        if (ctText != null && ctText != "" && chapterTitles != null)
                        {
                            chapterTitles.Add(ctText);
                        }
                        break;
                    // s=Name|Demeanor switches the speaker; for example, s=Guard|Angry gives
                    // speaker Guard with demeanor Angry, and without '|' the demeanor is Neutral.
                    // If Name is registered with a transform, that character joins the
                    // participants and becomes the current speaker.
                    case ("s"):
                        string[] speakerTag = keyValue[1].Split('|');
                        string speaker = speakerTag[0].Trim();
                        string demeanor = "Neutral";
                        if (speakerTag.Length > 1)
                        {
                            demeanor = speakerTag[1].Trim();
                        }
                        speakerChanged = currentSpeakerName != speaker;
                        demeanorChanged = currentSpeakerDemeanor != demeanor;

                        currentSpeakerName = speaker;
                        currentSpeakerDemeanor = demeanor;
                        {
                            int aId = GetAssociateIndexByName(currentSpeakerName);
                            if (aId >= 0 && charactersInScene.Count > aId && charactersInScene[aId].transform != null)
                            {
                                currentSpeakingParticipant = AddAndReturnNewParticipant(charactersInScene[aId].transform);
                            }
                            break;
                        }
                    // cvi_ and tem_ tags add a signed integer to the matching stat on thePC; for
                    // example, tem_ch_c=-2 lowers tem_choleric by 2. They do nothing when thePC is
                    // null or the value is not an integer.
                    case ("cvi_ba_c"):
                        int iba = 0;
                        if (Int32.TryParse(keyValue[1], out iba) && thePC != null)
                        {
                            thePC.cvi_banker += iba;
                        }
                        break;
                    case ("cvi_bu_c"):
                        int ibu = 0;
                        if (Int32.TryParse(keyValue[1], out ibu) && thePC != null)
                        {
                            thePC.cvi_builder += ibu;
                        }
                        break;
                    case ("cvi_in_c"):
                        int iin = 0;
                        if (Int32.TryParse(keyValue[1], out iin) && thePC != null)
                        {
                            thePC.cvi_innovator += iin;
                        }
                        break;
                    case ("cvi_me_c"):
                        int ime = 0;
                        if (Int32.TryParse(keyValue[1], out ime) && thePC != null)
                        {
                            thePC.cvi_merchant += ime;
                        }
                        break;
                    case ("tem_su_c"):
                        int tsu = 0;
                        if (Int32.TryParse(keyValue[1], out tsu) && thePC != null)
                        {
                            thePC.tem_supine += tsu;
                        }
                        break;
                    case ("tem_sa_c"):
                        int tsa = 0;
                        if (Int32.TryParse(keyValue[1], out tsa) && thePC != null)
                        {
                            thePC.tem_sanguine += tsa;
                        }
                        break;
                    case ("tem_ch_c"):
                        int tch = 0;
                        if (Int32.TryParse(keyValue[1], out tch) && thePC != null)
                        {
                            thePC.tem_choleric += tch;
                        }
                        break;
                    case ("tem_me_c"):
                        int tme = 0;
                        if (Int32.TryParse(keyValue[1], out tme) && thePC != null)
                        {
                            thePC.tem_melancholy += tme;
                        }
                        break;
                    // rel_ tags add their integer to the matching relationship value on
                    // theRefugee, under the same rules.
                    case ("rel_fa_c"):
                        int rfa = 0;
                        if (Int32.TryParse(keyValue[1], out rfa) && theRefugee != null)
                        {
                            theRefugee.rel_familiarity += rfa;
                        }
                        break;
                    case ("rel_li_c"):
                        int rli = 0;
                        if (Int32.TryParse(keyValue[1], out rli) && theRefugee != null)
                        {
                            theRefugee.rel_likability += rli;
                        }
                        break;
                    case ("rel_tr_c"):
                        int rtr = 0;
                        if (Int32.TryParse(keyValue[1], out rtr) && theRefugee != null)
                        {
                            theRefugee.rel_trust += rtr;
                        }
                        break;
                    // st=Name|Type plays the Resources clip currentDialogPath + Name through
                    // NarrationManager; a value without '|' plays nothing.
                    case ("st"):
                        string[] newStingerSplit = keyValue[1].Split('|');
                        if (newStingerSplit.Length > 1)
                        {
                            string newStingerName = newStingerSplit[0].Trim();
                            string newStingerType = newStingerSplit[1].Trim();

                            if (newStingerName != "")
                            {
                                AudioClip stinger = Resources.Load<AudioClip>(currentDialogPath + newStingerName);
                                if (stinger != null)
                                {
                                    Singleton<NarrationManager>.instance.PlayNarration(stinger);
                                }
                                else if (debug)
                                {
                                    Debug.LogWarning("Error: Audio Clip Not Found At: " + currentDialogPath + newStingerName);
                                }
                            }
                        };
                        break;
                    // inv_add adds an Item named with the raw value; inv_rmv removes the item with
                    // that name. Neither trims the value.
                    case ("inv_add"):
                        Item newItem = new Item();
                        newItem.name = keyValue[1];
                        Singleton<PlayerInventory>.instance.AddItem(newItem);
                        break;
                    case ("inv_rmv"):
                        Singleton<PlayerInventory>.instance.RemoveItem(keyValue[1]);
                        break;
                // tr=Seconds|Choice starts a response timer; for example, tr=8|1 submits choice 1
                // if the player has not chosen within 8 seconds. Both parts must parse, or the tag
                // is ignored.
                case ("tr"):
                    string[] responseTimerSplit = keyValue[1].Split('|');
                    if (responseTimerSplit.Length > 1)
                    {
                        float newTrTime = -1f;
                        int newTrChoice = -1;
                        if (float.TryParse(responseTimerSplit[0], out newTrTime) && Int32.TryParse(responseTimerSplit[1], out newTrChoice))
                        {
                            responseTime = newTrTime;
                            responseTimer = newTrTime;
                            responseTimerFailChoice = newTrChoice;
                            if (responseTimerUIBase != null) {
                                responseTimerUIBase.SetActive(true);
                            }
                        }
                    }
                    break;
                // dr=Index sets mvpChoice for the next choice point.
                case ("dr"):
                    mvpChoice = Int32.Parse(keyValue[1]);
                    break;
                case ("fm_on"):
                    ShowFavorMeter();
                    UpdateFavorMeter();
                    break;
                case ("fm_off"):
                    HideFavorMeter();
                    break;
                // Unknown keys are logged and otherwise ignored.
                default:
                    Debug.LogWarning("TAG NOT FOUND: " + keyValue[0].ToLower().Trim());
                    break;
                }
            }
        }
            // Each line makes at most one journal call: journal text alone makes a plain entry;
            // any quest text makes an objective (through objectiveManager when assigned); popup
            // text alone makes popup text.
            if (!string.IsNullOrEmpty(newJournal) && string.IsNullOrEmpty(newQuest))
            {
                Singleton<JournalManager>.instance.NewEntry(newJournal, popUpText);
                newJournal = null;
                popUpText = null;
            } else if (!string.IsNullOrEmpty(newQuest))
            {
                if (objectiveManager != null)
                {
                    objectiveManager.AddObjective(newJournal, newQuest, popUpText);
                }
                else
                {
                    Singleton<JournalManager>.instance.NewEntry(newJournal, newQuest, popUpText);
                }
                newJournal = null;
                newQuest = null;
                popUpText = null;
            } else if (!string.IsNullOrEmpty(popUpText))
            {
                Singleton<JournalManager>.instance.NewPopupText(popUpText);
                popUpText = null;
            }
        // While skipping all, the line is neither queued nor shown, and the story advances at
        // once.
        if (!skippingAll)
        {
            dialogQueue.Add(newData);
            if (debug)
            {
                Debug.Log("DIALOG:" + text);
            }
            // A speaker tag of PLAYER marks a player line; ProcessPlayerSpeakerName then replaces
            // that name with the character name.
            playerSpeaking = currentSpeakerName == "PLAYER";

            ProcessPlayerSpeakerName();

            UpdateSpeakerNameLabels();
            UpdateSpeakerPortrait();
            // Player lines give the speaker role to the player participant, so the camera and
            // talking states follow the player.
            if (speakerChanged && playerSpeaking && playerParticipant != null)
            {
                currentSpeakingParticipant = playerParticipant;
                
            }

            if (!narration && subManager != null)
            {
                subManager.HideSubtitle(true);
            }
            UpdateAnimator();
            if (!string.IsNullOrEmpty(text))
            {
                text = ParseInkVariables(text);
            }

            if (!narration)
            {
                // Empty spoken lines are skipped straight to the next step.
                if (!string.IsNullOrEmpty(text))
                {
                    message.text = text;
                    if (!isConversation)
                    {
                        RotateParticipants();
                    }
                    UpdateAllSpeakingStates();
                }
                else
                {
                    message.text = "";
                    ContinueStory();
                }
            } else
            {
                if (!string.IsNullOrEmpty(text))
                {
                    // The subtitle manager is looked up again for each narration line that has
                    // text.
                    subManager = GameObject.FindObjectOfType<SubtitleManager>();
                    if (subManager != null)
                    {
                        subManager.ShowInkSubtitle(currentSpeakerName + ": " + text);
                    }
                } else
                {
                    if (subManager != null)
                    {
                        subManager.HideSubtitle(true);
                    }
                    ContinueStory();
                }
                // Narration ends the face-to-face state: talking and conversation states are
                // switched off, so the next spoken line rotates the participants again.
                if (isConversation) {
                    ForceAllSpeakingStates(false);
                    TransitionConversationState(false);
                    isConversation = false;
                }

            }

            if (speakerChanged && myDialogCamera != null) {
                myDialogCamera.ChangeFocus(currentSpeakingParticipant.transform);
            }

            if (lineStarted != null) {
                lineStarted.Invoke(newData.audioClip != null, narration);
            }
        } else
        {
            ContinueStory();
        }
        
    }

    /// <summary>
    /// Replaces the name with the selected character's enum name, or "Player" when none is
    /// selected; it only acts on player lines.
    /// </summary>
    void ProcessPlayerSpeakerName()
    {
        if (playerSpeaking)
        {
            if (PlayerManager.instance.playerCharacter != PlayerManager.Character.None)
            {
                currentSpeakerName = PlayerManager.instance.playerCharacter.ToString();
            } else
            {
                currentSpeakerName = "Player";
            }
        }
    }

    /// <summary>
    /// Writes the name to the player or the NPC label; the other label keeps its last text.
    /// </summary>
    void UpdateSpeakerNameLabels()
    {
        if (currentSpeakerName != null)
        {
            if (playerSpeaking)
            {
                pCLabel.text = currentSpeakerName;
            }
            else
            {
                nPCLabel.text = currentSpeakerName;
            }
        }
    }

    /// <summary>
    /// When the speaker, demeanor or first-load flag calls for it, loads the portrait in up to
    /// three tries. For NPC "Old Man" with demeanor Angry it tries DialogPortrait_Old_Man_Angry,
    /// then DialogPortrait_Old_Man_Neutral, then DialogPortrait_Other. Player lines try
    /// DialogPortrait_&lt;Character&gt;_PC_&lt;Demeanor&gt;, then _PC_Neutral, then
    /// DialogPortrait_Player. Each miss is recorded.
    /// </summary>
    void UpdateSpeakerPortrait()
    {
        if (currentSpeakerName != null && currentSpeakerDemeanor != null)
        {
            if (speakerChanged || demeanorChanged || firstLoad) {
                Sprite newPortrait = null;
                string currentCharacter = PlayerManager.instance.playerCharacter.ToString();
                if (playerSpeaking)
                {
                    newPortrait = Resources.Load<Sprite>(dialogPortraitsLocation + "DialogPortrait_" + currentCharacter + "_PC_" + currentSpeakerDemeanor);
                }
                else
                {
                    newPortrait = Resources.Load<Sprite>(dialogPortraitsLocation + "DialogPortrait_" + currentSpeakerName.Replace(' ', '_') + "_" + currentSpeakerDemeanor);
                }

                if (newPortrait == null)
                {
                    string newS = "DialogPortrait_" + currentSpeakerName + "_" + currentSpeakerDemeanor;
                    if (!missingSpeakerPortraits.Contains(newS))
                    {
                        missingSpeakerPortraits.Add(newS);
                    }
                    if (playerSpeaking)
                    {
                        newPortrait = Resources.Load<Sprite>(dialogPortraitsLocation + "DialogPortrait_" + currentCharacter + "_PC_Neutral");
                    }
                    else
                    {
                        newPortrait = Resources.Load<Sprite>(dialogPortraitsLocation + "DialogPortrait_" + currentSpeakerName.Replace(' ', '_') + "_Neutral");
                    }
                }

                if (newPortrait != null)
                {
                    if (playerSpeaking)
                    {
                        pCPortrait.sprite = newPortrait;
                    }
                    else
                    {
                        nPCPortrait.sprite = newPortrait;
                    }
                }
                else
                {
                    string newSTwo = "DialogPortrait_" + currentSpeakerName + "_Neutral";
                    if (!missingSpeakerPortraits.Contains(newSTwo))
                    {
                        missingSpeakerPortraits.Add(newSTwo);
                    }
                    if (playerSpeaking)
                    {
                        pCPortrait.sprite = Resources.Load<Sprite>(dialogPortraitsLocation + "DialogPortrait_Player");
                    }
                    else
                    {
                        nPCPortrait.sprite = Resources.Load<Sprite>(dialogPortraitsLocation + "DialogPortrait_Other");
                    }
                } 
             }
        }
    }


    /// <summary>
    /// Shows the panel with reminderString when it has text; otherwise hides the panel and empties
    /// its text.
    /// </summary>
    void UpdateReminderText() {
        if (!string.IsNullOrEmpty(reminderString)) {
            reminderPanel.SetActive(true);
            reminderText.text = reminderString;
        }
        else {
            reminderPanel.SetActive(false);
            reminderText.text = "";
        }
    }

    /// <summary>
    /// Shows the dialog box for spoken lines and hides it for narration. It sets PlayerSpeaking,
    /// fires NewLine on every line, and fires SpeakerChanged when a flag calls for it. It also
    /// clears firstLoad, so the portrait update has to run before it.
    /// </summary>
    void UpdateAnimator()
    {
        if (dialogAnimator != null)
        {
            if (!dialogAnimator.gameObject.activeSelf && !narration)
            {
                dialogAnimator.gameObject.SetActive(true);
                dialogAnimator.SetBool("Showing", true);
            } else if (narration)
            {
                dialogAnimator.SetBool("Showing", false);
                dialogAnimator.gameObject.SetActive(false);
            }
            dialogAnimator.SetBool("PlayerSpeaking", playerSpeaking);
            if (speakerChanged || demeanorChanged || firstLoad)
            {
                
                dialogAnimator.SetTrigger("SpeakerChanged");
            }
            dialogAnimator.SetTrigger("NewLine");
        }
        firstLoad = false;
    }

    string ParseInkVariables(string originalText) {
        string parsedText = "";
        string[] splitText = originalText.Split('@');
        for (int s = 0; s < splitText.Length; s++) {
            if (s % 2 == 0)
            {
                parsedText += splitText[s];
            }
            else
            {
                parsedText += Singleton<DialogManager>.instance.GetStoryVariable(splitText[s]);
            }

        }
        return parsedText;
    }

    /// <summary>
    /// Tears the dialog down: hides the box, re-enables controls one frame later, hides the cursor,
    /// exits the camera, and clears subtitles, the response timer and the favor meter. It then ends
    /// conversation states and releases all participants. It does not raise dialogStopped.
    /// </summary>
    void EndDialog()
    {
        if (debug)
        {
            Debug.Log("DialogManager.EndDialog()");
        }
        if (dialogAnimator != null)
        {
            dialogAnimator.SetBool("Showing", false);
        }
        StartCoroutine(DelayedEnableControls());
        Singleton<CursorManager>.instance.HideCursor(this);

        if (myDialogCamera != null)
        {
            myDialogCamera.ExitDialog();
            myDialogCamera.gameObject.SetActive(false);
        }

        storyIsStarted = false;
        narration = false;
        if (subManager != null)
        {
            subManager.HideSubtitle(true);
        }
        responseTime = 0;
        responseTimer = 0;
        responseTimerFailChoice = -1;
        if (responseTimerUIBase != null) {
            responseTimerUIBase.SetActive(false);
        }
        HideFavorMeter();

        // A conversation resets every participant; otherwise only the current speaker leaves
        // conversation state before the group transition.
        if (isConversation)
        {
            ForceAllSpeakingStates(false);
            TransitionConversationState(false);
            isConversation = false;
        }
        else if (currentSpeakingParticipant != null)
        {
            currentSpeakingParticipant.UpdateConversationState(false);
            TransitionConversationState(false);
        }

        ReleaseSpeakingParticipants();
        emotions = new string[] { };
        reminderString = "";
        UpdateReminderText();
    }

    /// <summary>
    /// Exits and deactivates the previous camera before storing the new one; the new camera is not
    /// activated here.
    /// </summary>
    public void OverrideCurrentDialogCamera(DialogCameraOperator newOperator) {
        if (myDialogCamera != null) {
            myDialogCamera.ExitDialog();
            myDialogCamera.gameObject.SetActive(false);
        }
        myDialogCamera = newOperator;
    }

    public void MakeChoice(ChoiceType type) {
        if (debug)
        {
            Debug.Log("DialogManager.MakeChoice(" + type + "(" + (int)type + "))", this);
        }
        MakeChoice((int)type);

    }

    /// <summary>
    /// Hides the cursor, raises dialogChoiceMade, and starts the choice coroutine unless one is
    /// already pending. The response timer, emotions and reminder are cleared even when the choice
    /// is dropped.
    /// </summary>
    public void MakeChoice(int choiceIndex) {
        if (debug)
        {
            Debug.Log("DialogManager.MakeChoice(" + choiceIndex + ")", this);
        }
        Singleton<CursorManager>.instance.HideCursor(this);

        if (dialogChoiceMade != null) {
            dialogChoiceMade.Invoke();
        }
        if (!makingChoice)
            StartCoroutine(MakeChoiceASYNC(choiceIndex));

        responseTime = 0;
        responseTimer = 0;
        responseTimerFailChoice = -1;
        if (responseTimerUIBase != null) {
            responseTimerUIBase.SetActive(false);
        }

        emotions = new string[] { };
        reminderString = "";
        UpdateReminderText();

    }
    /// <summary>
    /// Waits two frames, then applies the choice and continues the story. An index outside the
    /// current choices does nothing, so the buttons stay up and waitingForPlayerChoice stays true.
    /// </summary>
    IEnumerator MakeChoiceASYNC(int choiceIndex) {
        if (debug)
        {
            Debug.Log("DialogManager.MakeChoiceASYNC(" + choiceIndex + ")\nChoice count: " + story.currentChoices.Count, this);
        }
        if (0 <= choiceIndex && choiceIndex < story.currentChoices.Count)
        {
            if (debug)
            {
                Debug.Log("Making Choice", this);
            }
            makingChoice = true;
            yield return null;
            yield return null;
            story.ChooseChoiceIndex(choiceIndex);
            waitingForPlayerChoice = false;
            madeChoice = true;

            ContinueStory();
            makingChoice = false;
        }
    }

    /// <summary>
    /// Writes a line into the labels; for a speaker named Player, only the player label is set, to
    /// Sophia.
    /// </summary>
    void CreateContentView(string text, string speakerName)
    {
        if (debug)
        {
            Debug.Log("Make Content View");
        }
        if (speakerName == "Player")
        {
            pCLabel.text = "Sophia";
        }
        else
        {
            nPCLabel.text = speakerName;
            message.text = text;
        }
    }

    /// <summary>
    /// Fades the voice clip out, at a rate that takes a full-volume clip to zero in about 0.25 s,
    /// then stops it, restores its volume and advances one step. While skipping is set, Update does
    /// not advance during the fade.
    /// </summary>
    IEnumerator SkipDialog() {
        skipping = true;
        yield return null;
        float oldVolume = myAudioSource.volume;
        while (myAudioSource.volume > 0)
        {
            myAudioSource.volume -= (Time.deltaTime / 0.25f);
            yield return new WaitForSeconds(Time.deltaTime);
        }
        myAudioSource.Stop();
        myAudioSource.volume = oldVolume;
        playing = false;
        skipping = false;
        ContinueStory();
    }

    /// <summary>
    /// Same fade as SkipDialog, but it also sets skippingAll, so ContinueStory and NextLine consume
    /// lines without showing them until a choice point without a usable dr index, or the end.
    /// </summary>
    IEnumerator SkipAllDialog() {
        skipping = true;
        skippingAll = true;
        yield return null;
        float oldVolume = myAudioSource.volume;
        while (myAudioSource.volume > 0)
        {
            myAudioSource.volume -= (Time.deltaTime / 0.25f);
            yield return new WaitForSeconds(Time.deltaTime);
        }
        myAudioSource.Stop();
        myAudioSource.volume = oldVolume;
        playing = false;
        skipping = false;
        ContinueStory();
    }

    /// <summary>
    /// True while a skip fade is running.
    /// </summary>
    private bool skipping = false;
    /// <summary>
    /// Advances the dialog while the game is not paused. With a clip assigned, the line ends when
    /// the clip stops; without one, it auto-advances noAudioContinueDelay seconds after PlayDialog,
    /// and the continue key advances sooner. While a clip plays, continue fades it and skip-all
    /// skips ahead; narration lines ignore both keys.
    /// </summary>
    void Update() {
        if (Singleton<PauseManager>.instance == null || !Singleton<PauseManager>.instance.IsPaused())
        {
            if (storyIsLoaded && storyIsStarted && !waitingForPlayerChoice && !skipping)
            {
                if ((myAudioSource != null && myAudioSource.clip != null) || Time.time >= noAudioContinueTime)
                {
                    if (!myAudioSource.isPlaying && !paused)
                    {
                        playing = false;
                        ContinueStory();
                    }
                    else if (!narration)
                    {
                        if (Singleton<KeybindsManager>.instance.GetButtonDown("ContinueDialog"))
                        {
                            Debug.Log("[ButtonTest] KeybindsManager.instance.GetButtonDown(\"ContinueDialog\")");
                            StartCoroutine(SkipDialog());
                        }
                        else if (Singleton<KeybindsManager>.instance.GetButtonDown("SkipAllDialog"))
                        {
                            StartCoroutine(SkipAllDialog());
                        }
                    }
                }
                else if (Singleton<KeybindsManager>.instance.GetButtonDown("ContinueDialog"))
                {
                    ContinueStory();
                }
                else if (!narration && Singleton<KeybindsManager>.instance.GetButtonDown("SkipAllDialog"))
                {
                    StartCoroutine(SkipAllDialog());
                }
            }

            // Counts down only while a choice is waiting and a tr tag set both a time and a fail
            // choice. The animation is sampled at the elapsed fraction: with 8 s in total and 2 s
            // left, it samples at 0.75 of the clip length.
            if (waitingForPlayerChoice && responseTimer > 0 && responseTimerFailChoice >= 0 && responseTime > 0)
            {
                responseTimer -= Time.deltaTime;
                if (responseTimerAnimation != null && responseTimerAnimation.clip != null)
                {
                    responseTimerAnimation.clip.SampleAnimation(responseTimerAnimation.gameObject,
                        (1f - (responseTimer / responseTime)) * responseTimerAnimation.clip.length);
                }
                // On timeout, the fail choice is submitted as if the player had picked it.
                if (responseTimer <= 0)
                {
                    MakeChoice(responseTimerFailChoice);
                }
            }
        }
    }

    /// <summary>
    /// While no story is running, deactivates the dialog box once its animator is out of
    /// transition. It also runs the chapter title queue and deactivates the chapter object after a
    /// display has finished.
    /// </summary>
    private void LateUpdate()
    {
        if (!storyIsStarted || (!storyIsStarted && !inCutscene))
        {
            if (dialogAnimator != null)
            {
                if (dialogAnimator.gameObject.activeInHierarchy && !dialogAnimator.IsInTransition(0))
                {
                    dialogAnimator.gameObject.SetActive(false);
                }
            }
        }

        if (chapterTitles != null && chapterTitles.Count > 0) {
            ShowChapterTitles();
        }
        // chapterWait skips one LateUpdate after a display ends, so the transition check runs
        // after the animator has had a frame to react to Showing being false.
        if (!chapterWait && chapterShown)
        {
            if (chapterAnimator != null)
            {
                if (chapterAnimator.gameObject.activeInHierarchy && !chapterAnimator.IsInTransition(0))
                {
                    chapterAnimator.gameObject.SetActive(false);
                    chapterShown = false;
                }
            }
        } else if (chapterWait)
        {
            chapterWait = false;
        }
    }

    /// <summary>
    /// Starts a queued line's clip at its volume, unless paused (PauseEvent starts it on unpause),
    /// and starts the clip-less timeout.
    /// </summary>
    void PlayDialog(DialogAudioData newDialogPackage)
    {
        myAudioSource.volume = newDialogPackage.volume;
        myAudioSource.clip = newDialogPackage.audioClip;
        if (!paused)
        {
            myAudioSource.Play();
        }

        noAudioContinueTime = Time.time + noAudioContinueDelay;
        playing = true;
        waitTimer = newDialogPackage.waitTime;
    }

    /// <summary>
    /// Shows the front title for showChapterFor seconds (4 by default), counting down by frame
    /// time, then the next title. After the last one it hides the animator and sets chapterShown
    /// and chapterWait. Without a chapterAnimator, queued titles are discarded.
    /// </summary>
    void ShowChapterTitles()
    {
        if (chapterAnimator != null)
        {
            if (chapterTitles != null && chapterTitles.Count > 0) {
                if (!showingChapter) {
                    showingChapter = true;
                    chapterText.text = "Chapter: " + chapterTitles[0];
                    chapterAnimator.gameObject.SetActive(true);
                    chapterAnimator.SetBool("Showing", true);
                    showChapterTime = showChapterFor;
                
                }
                if (showChapterTime > 0) {
                    showChapterTime -= Time.deltaTime;
                } else {
                    chapterTitles.RemoveAt(0);
                    if (chapterTitles.Count > 0) {
                        chapterText.text = "Chapter: " + chapterTitles[0];
                        showChapterTime = showChapterFor;
                    } else {
                        chapterAnimator.SetBool("Showing", false);
                        showingChapter = false;
                        chapterShown = true;
                        chapterWait = true;

                    }
                }
            }
        }
        else {
            chapterTitles.Clear();
        }
    }

    /// <summary>
    /// Lets callers re-enable specific control types under this manager's lock while the dialog
    /// runs.
    /// </summary>
    public void ReleaseDialogControlLocks(ControlManager.ControlType[] controlsToEnable) {
        Singleton<ControlManager>.instance.EnablePlayerControls(this, controlsToEnable);
    }

    /// <summary>
    /// Re-enables controls one frame later rather than at once.
    /// </summary>
    IEnumerator DelayedEnableControls() {
        yield return null;
        Singleton<ControlManager>.instance.EnableAllPlayerControls(this);
    }

    /// <summary>
    /// Splits on '$' and passes every non-empty piece, plain text included, through
    /// ButtonTextForSentinel; "Press $Interact$ to open" gives "Press ", "Interact", " to open". A
    /// known action missing from the input actions empties the whole result; one with no binding
    /// becomes [Unassigned]; pieces matching no action name pass through unchanged.
    /// </summary>
    public string PopupTextWithControlReplace(string popupText)
    {
        string[] sentinelSplitString = popupText.Split('$');
        System.Text.StringBuilder newString = new System.Text.StringBuilder("");
        string modText;
        foreach (string str in sentinelSplitString)
        {
            if (!string.IsNullOrEmpty(str))
            {
                modText = ButtonTextForSentinel(str);
                if (string.IsNullOrEmpty(modText))
                {
                    if (modText == null) {
                        return "";
                    } else {
                        modText = "[Unassigned]";
                    }
                }
                newString.Append(modText);
            }
        }
        return newString.ToString();
    }

    /// <summary>
    /// Maps an action name, ignoring case, to its binding text and then to a sprite string; text
    /// matching no name is returned unchanged. toggleobjectivepanel looks up the action
    /// ToggleObjectivesPanel.
    /// </summary>
    public string ButtonTextForSentinel(string sentinelButton)
    {

        string returnString = sentinelButton;

        switch (sentinelButton.ToLower())
        {
            case ("moveforward"):
                returnString = GetButtontext("MoveForward");
                break;
            case ("movebackward"):
                returnString = GetButtontext("MoveBackward");
                break;
            case ("moveleft"):
                returnString = GetButtontext("MoveLeft");
                break;
            case ("moveright"):
                returnString = GetButtontext("MoveRight");
                break;

            case ("lookup"):
                returnString = GetButtontext("LookUp");
                break;
            case ("lookdown"):
                returnString = GetButtontext("LookDown");
                break;
            case ("lookleft"):
                returnString = GetButtontext("LookLeft");
                break;
            case ("lookright"):
                returnString = GetButtontext("LookRight");
                break;
            case ("interact"):
                returnString = GetButtontext("Interact");
                break;
            case ("mobilityaction"):
                returnString = GetButtontext("MobilityAction");
                break;
            case ("dash"):
                returnString = GetButtontext("Dash");
                break;
            case ("stealth"):
                returnString = GetButtontext("Stealth");
                break;
            case ("stealthtoggle"):
                returnString = GetButtontext("StealthToggle");
                break;
            case ("spyglass"):
                returnString = GetButtontext("Spyglass");
                break;
            case ("slingshot"):
                returnString = GetButtontext("Slingshot");
                break;
            case ("fireslingshot"):
                returnString = GetButtontext("FireSlingshot");
                break;
            case ("slingshotpowerdown"):
                returnString = GetButtontext("SlingshotPowerDown");
                break;
            case ("slingshotpowerup"):
                returnString = GetButtontext("SlingshotPowerUp");
                break;
            case ("whistle"):
                returnString = GetButtontext("Whistle");
                break;
            case ("activescent"):
                returnString = GetButtontext("ActiveScent");
                break;
            case ("placerefugeewaypoint"):
                returnString = GetButtontext("PlaceRefugeeWaypoint");
                break;
            case ("lantern"):
                returnString = GetButtontext("Lantern");
                break;
            case ("group"):
                returnString = GetButtontext("Group");
                break;
            case ("togglepause"):
                returnString = GetButtontext("TogglePause");
                break;
            case ("togglenotebook"):
                returnString = GetButtontext("ToggleNotebook");
                break;
            case ("togglemappanel"):
                returnString = GetButtontext("ToggleMapPanel");
                break;
            case ("toggleobjectivepanel"):
                returnString = GetButtontext("ToggleObjectivesPanel");
                break;
            case ("toggleprogresspanel"):
                returnString = GetButtontext("ToggleProgressPanel");
                break;
            case ("toggledocumentspanel"):
                returnString = GetButtontext("ToggleDocumentsPanel");
                break;
            case ("togglescentspanel"):
                returnString = GetButtontext("ToggleScentsPanel");
                break;
            case ("togglebiographiespanel"):
                returnString = GetButtontext("ToggleBiographiesPanel");
                break;
            case ("nextjournaltab"):
                returnString = GetButtontext("NextJournalTab");
                break;
            case ("prevjournaltab"):
                returnString = GetButtontext("PrevJournalTab");
                break;
            case ("menuconfirm"):
                returnString = GetButtontext("MenuConfirm");
                break;
            case ("closemenu"):
                returnString = GetButtontext("CloseMenu");
                break;
            case ("continuedialog"):
                returnString = GetButtontext("ContinueDialog");
                break;
            case ("menuviewcontrols"):
                returnString = GetButtontext("MenuViewControls");
                break;
        }
        
        // Only replaced, non-empty texts go to ControlLookupManager; null and empty results go
        // back to the caller to handle.
        if (returnString != sentinelButton && !string.IsNullOrEmpty(returnString))
        {
            returnString = Singleton<ControlLookupManager>.instance.SpriteStringFromInputSystem(returnString);
        }
        return returnString;
    }

    /// <summary>
    /// Returns null when the action does not exist, "" when it has no binding text or the text is
    /// None, and the binding text otherwise.
    /// </summary>
    string GetButtontext(string inputName)
    {
        if (Singleton<KeybindsManager>.instance.playerInput.actions.FindAction(inputName) == null) { 
            return null; 
        }
        string actionTextHolder = Singleton<KeybindsManager>.instance.GetActionText(inputName);
        if (string.IsNullOrEmpty(actionTextHolder) || actionTextHolder == "None")
        {
            actionTextHolder = "";
        }
        return actionTextHolder;
    }

    /// <summary>
    /// Returns the participant that already has this transform, or creates one, adds it to the list
    /// and turns it toward the player.
    /// </summary>
    CDialogParticipant AddAndReturnNewParticipant(Transform newParticipant) {
        CDialogParticipant toReturn = null;
        if (speakingParticipants == null)
        {
            speakingParticipants = new List<CDialogParticipant>();
        }
        bool found = false;
        if (speakingParticipants.Count > 0)
        {
            for (int p = 0; p < speakingParticipants.Count; p++)
            {
                if (newParticipant == speakingParticipants[p].transform)
                {
                    toReturn = speakingParticipants[p];
                    found = true;
                    break;
                }
            }
        }
        if (!found)
        {
            toReturn = new CDialogParticipant(newParticipant);
            speakingParticipants.Add(toReturn);
            if (playerParticipant != null && playerParticipant.transform != null)
            {
                toReturn.NewRotation(playerParticipant.transform.position, C_OverrideRotation.RotationalMode.NewHorizontalLookAtTarget, this);
            }
            
        }

        return toReturn;
    }

    /// <summary>
    /// Returns true when a participant with the same transform is already listed; otherwise adds
    /// this one, puts it in conversation state and returns false.
    /// </summary>
    bool AddNewParticipant(CDialogParticipant newParticipant)
    {
        if (speakingParticipants == null)
        {
            speakingParticipants = new List<CDialogParticipant>();
        }
        bool found = false;
        if (speakingParticipants.Count > 0)
        {
            for (int p = 0; p < speakingParticipants.Count; p++)
            {
                if (newParticipant.transform == speakingParticipants[p].transform)
                {
                    found = true;
                    break;
                }
            }
        }
        if (!found)
        {
            speakingParticipants.Add(newParticipant);
            newParticipant.UpdateConversationState(true);
        }

        return found;
    }

    /// <summary>
    /// Sets every listed participant and the player to the same talking state.
    /// </summary>
    void ForceAllSpeakingStates(bool newState)
    {
        if (speakingParticipants != null)
        {
            for (int p = 0; p < speakingParticipants.Count; p++)
            {
                if (speakingParticipants[p] != null)
                {
                    speakingParticipants[p].UpdateTalkingState(newState);
                }
            }
        }
        if (playerParticipant != null)
        {
            playerParticipant.UpdateTalkingState(newState);
        }
    }

    /// <summary>
    /// Only participants whose transform is the current speaker's are set to talking, the player
    /// included; with no current speaker, everyone stops.
    /// </summary>
    void UpdateAllSpeakingStates()
    {
        if (currentSpeakingParticipant != null)
        {
            if (speakingParticipants != null)
            {
                for (int p = 0; p < speakingParticipants.Count; p++)
                {
                    if (speakingParticipants[p] != null)
                    {
                        if (currentSpeakingParticipant != null)
                        {
                            speakingParticipants[p].UpdateTalkingState(speakingParticipants[p].transform == currentSpeakingParticipant.transform);
                        }
                        else
                        {
                            speakingParticipants[p].UpdateTalkingState(false);
                        }
                    }
                }
            }
            if (currentSpeakingParticipant != null)
            {
                if (playerParticipant != null)
                {
                    playerParticipant.UpdateTalkingState(playerParticipant.transform == currentSpeakingParticipant.transform);
                }
            }
        } else
        {
            ForceAllSpeakingStates(false);
        }
    }

    /// <summary>
    /// Puts the player and every listed participant into or out of conversation state.
    /// </summary>
    void TransitionConversationState(bool isInConversation)
    {
        if (playerParticipant != null)
        {
            playerParticipant.UpdateConversationState(isInConversation);
        }
        if (speakingParticipants != null)
        {
            for (int p = 0; p < speakingParticipants.Count; p++)
            {
                if (speakingParticipants[p] != null)
                {
                    speakingParticipants[p].UpdateConversationState(isInConversation);
                }
            }
        }
    }

    /// <summary>
    /// Puts the player into conversation state, turns each listed speaker to look horizontally at
    /// the player, and marks the dialog as a conversation. Skipped for narration or when the list
    /// is empty.
    /// </summary>
    void RotateParticipants()
    {
        if (playerParticipant != null && speakingParticipants != null && speakingParticipants.Count > 0 && !narration)
        {
            playerParticipant.UpdateConversationState(true);
            for (int p = 0; p < speakingParticipants.Count; p++)
            {
                if (speakingParticipants[p] != null && playerParticipant.transform != null)
                {
                    speakingParticipants[p].NewRotation(playerParticipant.transform.position, C_OverrideRotation.RotationalMode.NewHorizontalLookAtTarget, this);
                }
            }
            isConversation = true;
        }
        
    }

    /// <summary>
    /// Ends each participant's rotation, empties the list and clears the current speaker.
    /// </summary>
    void ReleaseSpeakingParticipants()
    {
        if (speakingParticipants != null && speakingParticipants.Count > 0)
        {
            for (int p = 0; p < speakingParticipants.Count; p++)
            {
                speakingParticipants[p].EndRotation(this);
            }
        }
        if (speakingParticipants != null)
        {
            speakingParticipants.Clear();
        }
        currentSpeakingParticipant = null;
    }

    /// <summary>
    /// Ends the rotation of the first participant with this transform but leaves it in the list.
    /// </summary>
    public void ReleaseSpeakingParticipant(Transform transformToRelease)
    {
        foreach (CDialogParticipant p in speakingParticipants)
        {
            if (p.transform == transformToRelease)
            {
                p.EndRotation(this);
                break;
            }
        }
    }

    /// <summary>
    /// Sets the transform on an existing name entry or appends a new entry; the lookup first prunes
    /// dead entries it passes. The return value is false in every case.
    /// </summary>
    public bool RegisterCharacterTransform(string name, Transform newTransform)
    {
        if (debug && newTransform != null)
        {
            Debug.Log("Please register " + name + " to " + newTransform.name, newTransform);
        }
        bool exists = false;
        int aId = GetAssociateIndexByName(name);
        if (aId >= 0 && charactersInScene.Count > aId)
        {
            charactersInScene[aId].transform = newTransform;
        } else
        {
            SceneCharacterAssociations newAssoc = new SceneCharacterAssociations();
            newAssoc.name = name;
            newAssoc.transform = newTransform;
            charactersInScene.Add(newAssoc);
        }
        return exists;
    }

    /// <summary>
    /// Returns the entry for the name, or null when there is none.
    /// </summary>
    public SceneCharacterAssociations GetSceneAssociationByName(string name)
    {
        SceneCharacterAssociations association = null;
        
        int aId = GetAssociateIndexByName(name);
        if (aId >= 0 && charactersInScene.Count > aId)
        {
            association = charactersInScene[aId];
        }
        return association;
    }

    /// <summary>
    /// Scans from the end, so a later entry wins over an earlier one with the same name, and
    /// removes null or transform-less entries it passes; entries before the match are not checked.
    /// Returns -1 for a null or empty name or when nothing matches.
    /// </summary>
    int GetAssociateIndexByName(string name)
    {
        int index = -1;
        if (!string.IsNullOrEmpty(name))
        {
            for (int i = charactersInScene.Count - 1; i >= 0; i--)
            {
                if (charactersInScene[i] == null)
                {
                    charactersInScene.RemoveAt(i);
                }
                else if (charactersInScene[i].transform == null)
                {
                    charactersInScene.RemoveAt(i);
                }
                else if (charactersInScene[i].name == name)
                {
                    index = i;
                    break;
                }
            }
        }
        return index;
    }

    /// <summary>
    /// Removes every entry that is null or whose transform is gone.
    /// </summary>
    void CleanUpCharactersInSceneList()
    {
        for (int i = charactersInScene.Count - 1; i >= 0; i--)
        {
            if (charactersInScene[i] == null)
            {
                charactersInScene.RemoveAt(i);
            }
            else if (charactersInScene[i].transform == null)
            {
                charactersInScene.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Shows the meter only when health is assigned; otherwise showingFavorMeter stays false.
    /// </summary>
    [ContextMenu("Show Favor Meter")]
    void ShowFavorMeter()
    {
        if (debug)
        {
            Debug.Log("DialogManager.ShowFavorMeter()", this);
        }
        if (health != null)
        {
            showingFavorMeter = true;
            health.SetActive(true);
        }
    }

    [ContextMenu("Hide Favor Meter")]
    void HideFavorMeter()
    {
        if (debug)
        {
            Debug.Log("DialogManager.HideFavorMeter()", this);
        }
        if (health != null)
        {
            showingFavorMeter = false;
            health.SetActive(false);
        }
    }

    /// <summary>
    /// Reads the Favor Ink variable. Right after a choice, a rise, a fall or no change plays the
    /// matching sound group; for example, 3 to 4 plays favorIncreasedSound. The hearts then show
    /// the new value. A missing variable shows 0 hearts and leaves currentFavor unchanged.
    /// </summary>
    [ContextMenu("Update Favor Meter")]
    void UpdateFavorMeter()
    {
        int newFavor = GetStoryVariable("Favor");
        if (newFavor != -55)
        {
            if (madeChoice) {
                if (newFavor > currentFavor) {
                    if (!string.IsNullOrEmpty(favorIncreasedSound)) {
                        MasterAudio.PlaySoundAndForget(favorIncreasedSound);
                    }
                } else if (newFavor < currentFavor) {
                    if (!string.IsNullOrEmpty(favorDecreasedSound)) {
                        MasterAudio.PlaySoundAndForget(favorDecreasedSound);
                    }
                } else {
                    if (!string.IsNullOrEmpty(favorUnchangedSound)) {
                        MasterAudio.PlaySoundAndForget(favorUnchangedSound);
                    }
                }
            }
            currentFavor = newFavor;
            if (health != null) {
                heartController.UpdateDialogGameHearts(currentFavor);
            }
        } else
        {
            heartController.UpdateDialogGameHearts(0);
        }
    }

    public List<SceneInkDialogAssociation> GetSceneInkAssociations()
    {
        return sceneInkAssociations;
    }

    /// <summary>
    /// Shifts every scene association one slot toward the front, overwriting the first entry. The
    /// count stays the same, and the last slot keeps its entry, so that entry then appears twice.
    /// </summary>
    [ContextMenu("Move Levels Up 1")]
    public void MoveLevelsUpOne()
    {
        if (sceneInkAssociations != null && sceneInkAssociations.Count > 1)
        {
            for (int s = 1; s < sceneInkAssociations.Count; s++)
            {
                sceneInkAssociations[s-1] = sceneInkAssociations[s];
            }
        }
    }
    #endregion
}

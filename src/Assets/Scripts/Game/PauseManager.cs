/*
 * Owns the game's paused state. The TogglePause button starts a coroutine that, a frame later,
 * freezes or resumes time, the cursor, player controls, the HUD and the audio mixer, raises
 * pauseEvent, and opens or animates away the pause menu. Pausing is refused in scenes listed in
 * unpausableScenes and while any blocker is registered, and every scene load forces an unpause.
 * The player reference is kept from PlayerManager so the slingshot and wayglass can be switched
 * off on each state change. Menu objects are deactivated 1.5 seconds of real time after an
 * unpause.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using DarkTonic.MasterAudio;

public class PauseManager : Singleton<PauseManager>
{
    /// <summary>
    /// Raised once per SetPaused run with the resulting state, which can be false even when a pause
    /// was requested.
    /// </summary>
    public static event PauseEvent pauseEvent;
    public delegate void PauseEvent(bool paused);

    private bool paused;
    /// <summary>
    /// False in scenes named in unpausableScenes. It is recomputed in Awake and on each scene load.
    /// </summary>
    private bool pauseableScene;

    public bool debug;

    public PanelManager rootPanelManager;
    public Selectable initialSelection;

    public GameObject baseMenu;
    public List<string> unpausableScenes;
    public GameObject returnToMainMenuButton;
    public GameObject loadDailyMessageButton;
    public GameObject player;
    public Animator myAnimator;
    /// <summary>
    /// Name of the animator bool that is driven true while paused and false otherwise.
    /// </summary>
    private string animatorVisibilityBool = "AmIActive";

    [SoundGroup]
    public string pauseSound;
    [SoundGroup]
    public string unpauseSound;
    [SoundGroup]
    public string buttonClickSound;

    /// <summary>
    /// Objects currently vetoing a pause. IsPauseAllowed is false while this list holds any entry.
    /// It is recreated empty in Start.
    /// </summary>
    private List<MonoBehaviour> pauseBlockers;

    protected PauseManager()
    {
    }

    void OnEnable()
    {
        // These subscriptions are paired with the removals in OnDisable, so a disabled manager
        // stops reacting to scene loads and player changes.
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += SceneManager_sceneLoaded;
        GCC.MessageUI.messageAPIActive += MessageUI_messageAPIActive;
        PlayerManager.playerCharacterSet += PlayerManager_playerCharacterSet;
        
        if (LevelManager.instance_Initialised)
        {
            player = PlayerManager.instance.player;
        }
    }

    private void PlayerManager_playerCharacterSet(PlayerManager.Character character, PlayerMovement_Base playerMovement)
    {
        if (playerMovement != null)
        {
            player = playerMovement.gameObject;
        }
    }

    void OnDisable()
    {
        UnityEngine.SceneManagement.SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
        GCC.MessageUI.messageAPIActive -= MessageUI_messageAPIActive;
        PlayerManager.playerCharacterSet -= PlayerManager_playerCharacterSet;
    }

    void SceneManager_sceneLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
    {
        if (returnToMainMenuButton != null)
        {
            // The return-to-menu button shows in every scene except the main menu, and the daily
            // message button shows only there.
            returnToMainMenuButton.SetActive(scene.name != "Main Menu");
        }
        if (loadDailyMessageButton != null)
        {
            loadDailyMessageButton.SetActive(scene.name == "Main Menu");
        }

        pauseableScene = !unpausableScenes.Contains(scene.name);
        // Every new scene begins unpaused. Passing true also runs UpdateAnimator, which plays the
        // menu's hide animation.
        Unpause(true);
    }

    private void MessageUI_messageAPIActive(bool active)
    {
        if (debug)
        {
            Debug.Log("MessageUI_ACTIVE: " + active.ToString());
        }
    }

    private void MessageUI_modAPIActive(bool active)
    {
        StartCoroutine(SetPaused(active, false));
    }

    protected override void Awake()
    {
        base.Awake();

        if (unpausableScenes != null)
        {
            // Sets the flag for the scene that is active at startup.
            pauseableScene = !unpausableScenes.Contains(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }
        else
        {
            //make sure the array is freshly made.
            if (unpausableScenes != null)
            {
                unpausableScenes.Clear();
            }

            unpausableScenes = new List<string>();
            pauseableScene = true;
        }

        if (debug)
        {
            Debug.Log("Pause Allowed: " + pauseableScene.ToString());
        }
    }

    void Start()
    {
        if (pauseBlockers != null)
        {
            pauseBlockers.Clear();
        }
        pauseBlockers = new List<MonoBehaviour>();

        // Starts unpaused, which applies time scale 1, the hidden cursor, the HUD and player
        // controls once the first frame has passed.
        StartCoroutine(SetPaused(false, true));
    }

    void Update()
    {
        // IsPauseAllowed is checked here for the button and again inside SetPaused.
        if(KeybindsManager.instance.GetButtonDown("TogglePause") && IsPauseAllowed())
        {
            if(paused)
            {
                //I don't know if this check will work, but if we're not on the menu, we should only unpause on the next toggle
                if(rootPanelManager == null || rootPanelManager.IsPanelActive(0))
                {
                    Unpause();
                }
            }
            else
            {
                Pause();
            }
        }
    }

    public void Pause()
    {
        StartCoroutine(SetPaused(true, true));
    }    

    public void Pause(bool showMenu)
    {
        StartCoroutine(SetPaused(true, showMenu));
    }

    public void Unpause()
    {
        StartCoroutine(SetPaused(false, true));
    }

    public void Unpause(bool showMenu)
    {
        StartCoroutine(SetPaused(false, showMenu));
    }

    public void TogglePause()
    {
        StartCoroutine(SetPaused(!paused, true));
    }

    public void TogglePause(bool showMenu)
    {
        StartCoroutine(SetPaused(!paused, showMenu));
    }

    IEnumerator SetPaused(bool newSetting, bool showMenu)
    {
        // Every change lands one frame after the request, so IsPaused called right after Pause
        // still returns the old state.
        yield return null;

        if (debug)
        {
            Debug.Log(string.Format("PauseManager is setting paused state to {0}.  Showing pause menu: {1}", newSetting, showMenu));
        }

        //play the appropriate sounds if we're pausing/unpausing, if the sounds are set, and if the sound mixer is ready
        if(MasterAudio.SoundsReady)
        {
            if (newSetting && !string.IsNullOrEmpty(pauseSound))
            {
                MasterAudio.PlaySoundAndForget(pauseSound);
            }
            else if (!newSetting && !string.IsNullOrEmpty(unpauseSound))
            {
                MasterAudio.PlaySoundAndForget(unpauseSound);
            }
        }

        // A pause requested in an unpausable scene, or while a blocker is registered, ends up as
        // an unpause, so the branch below still restores controls. For example, Pause() with one
        // blocker registered leaves paused false.
        paused = newSetting && IsPauseAllowed();

        if(paused)
        {
            // Time scale 0 halts physics and scaled time. The menu coroutines below use real-time
            // waits so they still run.
            Time.timeScale = 0.0f;

            CursorManager.instance.ShowCursor(this);
            ControlManager.instance.DisableAllPlayerControls(this);
            UIManager.instance.HideAllUITypes(this);
            MasterAudio.PauseMixer();

            if(initialSelection != null)
            {
                initialSelection.Select();
            }
        }
        else
        {
            Time.timeScale = 1.0f;

            //getting actually accurate timings for coroutines is a pain, so we're just sort of guessing how long they'll take.
            //we also can't just call this on the frame where we unpause, the player control script will register it and then jump
            //and I don't want that behaviour.  So, this delay is super hackish and should probably be changed later.
            CursorManager.instance.HideCursor(this);
            StartCoroutine(DelayedEnablePlayerControls());
            UIManager.instance.ShowAllUITypes(this);
            MasterAudio.UnpauseMixer();

            //Clear any selected objects
            if(EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(null);
            }
        }

        // Subscribers receive the final state only after time, controls, UI and audio have been
        // switched.
        if (pauseEvent != null)
        {
            pauseEvent(paused);
        }

        // The root panel is reset to panel 0 each time the menu is shown, so a pause always opens
        // on the first panel.
        if (paused && showMenu && rootPanelManager != null)
        {
            rootPanelManager.gameObject.SetActive(true);
            rootPanelManager.LoadPanel(0);
        }

        if (paused && showMenu && baseMenu != null)
        {
            baseMenu.SetActive(true);
        }

        // Falls back to PlayerManager if neither the event nor OnEnable has supplied a player.
        if(player == null)
        {
            player = PlayerManager.instance.player;
        }

        if(player != null)
        {
            Slingshot playerSlingshot = player.GetComponent<Slingshot>();
            Wayglass playerWayglass = player.GetComponent<Wayglass>();

            // Either tool is switched off on pause and on unpause alike.
            if(playerSlingshot != null && playerSlingshot.slingshotActive)
            {
                playerSlingshot.SwitchMode(false);
            }
            if(playerWayglass != null && playerWayglass.wayglassActive)
            {
                playerWayglass.SwitchMode(false);
            }
        }

        // Without showMenu the animator keeps its previous visibility.
        if (showMenu)
        {
            UpdateAnimator();
        }
    }

    public bool IsPaused()
    {
        return paused;
    }

    public bool IsPauseAllowed()
    {
        // A null blocker list, before Start has run, counts as no blockers.
        return pauseableScene && (pauseBlockers == null || pauseBlockers.Count == 0);
    }

    public bool MenusAllowed()
    {
        // True only while the game is running and a pause would currently be allowed.
        return IsPauseAllowed() && !paused;
    }

    public void BlockPause(MonoBehaviour blocker)
    {
        // Duplicate registrations are ignored, so a single UnblockPause from the same object
        // clears its block.
        if(!pauseBlockers.Contains(blocker))
        {
            pauseBlockers.Add(blocker);
        }
    }

    public void UnblockPause(MonoBehaviour blocker)
    {
        if(pauseBlockers.Contains(blocker))
        {
            pauseBlockers.Remove(blocker);
        }
    }

    public void PlayButtonSound()
    {
        MasterAudio.PlaySoundAndForget(buttonClickSound);
    }

    public void UpdateAnimator()
    {
        if (debug) { Debug.Log("Update the animator; Paused: " + paused.ToString()); }
        if (myAnimator != null)
        {
            myAnimator.SetBool(animatorVisibilityBool, paused);
            StopCoroutine("DelayedDeactivateMenu");
            // Only an unpause schedules deactivation. The menu stays active while its hide
            // animation plays.
            if (!paused) { StartCoroutine(DelayedDeactivateMenu(1.5f)); }
        }
    }

    public IEnumerator DelayedDeactivateMenu(float t)
    {
        // A real-time wait, so the delay does not depend on timeScale.
        yield return new WaitForSecondsRealtime(t);
        // The state is checked again after the wait, so a pause within those 1.5 seconds keeps the
        // menu up.
        if (!paused)
        {
            rootPanelManager?.gameObject.SetActive(false);
            if (baseMenu != null)
            {
                baseMenu.SetActive(false);
            }
        }
    }

    public void HideMenu()
    {
        if (debug) { Debug.Log("Hide the Menu Please"); }
        if (myAnimator != null)
        {
            // The hide animation plays even while paused, but in that case the menu objects are
            // left active.
            myAnimator.SetBool(animatorVisibilityBool, false);
            StopCoroutine("DelayedDeactivateMenu");
            if (!paused) 
            { 
                StartCoroutine(DelayedDeactivateMenu(1.5f)); 
                if (debug)
                {
                    Debug.Log("Hid the Menu, deactivate the gameobject soon please");
                }
            }
            else
            {
                if (debug)
                {
                    Debug.Log("Hid the Menu, but it's paused so don't do the delayed deactivate menu coroutine");
                }
            }
        }
        else
        {
            if (debug)
            {
                Debug.LogWarning("Couldn't hide the Menu, animator is null");
            }
        }
    }

    public IEnumerator DelayedEnablePlayerControls()
    {
        yield return null;

        ControlManager.instance.EnableAllPlayerControls(this);
    }
}

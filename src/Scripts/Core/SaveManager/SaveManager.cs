/*
 * Saves and restores game state as JSON strings in PlayerPrefs, in three stores: a per-level
 * checkpoint, a persistent progress record and a persistent flag record, plus an in-memory soft
 * checkpoint. Each manager singleton's SaveMe output and each registered Saveable's output are
 * turned into strings and nested inside one top-level JSON object, which is written out with
 * ASYNCSave across several frames. Four Coroutine handle fields act as busy flags: saves poll
 * every 0.15 real seconds until loads finish, and loads poll until saves finish, so the two never
 * touch the same managers at once. A load pauses the game, fades out, applies the data, raises the
 * reset events, fades back in and unpauses. A list of string tags counts who is saving or loading,
 * and the save icon is hidden only when that list is empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CMSimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SaveManager :
Singleton<SaveManager>
{
    /// <summary>
    /// Gates the routine progress logs; the soft save path logs regardless of this flag.
    /// </summary>
    public bool debug = false;
    /// <summary>
    /// Seconds added to Time.time to form waitToLoadCheckpoint when a checkpoint load is scheduled
    /// after a scene change or a new Saveable registers.
    /// </summary>
    public float maxWaitTime = 0.5f;
    /// <summary>
    /// Loading yields one frame for each this many OBJECTS entries; it must be above zero, since
    /// the modulo in SendCheckpointData throws on zero.
    /// </summary>
    public int maxObjectsPerFrame = 20;
    /// <summary>
    /// Seconds of scaled game time a hard save waits before writing, giving AbortSave a window to
    /// cancel it.
    /// </summary>
    public float safetyCheckDelay = 5.0f;
    /// <summary>
    /// Inspector toggles polled in Update; each is cleared as soon as its action runs, so it fires
    /// once.
    /// </summary>
    public bool printSave = false;
    public bool newCheckpoint = false;
    public bool loadCheckpoint = false;
    public bool continueGame = false;
    public bool clearSave = false;
    /// <summary>
    /// Scene name kept for callers outside this class; nothing in this class reads it.
    /// </summary>
    public string startingScene = "Dev_Level_1_HilltopCamp_Combined";

    /// <summary>
    /// PlayerPrefs keys; the checkpoint key holds the full checkpoint JSON and the scene key holds
    /// only the scene name, so CheckpointScene can answer without parsing.
    /// </summary>
    public const string checkpointSaveKey = "CHECKPOINT_SAVE_FILE";
    public const string persistentSaveKey = "PERSISTENT_SAVE_FILE";
    public const string persistentFlagsSaveKey = "PERSISTENT_FLAGS_SAVE_FILE";
    public const string checkpointSceneKey = "CHECKPOINT_SAVE_SCENE";
    public const string globalSaveData = "GLOBAL_SAVE_DATA";

    /// <summary>
    /// Set by ActiveSceneChanged when the new scene is the checkpoint scene and the game is being
    /// continued; Update consumes it.
    /// </summary>
    public bool loadSavedCheckpoint = false;
    public float waitToLoadCheckpoint = 0.0f;

    /// <summary>
    /// Scenes where checkpoint saves and loads return early and no automatic load is scheduled.
    /// </summary>
    public List<string> ignoreScenes;
    /// <summary>
    /// Saveables alive in the current scene; rebuilt empty on every active scene change, so each
    /// scene's objects must register again.
    /// </summary>
    public List<Saveable> currentSaveables;

    private Coroutine myLoadingCoroutine;
    /// <summary>
    /// True while a hard or soft load coroutine holds myLoadingCoroutine, which is cleared only at
    /// the end of SendCheckpointData.
    /// </summary>
    public bool loadingCheckpoint
    {
        get
        {
            return myLoadingCoroutine != null;
        }
    }

    /// <summary>
    /// Non-null while a hard or soft save runs; CreateCheckpoint and MakeSoftCheckpoint refuse to
    /// start a second one.
    /// </summary>
    private Coroutine mySavingCoroutine;
    /// <summary>
    /// Set by AbortSave and checked while a hard save waits for loads and during its safety wait;
    /// it is reset to false at the end of every hard save.
    /// </summary>
    private bool abortSave = false;

    private Coroutine myPersistentSavingCoroutine;
    private Coroutine myPersistentLoadingCoroutine;

    /// <summary>
    /// True from a scene change until the first hard save finishes; while true, that save skips the
    /// safety wait and is written even if aborted.
    /// </summary>
    private bool firstSaveInLevel = false;

    /// <summary>
    /// Holds the last soft save JSON; set to "" by CreateCheckpoint and to null by LoadMeAsync, and
    /// either value makes LoadLastSoftCheckpoint fall back to the hard checkpoint.
    /// </summary>
    [SerializeField]
    private string softCheckpoint;

    [HideInInspector]
    public bool overridePlayerPosition = false;
    [HideInInspector]
    public bool overrideCameraOrientation = false;
    [HideInInspector]
    public Transform playerPosition = null;
    [HideInInspector]
    public Transform cameraOrientation = null;

    public delegate void CheckPointReset();
    /// <summary>
    /// Raised after checkpoint data, object data and persistent flags have been applied and half a
    /// real second has passed.
    /// </summary>
    public static event CheckPointReset checkPointReset;

    public delegate void CheckPointResetStarted();
    /// <summary>
    /// Raised before checkpoint data is read or applied, once pending saves have finished.
    /// </summary>
    public static event CheckPointResetStarted checkPointResetStarted;

    public WorldspaceIconManager iconManager;
    private bool saveIconActive = false;

    /// <summary>
    /// Tags of running save and load operations; duplicates count separately and each
    /// TryDisableSaveIcon call removes one.
    /// </summary>
    private List<string> savingCoroutines;

    private void Start()
    {
        if (iconManager == null)
        {
            // Falls back to a scene search only when no manager was assigned in the inspector.
            iconManager = FindObjectOfType<WorldspaceIconManager>();
        }

        if (savingCoroutines != null)
        {
            savingCoroutines.Clear();
        }
        // A fresh list, so icon tags left from an earlier lifetime do not keep the icon showing.
        savingCoroutines = new List<string>();
    }

    /// <summary>
    /// Subscribes to scene changes and starts the persistent load unless one is already running.
    /// </summary>
    void OnEnable()
    {
        UnityEngine.SceneManagement.
        SceneManager.activeSceneChanged += ActiveSceneChanged;
        if (ignoreScenes == null)
        {
            ignoreScenes = new List<string>();
        }

        if (myPersistentLoadingCoroutine == null)
        {
            myPersistentLoadingCoroutine = StartCoroutine(LoadPersistentAsync());
        }
    }

    void OnDisable()
    {
        UnityEngine.SceneManagement.
        SceneManager.activeSceneChanged -= ActiveSceneChanged;
    }

    /// <summary>
    /// Every scene change drops the old Saveables, resets journal entries and marks the next hard
    /// save as the first in the level.
    /// </summary>
    void ActiveSceneChanged(Scene oldScene, Scene newScene)
    {
        if (currentSaveables != null)
        {
            currentSaveables.Clear();
        }
        currentSaveables = new List<Saveable>();
        if (JournalManager.instance_Initialised)
        {
            JournalManager.instance.ResetJournalEntries();
        }
        firstSaveInLevel = true;
        // A load is scheduled only when the new scene matches the stored checkpoint scene and
        // continueGame is set; then the first-save exemption is turned off.
        if (!ignoreScenes.Contains(newScene.name))
        {
            if (CheckpointScene() == newScene.name && SaveManager.instance.continueGame)
            {
                firstSaveInLevel = false;
                loadSavedCheckpoint = true;
                // The "InitialCheckpoint" tag keeps the icon up until SendCheckpointData removes
                // it at the end of the load.
                EnableSaveIcon("InitialCheckpoint");
                waitToLoadCheckpoint = maxWaitTime + Time.time;
            }
        }
    }
    /// <summary>
    /// Adds a Saveable to the current scene's list, giving it an id of the form sceneName_guid when
    /// it has none; for a scene named Camp the id starts with "Camp_". The list does not check for
    /// duplicates.
    /// </summary>
    public void RegisterSaveable(Saveable newSave)
    {
        if (currentSaveables == null)
        {
            currentSaveables = new List<Saveable>();
        }

        if (string.IsNullOrEmpty(newSave.uniqueId))
        {
            var objScene = newSave.gameObject.scene.name;
            var prefix = objScene + "_";
            newSave.uniqueId = prefix + Guid.NewGuid();
        }
        currentSaveables.Add(newSave);
        // While a checkpoint load is pending, each registration pushes the deadline maxWaitTime
        // seconds past now.
        if (loadSavedCheckpoint)
        {
            waitToLoadCheckpoint = maxWaitTime + Time.time;
        }
    }
    /// <summary>
    /// Removes the first matching entry; unknown or null lists are ignored.
    /// </summary>
    public void DeregisterSaveable(Saveable removeSave)
    {
        if (currentSaveables != null)
        {
            if (currentSaveables.Contains(removeSave))
            {
                currentSaveables.Remove(removeSave);
            }
        }
    }
    [ContextMenu("Clear Checkpoint")]
    public void ClearCheckpoint()
    {
        // Removes only the checkpoint JSON; checkpointSceneKey stays, but HasCheckpointData then
        // reports false, so the scene checks below fail too.
        PlayerPrefs.DeleteKey(checkpointSaveKey);
    }

    [ContextMenu("Clear Unpersistent Progress")]
    public void ClearAllUnpersistentProgress()
    {
        JournalManager.instance.ClearJournalEntries();
        NotebookManager.instance.playerInv.ClearInventory();
        ObjectiveManager.instance.ResetObjectiveData();
        ClearCheckpoint();
    }

    [ContextMenu("Clear Persistent Progress")]
    public void ClearPersistentProgress()
    {
        LevelManager.instance.ClearPersistentFlags();
        RankManager.instance.ResetAllRanks();
        ProgressionManager.instance.ResetCollection();
        NotebookManager.instance.ResetAllMapRevealProgress();
        ObjectiveManager.instance.ResetPersistentObjectiveData();
    }


    public bool HasCheckpointData()
    {
        return PlayerPrefs.HasKey(checkpointSaveKey);
    }

    public bool HasCheckpointDataForActiveScene()
    {
        return
            HasCheckpointDataForScene(
                SceneManager.GetActiveScene().name
            );
    }
    /// <summary>
    /// Requires both a stored checkpoint and a matching scene name, so a leftover scene key without
    /// data gives false.
    /// </summary>
    public bool HasCheckpointDataForScene(string sceneName)
    {
        return
            HasCheckpointData() &&
            CheckpointScene() == sceneName;
    }

    /// <summary>
    /// Returns the stored scene key when set; otherwise parses the full checkpoint JSON and reads
    /// its sceneSaved value, and returns "" when neither source has a name.
    /// </summary>
    public string CheckpointScene()
    {
        var checkScene = PlayerPrefs.GetString(checkpointSceneKey, "");
        if (checkScene == "" && HasCheckpointData())
        {
            var dataString =
                PlayerPrefs.GetString(checkpointSaveKey);
            if (dataString != "")
            {
                var theSave =
                    JSON.Parse(dataString);
                if (!string.IsNullOrEmpty(theSave["sceneSaved"]))
                {
                    checkScene = theSave["sceneSaved"];
                }
            }
        }
        return checkScene;
    }

    [ContextMenu("Print Checkpoint Scene")]
    void PrintCheckpointScene()
    {
        Debug.Log("Save Manager Checkpoint Scene: " + CheckpointScene());
    }

    /// <summary>
    /// Shows the icon on the first active tag and records the tag; a null iconManager still records
    /// the tag.
    /// </summary>
    public void EnableSaveIcon(string thingThatIsSaving)
    {
        if (iconManager != null)
        {
            if (!saveIconActive)
            {
                iconManager.EnableSaveIcon();
                saveIconActive = true;
            }
        }

        savingCoroutines.Add(thingThatIsSaving);
    }

    /// <summary>
    /// Removes one occurrence of the tag and, when none remain, hides the icon at the end of the
    /// frame.
    /// </summary>
    void TryDisableSaveIcon(string thingThatStoppedSaving)
    {
        if (savingCoroutines.Contains(thingThatStoppedSaving))
        {
            savingCoroutines.Remove(thingThatStoppedSaving);
        }

        if (savingCoroutines.Count == 0)
        {
            StartCoroutine(DisableSaveIcon());
        }
    }

    IEnumerator DisableSaveIcon()
    {
        yield return new WaitForEndOfFrame();
        iconManager.DisableSaveIcon();
        saveIconActive = false;
    }

    /// <summary>
    /// Runs the scheduled checkpoint load, the inspector toggles and the F5 save and F9 load keys,
    /// which work only while DebugMode is active.
    /// </summary>
    void Update()
    {
        if (loadSavedCheckpoint)
        {
            // The load starts on the first frame where the deadline is still ahead of Time.time,
            // and the flag is cleared so it runs once.
            if (waitToLoadCheckpoint > Time.time)
            {
                LoadLastCheckpoint();
                loadSavedCheckpoint = false;

            }

        }
        if (printSave)
        {
            if (debug)
            {
                Debug.Log("Printing Saved File");
            }
            // The checkpoint string is read every time, but printed only when debug is on.
            var dataString =
                            PlayerPrefs.GetString(checkpointSaveKey);
            if (debug)
            {
                Debug.Log(dataString);
            }
            printSave = false;
        }

        if (newCheckpoint ||
            (DebugMode.instance.active && Input.GetKeyDown(KeyCode.F5)))
        {
            newCheckpoint = false;
            if (debug)
            {
                Debug.Log("CheckPointSaved:");
            }
            CreateCheckpoint();
        }
        if (loadCheckpoint ||
            (DebugMode.instance.active && Input.GetKeyDown(KeyCode.F9)))
        {
            loadCheckpoint = false;
            if (debug)
            {
                Debug.Log("LoadingCheckpoint:");
            }
            LoadLastCheckpoint();
        }

        if (clearSave)
        {
            clearSave = false;
            // Deletes only the checkpoint JSON, like ClearCheckpoint.
            PlayerPrefs.DeleteKey(checkpointSaveKey);
        }
    }

    /// <summary>
    /// Only flags a hard save that is running; SoftSaveMe never reads the flag. The flag stops a
    /// save waiting for loads, or ends its safety wait early and skips the write.
    /// </summary>
    public void AbortSave()
    {
        if (debug)
        {
            Debug.Log("SaveManager.AbortSave()", this);
        }
        if (mySavingCoroutine != null)
        {
            abortSave = true;
        }
    }

    /// <summary>
    /// Routes data delivered from outside PlayerPrefs to the matching loader; keys other than the
    /// checkpoint and persistent keys are ignored.
    /// </summary>
    public void ExternalDataLoad(string saveKey, string loadedData)
    {
        if (saveKey == checkpointSaveKey)
        {
            myLoadingCoroutine = StartCoroutine(SendCheckpointData(loadedData));
        }
        else if (saveKey == persistentSaveKey)
        {
            // SendPersistentData does not clear this handle itself; the nested
            // LoadPersistentFlagsCoroutine sets it to null when it finishes.
            myPersistentLoadingCoroutine = StartCoroutine(SendPersistentData(loadedData));
        }
    }

    /// <summary>
    /// Applies one checkpoint JSON string, then persistent flags, then runs the reset event,
    /// fade-in and unpause sequence; it also releases the loading handle and icon tags for both
    /// hard and soft loads.
    /// </summary>
    IEnumerator SendCheckpointData(string loadMe)
    {

        // Waits for any save to finish, so state is not restored while it is being serialized.
        while (mySavingCoroutine != null || myPersistentSavingCoroutine != null)
        {
            if (debug)
            {
                Debug.Log("Waiting to SendCheckpointData: " + Time.unscaledTime);
            }
            yield return new WaitForSecondsRealtime(0.15f);
        }

        int modCheck = 0;
        // An empty string skips all state restoration, but the flags, events, fade-in and unpause
        // still run.
        if (loadMe != "")
        {
            var loadInfo = (JSON.Parse(loadMe));

            JSONNode data = null;
            // Each section was stored as a JSON string value, so it is parsed a second time before
            // being passed to its manager; missing or empty sections are skipped.
            if (!string.IsNullOrEmpty(loadInfo["JournalSaveData"]))
            {
                data = JSON.Parse(loadInfo["JournalSaveData"]);
                JournalManager.instance.LoadMe(data);
            }

            if (!string.IsNullOrEmpty(loadInfo["InventorySaveData"]))
            {
                data = JSON.Parse(loadInfo["InventorySaveData"]);
                PlayerInventory.instance.LoadMe(data);
            }
            if (!string.IsNullOrEmpty(loadInfo["ScoreSaveData"]))
            {
                data = JSON.Parse(loadInfo["ScoreSaveData"]);
                ScoreSheetManager.instance.LoadMe(data);
            }

            if (!string.IsNullOrEmpty(loadInfo["AITargetData"]))
            {
                data = JSON.Parse(loadInfo["AITargetData"]);
                AITargetManager.instance.LoadMe(data);
            }
            if (!string.IsNullOrEmpty(loadInfo["AIGroupData"]))
            {
                data = JSON.Parse(loadInfo["AIGroupData"]);
                PlayerAIGroupManager.instance.LoadMe(data);
            }

            if (!string.IsNullOrEmpty(loadInfo["PlayerSaveData"]))
            {
                data = JSON.Parse(loadInfo["PlayerSaveData"]);
                PlayerManager.instance.LoadMe(data);
            }
            if (!string.IsNullOrEmpty(loadInfo["LevelSaveData"]))
            {
                data = JSON.Parse(loadInfo["LevelSaveData"]);
                LevelManager.instance.LoadMe(data);
            }

            if (!string.IsNullOrEmpty(loadInfo["ObjectiveData"]))
            {
                data = JSON.Parse(loadInfo["ObjectiveData"]);
                ObjectiveManager.instance.LoadMe(data);
            }
            // Each OBJECTS child is itself a JSON string. With maxObjectsPerFrame 20, the routine
            // yields before processing the 20th, 40th and later multiples, so 45 entries yield
            // twice.
            foreach (JSONNode loadedInfo in loadInfo["OBJECTS"].Childs)
            {
                modCheck++;
                if (modCheck % maxObjectsPerFrame == 0)
                {
                    yield return new WaitForEndOfFrame();
                }
                var saveInfo = JSON.Parse(loadedInfo);
                // Linear search for the Saveable whose uniqueId matches; only the first match is
                // loaded, and entries with no live match are dropped.
                foreach (Saveable save in currentSaveables)
                {
                    var loadId = saveInfo["uniqueId"];
                    if (save.uniqueId == loadId)
                    {
                        try
                        {
                            save.LoadMe(saveInfo);
                        }
                        catch (Exception e)
                        {
                            // An exception from one Saveable is logged, and the remaining entries
                            // still load.
                            Debug.LogError($"<color=red>EXCEPTION ENCOUNTERED in script {save.GetType()} on object {save.name} while loading:</color>\n{e}", save.gameObject);
                        }
                        break;

                    }
                }
            }
            // Runs after object data is applied and only when checkpoint data was present.
            AITargetManager.instance.RemoveUnmanagedTargets();
        }

        yield return StartCoroutine(LoadPersistentFlagsCoroutine());

        yield return new WaitForSecondsRealtime(0.5f);

        if (checkPointReset != null)
        {
            checkPointReset();
        }

        yield return new WaitForSecondsRealtime(0.5f);

        ScreenFade.instance.ForceFadeIn(0.5f);

        yield return new WaitForSecondsRealtime(0.6f);
        if (PauseManager.instance_Initialised)
        {
            PauseManager.instance.Unpause();
            PauseManager.instance.UnblockPause(this);
        }

        // Clears the continue request, so later loads fade out again.
        continueGame = false;

        myLoadingCoroutine = null;

        // Removes both tags, as this routine finishes either a normal load or the automatic load
        // started by ActiveSceneChanged.
        TryDisableSaveIcon("LoadMe");
        TryDisableSaveIcon("InitialCheckpoint");
    }

    /// <summary>
    /// Starts a hard save unless a hard or soft save is already running or the scene is ignored;
    /// discarding the soft checkpoint makes later soft loads use this save.
    /// </summary>
    public void CreateCheckpoint(bool skipSafetyCheck = false)
    {
        if (mySavingCoroutine == null)
        {
            if (ignoreScenes.Contains(SceneManager.GetActiveScene().name))
            {
                return;
            }
            softCheckpoint = "";
            EnableSaveIcon("SaveMe");

            abortSave = false;
            mySavingCoroutine = StartCoroutine(SaveMe(skipSafetyCheck));
        }
    }

    /// <summary>
    /// Waits for loads, gathers manager and Saveable data into one JSON object, serializes it,
    /// waits out the safety delay, then writes it along with a persistent save unless aborted.
    /// </summary>
    IEnumerator SaveMe(bool skipSafetyCheck)
    {
        while (myLoadingCoroutine != null || myPersistentLoadingCoroutine != null)
        {
            if (debug)
            {
                Debug.Log("Waiting to SaveMe: " + Time.unscaledTime);
            }
            // An abort while waiting for a load releases the save handle and icon tag and resets
            // the overrides without writing anything.
            if (abortSave)
            {
                abortSave = false;

                TryDisableSaveIcon("SaveMe");
                mySavingCoroutine = null;

                overridePlayerPosition = false;
                overrideCameraOrientation = false;
                playerPosition = null;
                cameraOrientation = null;
                yield break;
            }
            yield return new WaitForSecondsRealtime(0.15f);
        }

        float saveStartTime = Time.realtimeSinceStartup;
        if (debug)
        {
            Debug.Log("Starting Save (" + saveStartTime + ")");
        }

        JSONClass data = new JSONClass();
        data["sceneSaved"] = SceneManager.GetActiveScene().name;

        // Each manager's JSON is stored as a string, which is why the loader parses each section
        // again.
        data["JournalSaveData"] = 
            JournalManager.instance.SaveMe().ToString();
        data["InventorySaveData"] = 
            PlayerInventory.instance.SaveMe().ToString();
        data["ScoreSaveData"] =
            ScoreSheetManager.instance.SaveMe().ToString();
        data["AITargetData"] = 
            AITargetManager.instance.SaveMe().ToString();
        data["AIGroupData"] =
            PlayerAIGroupManager.instance.SaveMe().ToString();

        data["PlayerSaveData"] = 
            PlayerManager.instance.SaveMe().ToString();
        data["LevelSaveData"] = 
            LevelManager.instance.SaveMe().ToString();
        data["ObjectiveData"] = 
            ObjectiveManager.instance.SaveMe().ToString();

        yield return new WaitForEndOfFrame();

        if (currentSaveables != null)
        {
            var saveableCount = 0;
            int saveLength;
            Saveable theSave;
            // The count is taken once; if Saveables deregister during the yields below, the index
            // check stops the loop with a warning instead of indexing past the end.
            saveLength = currentSaveables.Count;
            theSave = null;
            for (int i = 0; i < saveLength; i++)
            {
                if (i < currentSaveables.Count)
                {
                    theSave = currentSaveables[i];
                    saveableCount++;
                    // Yields a frame after every 40 Saveables counted, null entries included.
                    if (saveableCount % 40 == 0)
                    {
                        yield return null;
                    }
                    if (theSave != null)
                    {
                        try
                        {
                            var saveData = theSave.SaveMe();
                            if (saveData != null)
                            {
                                // Object data is keyed by uniqueId, the same key
                                // SendCheckpointData matches on.
                                data["OBJECTS"][theSave.uniqueId] = saveData.ToString();
                            }
                            else
                            {
                                Debug.Log("Error Saveable Save Null: ", theSave.gameObject);
                            }
                        }
                        catch (Exception e)
                        {
                            Debug.LogError($"<color=red>EXCEPTION ENCOUNTERED in script {theSave.GetType()} on object {theSave.gameObject.name} at index {i} while saving:</color>\n{e}", theSave);
                        }
                    }
                }
                else
                {
                    Debug.LogWarning("One of the saveables got deleted after saving was started. Current index: " + i + " Previous count: " + saveLength, this);
                    break;
                }

            }
        }

        yield return new WaitForEndOfFrame();

        // ASYNCSave builds the text into asyncStringBuilder over several frames; the string is
        // read only after it completes.
        yield return data.ASYNCSave();

        string dataString = data.asyncStringBuilder.ToString();
        if (!skipSafetyCheck)
        {
            // Uses scaled Time.time, so the wait does not advance while Time.timeScale is 0; for
            // example a save at time 100 with a delay of 5 waits until 105 unless aborted first.
            var saveTime = Time.time + safetyCheckDelay;
            if (debug)
            {
                Debug.Log("Starting Safety Check.\nCurrent time: " + Time.time + "\nSave Time: " + saveTime + "\nFirst Save: " + firstSaveInLevel);
            }

            // The first save in a level skips this wait entirely.
            while (Time.time < saveTime && !abortSave && !firstSaveInLevel)
            {
                yield return null;
            }
            if (debug)
            {
                Debug.Log("Safety Check Complete.\nCurrent Time: " + Time.time + "\nSave Aborted: " + abortSave);
            }

        }
        // The first save in a level is written even when abortSave is set.
        if (!abortSave || firstSaveInLevel)
        {
            // The scene name is stored separately so CheckpointScene can answer without parsing
            // the full save.
            PlayerPrefs.SetString(checkpointSceneKey, data["sceneSaved"].Value);
            PlayerPrefs.SetString(checkpointSaveKey, dataString);
            PlayerPrefs.Save();

            SavePersistentThings();
        }

        // Both flags are cleared whether or not the data was written, so the next save starts
        // fresh.
        abortSave = false;
        firstSaveInLevel = false;

        if (debug)
        {
            Debug.Log("Finished Save (" + Time.realtimeSinceStartup + ", Delta: " + (Time.realtimeSinceStartup - saveStartTime) + ")");
        }
        TryDisableSaveIcon("SaveMe");

        if (debug)
        {
            Debug.Log("Finished Save");
        }
        mySavingCoroutine = null;


        overridePlayerPosition = false;
        overrideCameraOrientation = false;
        playerPosition = null;
        cameraOrientation = null;
    }

    public void LoadLastCheckpoint()
    {
        LoadMe(0.0f);
    }

    public void LoadLastCheckpoint(float delay)
    {
        LoadMe(delay);
    }

    /// <summary>
    /// Starts a hard checkpoint load unless the scene is ignored or any load is already running;
    /// highlights are re-enabled before the load begins.
    /// </summary>
    void LoadMe(float delay)
    {
        if (ignoreScenes.Contains(SceneManager.GetActiveScene().name))
        {
            return;
        }
        if (WorldspaceIconManager.instance_Initialised)
            WorldspaceIconManager.instance.AllowHighlights();
        if (myLoadingCoroutine == null)
        {
            EnableSaveIcon("LoadMe");

            myLoadingCoroutine = StartCoroutine(LoadMeAsync(delay));
        }
    }

    /// <summary>
    /// Pauses and fades out, aborts and waits out any save, then applies the stored hard checkpoint
    /// through SendCheckpointData, which unpauses at the end.
    /// </summary>
    IEnumerator LoadMeAsync(float delay)
    {
        if (debug)
        {
            Debug.Log("SaveManager.LoadMe(delay: " + delay + ")");
        }
        // Null discards the soft checkpoint, so a later soft load falls back to this hard
        // checkpoint.
        softCheckpoint = null;


        if (PauseManager.instance_Initialised)
        {
            PauseManager.instance.BlockPause(this);
            PauseManager.instance.Pause();
        }

        // Delays of 0.02 seconds or less are skipped rather than waited on.
        if (delay > 0.02f)
        {
            yield return new WaitForSecondsRealtime(delay);
        }

        // When continuing the game, the fade-out is skipped; the half-second wait still applies.
        if (!continueGame)
        {
            ScreenFade.instance.ForceFadeOut(0.5f);
        }
        yield return new WaitForSecondsRealtime(0.5f);

        // A hard save still in its safety wait is cancelled instead of writing over the checkpoint
        // being loaded.
        AbortSave();
        while (mySavingCoroutine != null || myPersistentSavingCoroutine != null)
        {
            if (debug)
            {
                Debug.Log("Waiting to LoadMeAsync: " + Time.unscaledTime);
            }
            yield return new WaitForSecondsRealtime(0.15f);
        }

        if (checkPointResetStarted != null)
        {
            checkPointResetStarted();
        }
        var loadedData = PlayerPrefs.GetString(checkpointSaveKey);
        yield return StartCoroutine(SendCheckpointData(loadedData));
    }

    public void CreateSoftCheckpoint()
    {
        MakeSoftCheckpoint();
    }

    /// <summary>
    /// Starts a soft save under the same save handle as hard saves, so the two cannot overlap; it
    /// shows no save icon.
    /// </summary>
    void MakeSoftCheckpoint()
    {
        if (mySavingCoroutine == null)
        {
            if (ignoreScenes.Contains(SceneManager.GetActiveScene().name))
            {
                return;
            }

            mySavingCoroutine = StartCoroutine(SoftSaveMe());
        }
    }

    /// <summary>
    /// Builds the same kind of JSON as SaveMe but keeps it only in softCheckpoint; it adds
    /// ScentSaveData, leaves out ObjectiveData, has no abort or safety wait, and logs without
    /// checking debug.
    /// </summary>
    IEnumerator SoftSaveMe()
    {
        while (myLoadingCoroutine != null || myPersistentLoadingCoroutine != null)
        {
            if (debug)
            {
                Debug.Log("Waiting to SoftSaveMe: " + Time.unscaledTime);
            }
            yield return new WaitForSecondsRealtime(0.15f);
        }

        float saveStartTime = Time.realtimeSinceStartup;
        Debug.Log("Starting Soft Save (" + saveStartTime + ")");

        JSONClass data = new JSONClass();
        data["sceneSaved"] = SceneManager.GetActiveScene().name;

        data["JournalSaveData"] = JournalManager.instance.SaveMe().ToString();
        data["InventorySaveData"] = PlayerInventory.instance.SaveMe().ToString();
        data["ScoreSaveData"] = ScoreSheetManager.instance.SaveMe().ToString();
        data["AITargetData"] = AITargetManager.instance.SaveMe().ToString();
        data["AIGroupData"] = PlayerAIGroupManager.instance.SaveMe().ToString();

        data["ScentSaveData"] = ScentManager.instance.SaveMe().ToString();
        data["PlayerSaveData"] = PlayerManager.instance.SaveMe().ToString();
        data["LevelSaveData"] = LevelManager.instance.SaveMe().ToString();
        // The persistent save is started here, before the Saveables are gathered, and runs
        // alongside the rest of this routine.
        SavePersistentThings();

        yield return new WaitForEndOfFrame();

        if (currentSaveables != null)
        {
            var saveableCount = 0;
            int saveLength;
            Saveable theSave;
            saveLength = currentSaveables.Count;
            theSave = null;
            for (int i = 0; i < saveLength; i++)
            {
                // If Saveables deregister during the yields, the loop ends quietly when the index
                // passes the shrunken list.
                if (i >= currentSaveables.Count)
                {
                    break;
                }
                theSave = currentSaveables[i];
                saveableCount++;
                if (saveableCount % 40 == 0)
                {
                    yield return null;
                }
                if (theSave != null)
                {
                    try
                    {
                        var saveData = theSave.SaveMe();

                        if (saveData != null)
                        {
                            data["OBJECTS"][theSave.uniqueId] = saveData.ToString();
                        }
                        else
                        {
                            Debug.Log("Error Saveable Save Null: ", theSave.gameObject);
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("<color=red>EXCEPTION ENCOUNTERED: in script " + theSave.GetType() + " on object " + theSave.name + " while soft saving: " + e.Message + "</color>", theSave.gameObject);
                    }


                }
            }
        }

        yield return new WaitForEndOfFrame();

        yield return data.ASYNCSave();

        string dataString = data.asyncStringBuilder.ToString();
        // The result lives only in memory; nothing here writes it to PlayerPrefs.
        softCheckpoint = dataString;

        Debug.Log("Finished Save (" + Time.realtimeSinceStartup + ", Delta: " + (Time.realtimeSinceStartup - saveStartTime) + ")");
        Debug.Log("Finished Save");

        mySavingCoroutine = null;

        overridePlayerPosition = false;
        overrideCameraOrientation = false;
        playerPosition = null;
        cameraOrientation = null;
    }

    /// <summary>
    /// Uses the soft checkpoint when it holds data, otherwise loads the hard checkpoint.
    /// </summary>
    public void LoadLastSoftCheckpoint()
    {
        if (softCheckpoint != null)
        {
            if (softCheckpoint != "")
            {
                SoftLoadMe(0.0f);
                return;
            }
        }
        LoadMe(0.0f);
    }

    /// <summary>
    /// Same gating as LoadMe, but runs SoftLoadMeAsync under the shared loading handle and "LoadMe"
    /// tag.
    /// </summary>
    void SoftLoadMe(float delay)
    {
        if (ignoreScenes.Contains(SceneManager.GetActiveScene().name))
        {
            return;
        }
        if (WorldspaceIconManager.instance_Initialised)
            WorldspaceIconManager.instance.AllowHighlights();
        if (myLoadingCoroutine == null)
        {
            EnableSaveIcon("LoadMe");

            myLoadingCoroutine = StartCoroutine(SoftLoadMeAsync(delay));
        }
    }

    /// <summary>
    /// Like LoadMeAsync but does not call AbortSave, so a running hard save is waited out rather
    /// than cancelled.
    /// </summary>
    IEnumerator SoftLoadMeAsync(float delay)
    {

        if (PauseManager.instance_Initialised)
        {
            PauseManager.instance.BlockPause(this);
            PauseManager.instance.Pause();
        }

        if (delay > 0.02f)
        {
            yield return new WaitForSecondsRealtime(delay);
        }

        


        if (!continueGame)
        {
            ScreenFade.instance.ForceFadeOut(0.5f);
        }

        yield return new WaitForSecondsRealtime(0.5f);

        while (mySavingCoroutine != null || myPersistentSavingCoroutine != null)
        {
            if (debug)
            {
                Debug.Log("Waiting to SoftLoadMeAsync: " + Time.unscaledTime);
            }
            yield return new WaitForSecondsRealtime(0.15f);
        }

        if (checkPointResetStarted != null)
        {
            checkPointResetStarted();
        }

        // The soft checkpoint is checked again because a hard save started in the meantime clears
        // it; when empty, the hard load runs nested, pausing and fading a second time.
        if (softCheckpoint != null)
        {
            if (softCheckpoint != "")
            {
                var loadedData = softCheckpoint;
                yield return StartCoroutine(SendCheckpointData(loadedData));
                yield break;
            }
        }
        yield return StartCoroutine(LoadMeAsync(0.0f));
    }

    /// <summary>
    /// Starts a persistent save unless one is already running; hard saves, soft saves and a
    /// scene-independent caller all share this entry.
    /// </summary>
    public void SavePersistentThings()
    {
        if (myPersistentSavingCoroutine == null)
        {
            EnableSaveIcon("SavePersistent");
            myPersistentSavingCoroutine = StartCoroutine(SavePersistent());
        }
    }
    /// <summary>
    /// Waits only for a persistent load, then gathers achievement, level, rank, progression,
    /// document, notebook, objective and scent data, saves the flag record, and writes the
    /// persistent JSON.
    /// </summary>
    IEnumerator SavePersistent()
    {
        while (myPersistentLoadingCoroutine != null)
        {
            if (debug)
            {
                Debug.Log("Waiting to SavePersistent: " + Time.unscaledTime);
            }
            yield return new WaitForSecondsRealtime(0.15f);
        }

        float saveStartTime = Time.realtimeSinceStartup;
        if (debug)
        {
            Debug.Log("Starting Persistent Save (" + saveStartTime + ")");
        }

        
        JSONClass persistentData = new JSONClass();
        persistentData["AchievementSaveData"] = 
            AchievementManager.instance.SaveMe().ToString();
        persistentData["LevelSaveManagerData"] = 
            LevelSaveManager.instance.SaveMe().ToString();
        persistentData["RankSaveData"] = 
            RankManager.instance.SaveMe().ToString();
        persistentData["ProgressionData"] = 
            ProgressionManager.instance.SaveMe().ToString();
        persistentData["DocumentSaveData"] = 
            PlayerDocumentManager.instance.SaveMe().ToString();
        persistentData["NotebookSaveData"] = 
            NotebookManager.instance.SaveMe().ToString();
        persistentData["ObjectiveSaveData"] = 
            ObjectiveManager.instance.SaveMePersistent().ToString();
        persistentData["ScentSaveData"] = 
            ScentManager.instance.SaveMe().ToString();

        // The flag record is written by a nested coroutine before the main persistent data.
        yield return StartCoroutine(SavePersistentFlagsCoroutine());

        yield return new WaitForEndOfFrame();
        yield return persistentData.ASYNCSave();

        string dataString = persistentData.asyncStringBuilder.ToString();
        PlayerPrefs.SetString(persistentSaveKey, dataString);
        TryDisableSaveIcon("SavePersistent");
        if (debug)
        {
            Debug.Log("Finished Persistent Save (" + Time.realtimeSinceStartup + ", Delta: " + (Time.realtimeSinceStartup - saveStartTime) + ")");
            Debug.Log(persistentSaveKey);
            Debug.Log("Persistent data saved:\n" + dataString);
        }
        myPersistentSavingCoroutine = null;
    }

    /// <summary>
    /// Biography progress is reset before the stored persistent data is read, so it ends up holding
    /// only what the stored data restores.
    /// </summary>
    IEnumerator LoadPersistentAsync()
    {
        NotebookManager.instance.ResetBiographyProgress();

        yield return new WaitForEndOfFrame();
        var loadedData = PlayerPrefs.GetString(persistentSaveKey);
        yield return StartCoroutine(SendPersistentData(loadedData));
        myPersistentLoadingCoroutine = null;
    }

    /// <summary>
    /// Waits for any save, then hands each persistent section to its manager, each in its own try
    /// block so one bad section does not stop the others; the flag record is loaded last.
    /// </summary>
    IEnumerator SendPersistentData(string loadMe)
    {
        if (debug)
        {
            Debug.Log("LOADME: " + loadMe);

        }
        while (myPersistentSavingCoroutine != null || mySavingCoroutine != null)
        {
            if (debug)
            {
                Debug.Log("Waiting to SendPersistentData: " + Time.unscaledTime);
            }
            yield return new WaitForSecondsRealtime(0.15f);
        }

        yield return new WaitForEndOfFrame();

        // An empty string or unparsable JSON skips all sections, but the persistent flags still
        // load.
        if (loadMe != "")
        {
            var loadInfo = (JSON.Parse(loadMe));
            if (loadInfo != null)
            {
                JSONNode loadingInfo;
                if (!string.IsNullOrEmpty(loadInfo["AchievementSaveData"]))
                {
                    try
                    {
                        if (debug)
                        {
                            Debug.Log("AchievementSaveData: " + loadInfo["AchievementSaveData"]);
                        }
                        loadingInfo =
                        (JSON.Parse(loadInfo["AchievementSaveData"]));
                        AchievementManager.instance.LoadMe(loadingInfo);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e.Message, gameObject);
                    }
                }

                if (!string.IsNullOrEmpty(loadInfo["LevelSaveManagerData"]))
                {
                    try
                    {
                        if (debug)
                        {
                            Debug.Log("LevelSaveManagerData: " + loadInfo["LevelSaveManagerData"]);
                        }
                        loadingInfo =
                        (JSON.Parse(loadInfo["LevelSaveManagerData"]));
                        LevelSaveManager.instance.LoadMe(loadingInfo);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e.Message, gameObject);
                    }
                }

                if (!string.IsNullOrEmpty(loadInfo["RankSaveData"]))
                {
                    try
                    {
                        if (debug)
                        {
                            Debug.Log("RankSaveData: " + loadInfo["RankSaveData"]);
                        }
                        loadingInfo =
                        (JSON.Parse(loadInfo["RankSaveData"]));
                        RankManager.instance.LoadMe(loadingInfo);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e.Message, gameObject);
                    }
                }

                if (!string.IsNullOrEmpty(loadInfo["ProgressionData"]))
                {
                    try
                    {
                        if (debug)
                        {
                            Debug.Log("ProgressionData: " + loadInfo["ProgressionData"]);
                        }
                        loadingInfo =
                        (JSON.Parse(loadInfo["ProgressionData"]));
                        ProgressionManager.instance.LoadMe(loadingInfo);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e.Message, gameObject);
                    }
                }

                if (!string.IsNullOrEmpty(loadInfo["DocumentSaveData"]))
                {
                    try
                    {
                        if (debug)
                        {
                            Debug.Log("DocumentSaveData: " + loadInfo["DocumentSaveData"]);
                        }
                        loadingInfo =
                        (JSON.Parse(loadInfo["DocumentSaveData"]));
                        PlayerDocumentManager.instance.LoadMe(loadingInfo);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e.Message, gameObject);
                    }
                }

                if (!string.IsNullOrEmpty(loadInfo["NotebookSaveData"]))
                {
                    try
                    {
                        if (debug)
                        {
                            Debug.Log("NotebookSaveData: " + loadInfo["NotebookSaveData"]);
                        }
                        loadingInfo =
                        (JSON.Parse(loadInfo["NotebookSaveData"]));
                        NotebookManager.instance.LoadMe(loadingInfo);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e.Message, gameObject);
                    }
                }
                if (!string.IsNullOrEmpty(loadInfo["ObjectiveSaveData"]))
                {
                    try
                    {
                        if (debug)
                        {
                            Debug.Log("ObjectiveSaveData: " + loadInfo["ObjectiveSaveData"]);
                        }
                        loadingInfo =
                        (JSON.Parse(loadInfo["ObjectiveSaveData"]));
                        ObjectiveManager.instance.LoadMePersistent(loadingInfo);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e.Message, gameObject);
                    }
                }

                if (!string.IsNullOrEmpty(loadInfo["ScentSaveData"]))
                {
                    try
                    {
                        if (debug)
                        {
                            Debug.Log("ScentSaveData: " + loadInfo["ScentSaveData"]);
                        }
                        loadingInfo =
                        (JSON.Parse(loadInfo["ScentSaveData"]));
                        ScentManager.instance.LoadMe(loadingInfo);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e.Message, gameObject);
                    }
                }
            }
        }

        yield return StartCoroutine(LoadPersistentFlagsCoroutine());

    }

    /// <summary>
    /// Starts the persistent load again, as OnEnable does, unless one is running.
    /// </summary>
    public void LoadXboxPersistantLoad()
    {
        if (myPersistentLoadingCoroutine == null)
        {
            myPersistentLoadingCoroutine = StartCoroutine(LoadPersistentAsync());
        }
    }

    [ContextMenu("Save Persistent Flags")]
    void SavePersistentFlags()
    {
        myPersistentSavingCoroutine = StartCoroutine(SavePersistentFlagsCoroutine());
    }
    /// <summary>
    /// Serializes LevelManager's persistent data into its own PlayerPrefs key, separate from the
    /// main persistent record.
    /// </summary>
    IEnumerator SavePersistentFlagsCoroutine()
    {
        JSONClass persistentFlagsData = new JSONClass();
        persistentFlagsData["LevelManagerPersistentData"] = LevelManager.instance.SaveMePersistent().ToString();
        yield return new WaitForEndOfFrame();
        yield return persistentFlagsData.ASYNCSave();

        string dataString = persistentFlagsData.asyncStringBuilder.ToString();
        PlayerPrefs.SetString(persistentFlagsSaveKey, dataString);

        myPersistentSavingCoroutine = null;
    }

    [ContextMenu("Load Persistent Flags")]
    void LoadPersistentFlags()
    {
        myPersistentLoadingCoroutine = StartCoroutine(LoadPersistentFlagsCoroutine());
    }

    /// <summary>
    /// Reads the flag record, waits to the end of the frame, and applies it to LevelManager when
    /// one exists; parse or load errors are logged and the handle is still cleared.
    /// </summary>
    IEnumerator LoadPersistentFlagsCoroutine()
    {
        var loadedData = PlayerPrefs.GetString(persistentFlagsSaveKey);
        yield return new WaitForEndOfFrame();
        if (!string.IsNullOrEmpty(loadedData))
        {
            try
            {
                var loadInfo = (JSON.Parse(loadedData));

                if (!string.IsNullOrEmpty(loadInfo["LevelManagerPersistentData"]))
                {
                    var levelManagerLoadData =
                    (JSON.Parse(loadInfo["LevelManagerPersistentData"]));
                    if (LevelManager.instance != null)
                    {
                        LevelManager.instance.LoadMePersistent(levelManagerLoadData);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message, gameObject);
            }
        }
        myPersistentLoadingCoroutine = null;
    }

    public void DebugForMe(string debugMessage)
    {
        Debug.Log(debugMessage);
    }
}

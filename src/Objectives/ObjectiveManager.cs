/*
 * Tracks every objective, turns queued objective strings into active objectives, and keeps each
 * objective's screen icons matched to its state. Callers queue entries through AddObjective, and
 * Update drains the queue one entry per frame through LoadNewObjective. Complete, Fail and
 * AdvanceStage change state and then call RenderIcon, which builds icons from registered marker
 * transforms the first time they are needed. Level and game counters group objectives by id / 100
 * against a prefix chosen on scene change; the scene change also wipes per-run state and destroys
 * icons. State is saved as JSON in two channels: per-save state and persistent completion.
 */
using CMSimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ObjectiveManager : Singleton<ObjectiveManager>
{
    public Camera myCamera;
    public Canvas parentCanvas;
    public ScreenAlignment objectiveIconPrefab;
    public ScreenAlignment optionalObjectiveIconPrefab;

    /// <summary>
    /// Save and load key each objective by its position in this list, so the order must match
    /// between saving and loading.
    /// </summary>
    [ArrayElementTitle("id")]
    public List<Objective> objectives;
    /// <summary>
    /// Raw queued strings of the form "id|text"; only the part before the first '|' is read as the
    /// id.
    /// </summary>
    public List<string> newObjectives;

    /// <summary>
    /// Copied onto each objective when its icons are built, and used by Objective.Animate as the
    /// state to play.
    /// </summary>
    const string animationName = "";
    /// <summary>
    /// Shared scratch field: GetObjectiveById overwrites it on every call. LoadNewObjective,
    /// CompleteObjective and FailObjective work through it.
    /// </summary>
    private Objective objectiveCache;

    [Serializable]
    public class ObjectiveData
    {
        /// <summary>
        /// Targets registered by ObjectiveMarker; RenderIcon creates one icon for each transform in
        /// this list.
        /// </summary>
        public List<Transform> myTransforms;

        /// <summary>
        /// Holds instantiated icons rather than prefab assets, built by RenderIcon in the same
        /// order as myTransforms.
        /// </summary>
        public List<ScreenAlignment> iconPrefabs;
    }

    [Serializable]
    public class WayglassObjectiveData
    {
        public ScreenAlignment icon;

        public bool showing;
        /// <summary>
        /// Compared against Time.time in Update; once passed, the icon is hidden.
        /// </summary>
        public float showEndTime;
    }
    [SerializeField]
    public WayglassObjectiveData wayglassObjectiveData;

    /// <summary>
    /// 0 means the active scene is not in the table below, and every level counter then returns 0.
    /// </summary>
    private int currentLevelIDPrefix = 0;
    [Range(1, 17)]
    public int actFirstLevelIDPrefix = 1, actLastLevelIDPrefix = 17;
    /// <summary>
    /// Maps a scene name to the prefix that objective ids in that level share; objective 402
    /// belongs to prefix 4.
    /// </summary>
    private readonly Dictionary<string, int> levelNameToObjectivePrefix = new Dictionary<string, int>()
    {
        { "Dev_Level_1_HilltopCamp_Combined", 1},
        { "Dev_Level_1_Hilltop_TheApproach_2", 2},
        { "Dev_Level_2_Liligrove_Underground_Catacombs_Combined", 3},
        { "Courtyard_2", 4},
        { "Dev_Level_3_LighthouseChase_Combined", 5},
        { "Act_2_Prologue", 6},
        { "Act_2_OMC", 7},
        { "Act_2_CapnSnow", 8},
        { "Act_2_SilverSands", 9},
        { "Act_2_Pantry", 10},
        { "Act_2_Pontederia", 11},
        { "Act_3_WinsomeWraith", 12},
        { "Act_3_PortmansSlough", 13},
        { "Act_3_GratingGulley", 14},
        { "Act_3_BolosBetrayal", 15},
        { "Act_3_OttersDen", 16},
        { "Act_3_CavernHole", 17},
    };

    protected ObjectiveManager()
    {
    }

    /// <summary>
    /// How many objectives can the player actually complete currently within the levels they have visited?
    ///
    /// This is useful for objectives which cannot be completed in the current play-through of the demo.
    /// </summary>
    public int numCompletableObjectivesInLevel { get { return numCompletableMainObjectivesInLevel + numCompletableSideObjectivesInLevel; } }
    public int numObjectivesCompletedInLevel { get { return numMainObjectivesCompletedInLevel + numSideObjectivesCompletedInLevel; } }
    public int numCompletableObjectivesInGame { get { return numCompletableMainObjectivesInGame + numCompletableSideObjectivesInGame; } }
    public int numObjectivesCompletedInGame { get { return numMainObjectivesCompletedInGame + numSideObjectivesCompletedInGame; } }

    /// <summary>
    /// Counts main objectives of the active level. With prefix 3, ids 301 and 305 count, while 405
    /// does not.
    /// </summary>
    public int numCompletableMainObjectivesInLevel
    {
        get
        {
            int result = 0;
            if (currentLevelIDPrefix > 0)
            {
                foreach (Objective objective in objectives)
                {
                    // Integer division: 1207 / 100 = 12. Ids below 100 give prefix 0, which never
                    // matches because the prefix is checked to be above 0.
                    if (!objective.optional && objective.id / 100 == currentLevelIDPrefix)
                    {
                        result += 1;
                    }
                }
            }
            return result;
        }
    }

    public int numMainObjectivesCompletedInLevel
    {
        get
        {
            int result = 0;
            if (currentLevelIDPrefix > 0)
            {
                foreach (Objective objective in objectives)
                {
                    // Uses persistentComplete, so completions from earlier runs still count after
                    // ResetObjectiveData.
                    if (!objective.optional && objective.persistentComplete && objective.id / 100 == currentLevelIDPrefix)
                    {
                        result += 1;
                    }
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Ignores the current scene and filters on the act prefix range instead.
    /// </summary>
    public int numCompletableMainObjectivesInGame
    {
        get
        {
            int result = 0;
            foreach (Objective objective in objectives)
            {
                if (!objective.optional)
                {
                    int levelIdPrefix = objective.id / 100;
                    if (actFirstLevelIDPrefix <= levelIdPrefix && levelIdPrefix <= actLastLevelIDPrefix)
                    {
                        result += 1;
                    }
                }
            }
            return result;
        }
    }

    public int numMainObjectivesCompletedInGame
    {
        get
        {
            int result = 0;
            foreach (Objective objective in objectives)
            {
                if (!objective.optional && objective.persistentComplete)
                {
                    int levelIdPrefix = objective.id / 100;
                    if (actFirstLevelIDPrefix <= levelIdPrefix && levelIdPrefix <= actLastLevelIDPrefix)
                    {
                        result += 1;
                    }
                }
            }
            return result;
        }
    }
    /// <summary>
    /// Mirrors the main-objective counter for optional objectives.
    /// </summary>
    public int numCompletableSideObjectivesInLevel
    {
        get
        {
            int result = 0;
            if (currentLevelIDPrefix > 0)
            {
                foreach (Objective objective in objectives)
                {
                    if (objective.optional && objective.id / 100 == currentLevelIDPrefix)
                    {
                        result += 1;
                    }
                }
            }
            return result;
        }
    }

    public int numSideObjectivesCompletedInLevel
    {
        get
        {
            int result = 0;
            if (currentLevelIDPrefix > 0)
            {
                foreach (Objective objective in objectives)
                {
                    if (objective.optional && objective.persistentComplete && objective.id / 100 == currentLevelIDPrefix)
                    {
                        result += 1;
                    }
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Its result is the target that CompleteObjective compares against for the side-quest
    /// achievement.
    /// </summary>
    public int numCompletableSideObjectivesInGame
    {
        get
        {
            int result = 0;
            foreach (Objective objective in objectives)
            {
                if (objective.optional)
                {
                    int levelIdPrefix = objective.id / 100;
                    if (actFirstLevelIDPrefix <= levelIdPrefix && levelIdPrefix <= actLastLevelIDPrefix)
                    {
                        result += 1;
                    }
                }
            }
            return result;
        }
    }

    public int numSideObjectivesCompletedInGame
    {
        get
        {
            int result = 0;
            foreach (Objective objective in objectives)
            {
                if (objective.optional && objective.persistentComplete)
                {
                    int levelIdPrefix = objective.id / 100;
                    if (actFirstLevelIDPrefix <= levelIdPrefix && levelIdPrefix <= actLastLevelIDPrefix)
                    {
                        result += 1;
                    }
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Every handler added here is removed in OnDisable, so re-enabling does not subscribe twice.
    /// </summary>
    public void OnEnable()
    {
        Smell.playerActiveSmell += Smell_playerActiveSmell;
        UIManager.uiTypeShown += UIManager_uiTypeChanged;
        UIManager.uiTypeHidden += UIManager_uiTypeChanged;

        SceneManager.activeSceneChanged += SceneManager_activeSceneChanged;
    }
    public void OnDisable()
    {
        Smell.playerActiveSmell -= Smell_playerActiveSmell;
        UIManager.uiTypeShown -= UIManager_uiTypeChanged;
        UIManager.uiTypeHidden -= UIManager_uiTypeChanged;

        SceneManager.activeSceneChanged -= SceneManager_activeSceneChanged;
    }

    void Smell_playerActiveSmell(bool turnOn)
    {
        // Toggles only unfinished optional objectives, then redraws every icon.
        SetShowingOptional(turnOn);
    }

    private void UIManager_uiTypeChanged(params UIManager.UIType[] types)
    {
        // When any UI type is shown or hidden, visibility is recomputed. Main objectives show only
        // while the ObjectiveMarkers UI type is showing, and optional ones are always hidden here.
        var showingSmells = UIManager.instance.IsUITypeShowing(UIManager.UIType.ObjectiveMarkers);

        for (int i = 0; i < objectives.Count; i++)
        {
            if (objectives[i] != null)
            {
                objectives[i].SetShowing(!objectives[i].optional && showingSmells);
            }

            // Runs even for a null entry; RenderIcon returns immediately on null.
            RenderIcon(objectives[i]);
        }
    }

    void SceneManager_activeSceneChanged(Scene oldScene, Scene newScene)
    {
        // An unknown scene sets prefix 0, which makes every level counter return 0.
        if (levelNameToObjectivePrefix.ContainsKey(newScene.name))
        {
            currentLevelIDPrefix = levelNameToObjectivePrefix[newScene.name];
        }
        else
        {
            currentLevelIDPrefix = 0;
        }

        // Every scene change clears run state and destroys icons; persistentComplete is left
        // alone.
        ResetObjectiveData();
    }


    // Use this for initialization
    public void Start ()
    {
        if (myCamera == null)
        {
            myCamera = Camera.main;
        }

        // Hands itself to DialogManager; Start runs after OnEnable, so handlers are already
        // subscribed by then.
        DialogManager.instance.objectiveManager = this;
    }

    /// <summary>
    /// Called by ObjectiveMarker.Start.
    /// </summary>
    public void RegisterObjectiveMarker(int objID, int objStage, Transform marker)
    {
        foreach(Objective objective in objectives)
        {
            if (objective.id == objID)
            {
                // Only the first objective with a matching id is updated. An out-of-range stage is
                // ignored, and a transform already in the list is not added twice.
                if (0 <= objStage && objStage < objective.objectiveData.Count && !objective.objectiveData[objStage].myTransforms.Contains(marker))
                {
                    objective.objectiveData[objStage].myTransforms.Add(marker);
                }
                break;
            }
        }
    }

    public void SetShowingOptional(bool show)
    {
        for (int i = 0; i < objectives.Count; i++)
        {
            // Completed or failed optional objectives keep their current showing value.
            if (objectives[i].optional && !objectives[i].complete && !objectives[i].failed)
            {
                objectives[i].SetShowing(show);
            }
        }
        RefreshIcons();
    }

    public Objective GetObjectiveById(int id)
    {
        // Linear search; returns the first match, or null when no id matches.
        objectiveCache = null;
        for (int i = 0; i < objectives.Count; i++)
        {
            if (objectives[i].id == id)
            {
                objectiveCache = objectives[i];
                break;
            }
        }
        return objectiveCache;
    }

    /// <summary>
    /// Prunes null icons from the current stage, builds icons if that stage has none, shows the
    /// current stage's icons if CanDisplay, and hides every other stage.
    /// </summary>
    public void RenderIcon(Objective objective)
    {
        if (objective == null)
        {
            return;
        }
        // Assumes objective.iconPrefabs contains the prefabs for all possible targets
        // If the objective uses multiple targets, the stage is used as the index.
        if (objective.myData != null)
        {
            if (objective.myData.iconPrefabs == null)
            {
                // Guarantees a list exists before pruning, so the loops below can rely on it.
                objective.myData.iconPrefabs = new List<ScreenAlignment>();
            }
            objective.myData.iconPrefabs.RemoveAll(item => item == null);
        }


        // Building happens only for an empty icon list with a target list. A stage with zero
        // targets gets an empty list and is re-checked on every call.
        if (objective.PrefabsUninitialized())
        {
            objective.myData.iconPrefabs = new List<ScreenAlignment>();
            ScreenAlignment icon;
            for (int j = 0; j < objective.myData.myTransforms.Count; j++)
            {
                if (objective.optional)
                {
                    // Optional and main objectives use different icon prefabs.
                    icon = Instantiate(optionalObjectiveIconPrefab);
                    objective.myData.iconPrefabs.Add(icon);
                }
                else
                {
                    icon = Instantiate(objectiveIconPrefab);
                    objective.myData.iconPrefabs.Add(icon);
                }
                // Each icon tracks the target at the same index in myTransforms.
                icon.myTargetTransform = objective.myData.myTransforms[j];
                // Parenting under the canvas is what puts the icon on screen.
                icon.transform.SetParent(parentCanvas.transform);
            }
            objective.animationName = animationName;
        }

        if (objective.myData != null)
        {
            for (int i = 0; i < objective.myData.iconPrefabs.Count; i++)
            {
                // All current-stage icons share one visibility: on only if active, showing, not
                // complete and not failed.
                objective.myData.iconPrefabs[i].gameObject.SetActive(objective.CanDisplay());
            }
        }
        // a stage can have multiple targets (cross a bridge - destination then bring object back to start)
        for (int i = 0; i < objective.objectiveData.Count; i++)
        {
            // Reminder - this will be an issue if an objective has two prefabs simultaneously.
            for (int j = 0; j < objective.objectiveData[i].iconPrefabs.Count; j++)
            {
                // With 3 stages and currentStage 1, icons for stages 0 and 2 are turned off. If
                // currentStage runs past the last stage, myData clamps so the loop above may show
                // the last stage, but here no index equals currentStage and every icon ends up
                // hidden.
                if (i != objective.currentStage)
                {
                    objective.objectiveData[i].iconPrefabs[j].gameObject.SetActive(false);
                }
                else
                {
                    objective.objectiveData[i].iconPrefabs[j].gameObject.SetActive(objective.CanDisplay());
                }
            }
        }
    }

    public void RefreshIcons()
    {
        for (int i = 0; i < objectives.Count; i++)
        {
            RenderIcon(objectives[i]);
        }
    }

    void Update()
    {
        // Only one queued entry is processed per frame.
        if (newObjectives != null && newObjectives.Count > 0)
        {
            LoadNewObjective();
        }

        // Hides the wayglass icon once its timer has run out.
        if (wayglassObjectiveData.showing && wayglassObjectiveData.showEndTime < Time.time)
        {
            HideWayglassObjectiveIcon();

        }
    }

    public void LoadNewObjective()
    {
        if (newObjectives.Count > 0 && !string.IsNullOrEmpty(newObjectives[0]))
        {
            // split into subparts (where | is) and take the first [0] and only the ID before the | (game owner should have set | to separate main from temp text)
            int id;
            // "305|text" gives 305. Text that does not parse, or an id with no objective, leaves
            // objectiveCache null.
            objectiveCache = int.TryParse(newObjectives[0].Split('|')[0].Trim(), out id) ? GetObjectiveById(id) : null;
            if (objectiveCache != null)
            {
                // New optional objectives start hidden, while main ones start shown.
                objectiveCache.SetActive(true);
                if (objectiveCache.optional)
                {
                    objectiveCache.SetShowing(false);
                }
                else
                {
                    objectiveCache.SetShowing(true);
                }

                RenderIcon(objectiveCache);

                // play any prefab animations... may not need to do this, but will have to pass in an animation name.
                if (objectiveCache.myData != null && !objectiveCache.Animate())
                {
                    // alternatively, if the prefab doesn't have an animation, pulse the transformation...
                    for (int i = 0; i < objectiveCache.myData.iconPrefabs.Count; i++)
                    {
                        // Reached when Animate found an icon without an Animator. Every
                        // current-stage icon then pulses, including any that already played an
                        // animation.
                        StartCoroutine(PulseIcon(objectiveCache.myData.iconPrefabs[i].transform));
                    }
                }
            }

            // The entry is removed whether or not it matched an objective, so a bad id is dropped
            // rather than retried.
            newObjectives.RemoveAt(0);
        }
        else if(newObjectives.Count > 0)
        {
            // Null or empty entries are discarded.
            newObjectives.RemoveAt(0);
        }

    }

    // journal is the OG version, popup is the version that pops up in the game
    public void AddObjective(string journal, string objective, string objectivePopup)
    {
        // Creates the queue on first use.
        if (newObjectives == null)
        {
            newObjectives = new List<string>();
        }
        newObjectives.Add(objective);
        // The journal receives all three strings, but only the objective string is queued for
        // parsing.
        JournalManager.instance.NewEntry(journal, objective, objectivePopup);
        objectiveCache = null;
    }

    /// <summary>
    /// Sets both the run flag and the persistent flag. An objective that was never activated is
    /// still completed, and an error is logged.
    /// </summary>
    public void CompleteObjective(int id)
    {
        objectiveCache = GetObjectiveById(id);
        if (objectiveCache != null)
        {
            objectiveCache.SetShowing(false);
            objectiveCache.complete = true;
            objectiveCache.persistentComplete = true;
            if (!objectiveCache.GetActive())
            {
                Debug.LogError("OBJECTIVE ERROR: Completing Quest That Has Not Been Created: " + objectiveCache.id);
            }
            RenderIcon(objectiveCache);
            objectiveCache = null;

            Debug.Log($"Checking if player has completed all side-quests: {numSideObjectivesCompletedInGame}/{numCompletableSideObjectivesInGame} ({(float)numSideObjectivesCompletedInGame / numCompletableSideObjectivesInGame * 100f}%)");
            // Grants the achievement once completed side objectives in the act range reach the
            // completable count, for example 4 of 4. When no side objectives are in range, 0 >= 0
            // holds on any completion.
            if (numSideObjectivesCompletedInGame >= numCompletableSideObjectivesInGame)
            {
                AchievementManager.instance.SetAchievementStatus(Achievement.Type.Went_the_Extra_Mile, true);
            }
        }
    }

    /// <summary>
    /// Leaves persistentComplete unchanged.
    /// </summary>
    public void FailObjective(int id)
    {
        objectiveCache = GetObjectiveById(id);
        if (objectiveCache != null)
        {
            objectiveCache.SetShowing(false);
            objectiveCache.failed = true;
            if (!objectiveCache.GetActive())
            {
                Debug.LogError("OBJECTIVE ERROR: Failed Quest That Has Not Been Created: " + objectiveCache.id);
            }
            RenderIcon(objectiveCache);
            objectiveCache = null;
        }
    }

    /// <summary>
    /// Adds one without a bound check. Past the last stage, myData clamps, and RenderIcon ends up
    /// hiding every icon.
    /// </summary>
    public void AdvanceStage(int id)
    {
        Objective objective = GetObjectiveById(id);
        if (objective != null)
        {
            objective.currentStage++;
            RenderIcon(objective);
        }
        else
        {
            Debug.LogError("Can not advance objective with ID " + id + " because it doesn't exist");
        }
    }

    /// <summary>
    /// Sets an absolute stage and applies the same rendering as the relative overload.
    /// </summary>
    public void AdvanceStage(int id, int stage)
    {
        Objective objective = GetObjectiveById(id);
        if (objective != null)
        {
            objective.currentStage = stage;
            RenderIcon(objective);
        }
        else
        {
            Debug.LogError("Can not advance objective with ID " + id + " because it doesn't exist");
        }
    }

    /// <summary>
    /// Scales from 1 down to 0.5 and back. t grows by 4 per second, so each half takes about a
    /// quarter second.
    /// </summary>
    IEnumerator PulseIcon(Transform icon)
    {
        float t = 0.0f;
        // going down...
        while (t <= 1.0f)
        {
            icon.localScale = Vector3.Lerp(Vector3.one, Vector3.one / 2.0f, t);
            t += Time.deltaTime * 4;
            // Resumes after the frame has rendered, so each step advances by that frame's delta
            // time.
            yield return new WaitForEndOfFrame();
        }

        t = 0.0f;

        // going up...
        while (t <= 1.0f)
        {
            icon.localScale = Vector3.Lerp(Vector3.one / 2.0f, Vector3.one, t);
            t += Time.deltaTime * 4;
            yield return new WaitForEndOfFrame();
        }
    }


	/// <summary>
	/// Only one wayglass icon exists. A second call retargets it and restarts the timer from now.
	/// </summary>
	public void ShowWayglassObjectiveIcon(Transform target, float showTime)
	{
        Debug.Log($"ObjectiveManager.ShowWayglassObjectiveIcon(target: {target.name}, showTime: {showTime})", this);
		wayglassObjectiveData.icon.myTargetTransform = target;
		wayglassObjectiveData.showEndTime = Time.time + showTime;
		wayglassObjectiveData.showing = true;

		wayglassObjectiveData.icon.gameObject.SetActive(true);
    }
	public void HideWayglassObjectiveIcon()
    {
        Debug.Log("ObjectiveManager.HideWayglassObjectiveIcon()", this);
        // Does nothing when the icon is not showing.
        if (wayglassObjectiveData.showing)
        {
            wayglassObjectiveData.icon.myTargetTransform = null;
            wayglassObjectiveData.showEndTime = 0.0f;
            wayglassObjectiveData.showing = false;

            wayglassObjectiveData.icon.gameObject.SetActive(false);
        }
    }
    public void HideWayglassObjectiveIcon(Transform target)
    {
        // Hides the icon only when it is pointing at this target, so a stale caller cannot hide a
        // newer target.
        if (wayglassObjectiveData != null && wayglassObjectiveData.icon != null && target == wayglassObjectiveData.icon.myTargetTransform)
        {
            HideWayglassObjectiveIcon();
        }
    }

    /// <summary>
    /// Writes count plus per-index keys such as "active0" and "currentStage0", with "tr" or "fa"
    /// values. If an exception occurs, it is logged and the partly filled JSON is returned.
    /// </summary>
    public JSONClass SaveMe()
    {
        JSONClass myJSON = new JSONClass();
        try
        {
            myJSON["objectiveCount"] = objectives.Count.ToString();
            for (int i = 0; i < objectives.Count; i++)
            {
                if (objectives[i].GetActive())
                {
                    myJSON["active" + i] = "tr";
                }
                else
                {
                    myJSON["active" + i] = "fa";
                }

                if (objectives[i].GetShowing())
                {
                    myJSON["showing" + i] = "tr";
                }
                else
                {
                    myJSON["showing" + i] = "fa";
                }

                if (objectives[i].complete)
                {
                    myJSON["complete" + i] = "tr";
                }
                else
                {
                    myJSON["complete" + i] = "fa";
                }

                if (objectives[i].failed)
                {
                    myJSON["failed" + i] = "tr";
                }
                else
                {
                    myJSON["failed" + i] = "fa";
                }

                myJSON["currentStage" + i] = objectives[i].currentStage.ToString();
            }
        }
        catch (Exception e)
        {
            Debug.LogError(string.Format("<color=red>EXCEPTION ENCOUNTERED: in script {0} on object {1} while saving: {2}</color>", GetType(), name, e.Message), gameObject);
        }

        return myJSON;
    }

    public JSONClass SaveMePersistent()
    {
        JSONClass myJSON = new JSONClass();
        try
        {
            myJSON["objectiveCount"] = objectives.Count.ToString();
            for (int i = 0; i < objectives.Count; i++)
            {
                // Persistent completion uses its own keys and "t"/"f" values, so it can be saved
                // and reset separately.
                myJSON["persistentComplete" + i] = (objectives[i].persistentComplete ? "t" : "f");
            }
        }
        catch (Exception e)
        {
            Debug.LogError(string.Format("<color=red>EXCEPTION ENCOUNTERED: in script {0} on object {1} while saving persistent: {2}</color>", GetType(), name, e.Message), gameObject);
        }

        return myJSON;
    }

    public void LoadMe(JSONNode loadedData)
    {
        try
        {
            // Reads entries by list index. Any value other than "tr" loads as false.
            int count = int.Parse(loadedData["objectiveCount"].Value);
            for (int i = 0; i < count; i++)
            {
                objectives[i].SetActive(loadedData["active" + i].Value == "tr");
                objectives[i].SetShowing(loadedData["showing" + i].Value == "tr");
                objectives[i].complete = (loadedData["complete" + i].Value == "tr");
                objectives[i].failed = (loadedData["failed" + i].Value == "tr");
                // If parsing throws, earlier entries stay loaded and RefreshIcons is skipped.
                objectives[i].currentStage = int.Parse(loadedData["currentStage" + i].Value);
            }
            // Redraws all icons so they match the loaded flags.
            RefreshIcons();
        }
        catch (Exception e)
        {
            Debug.LogError(string.Format("<color=red>EXCEPTION ENCOUNTERED: in script {0} on object {1} while loading: {2}</color>", GetType(), name, e.Message), gameObject);
        }
    }


    public void LoadMePersistent(JSONNode loadedData)
    {
        try
        {
            // Only "t" counts as completed.
            int count = int.Parse(loadedData["objectiveCount"].Value);
            for (int i = 0; i < count; i++)
            {
                objectives[i].persistentComplete = (loadedData["persistentComplete" + i].Value == "t");
            }
            RefreshIcons();
        }
        catch (Exception e)
        {
            Debug.LogError(string.Format("<color=red>EXCEPTION ENCOUNTERED: in script {0} on object {1} while loading persistent: {2}</color>", GetType(), name, e.Message), gameObject);
        }
    }

    public void ResetObjectiveData()
    {
        // Markers that are still alive stay registered, so RenderIcon can rebuild icons after this
        // reset.
        foreach (Objective objective in objectives)
        {
            objective.SetActive(false);
            objective.SetShowing(false);
            objective.complete = false;
            objective.failed = false;
            objective.currentStage = 0;

            foreach (ObjectiveData objectiveData in objective.objectiveData)
            {
                // Drops target entries that are now null.
                objectiveData.myTransforms.RemoveAll(item => item == null);

                foreach (ScreenAlignment icon in objectiveData.iconPrefabs)
                {
                    // Destroys every icon of every stage; the list is cleared afterward so
                    // RenderIcon will rebuild it.
                    Destroy(icon.gameObject);
                }
                objectiveData.iconPrefabs.Clear();
            }
        }
    }

    /// <summary>
    /// Clears only persistent completion; run state is untouched.
    /// </summary>
    public void ResetPersistentObjectiveData()
    {
        foreach (Objective objective in objectives)
        {
            objective.persistentComplete = false;
        }
    }

    [ContextMenu("Debug Current Level Objectives")]
    public void DebugCurrentLevelObjectives()
    {
        StringBuilder result = new StringBuilder("Current Level Objective Status:\n");

        // With prefix 0, only the header line is logged.
        if (currentLevelIDPrefix > 0)
        {
            foreach (Objective objective in objectives)
            {
                if (objective.id / 100 == currentLevelIDPrefix)
                {
                    result.Append("Objective ");
                    result.Append(objective.id);
                    result.Append(",optional: ");
                    result.Append(objective.optional);
                    result.Append(", complete: ");
                    result.Append(objective.complete);
                    result.Append(", failed: ");
                    result.Append(objective.failed);
                    result.Append(", persistent complete: ");
                    result.Append(objective.persistentComplete);
                    result.Append("\n");
                }
            }
        }

        Debug.Log(result);
    }
}

/*
 * Tracks how much collectible content the player has found, both in the current level and across
 * the whole game. Documents and objectives are forwarded to their own managers; jam, scents,
 * biographies and geocaches are counted here. Level objects fill the level-wide registries through
 * the Register methods. Those registries are emptied in Awake and on every active-scene change.
 * Collected jam and the geocache counters survive scene changes, and they are the only state that
 * SaveMe and LoadMe write to and read from JSON. Jam only counts as collected if its ID was
 * registered in the current level first.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
using CMSimpleJSON;
using UnityEngine;
using System;
using System.Text;

public class ProgressionManager : Singleton<ProgressionManager>
{
    public bool logDebug;

    #region Game-Wide Storage
    [SerializeField] protected int collectableLoreInGame;
    [SerializeField] protected int collectableRiddlesInGame;
    [SerializeField] protected int collectableMemoirsInGame;
    [SerializeField] protected int collectableJamInGame;
    [SerializeField] protected List<ScentManager.ScentObjectType> learnableScentsInGame;
    [SerializeField] protected int unlockableBiographiesInGame;
    [SerializeField] protected int fakeRatsHittableInGame;
    [SerializeField] protected int wayglassPOIsViewableInGame;
    #endregion

    #region Level-Wide Storage

    /// <summary>
    /// Maps each jam ID registered in the current level to the amount that pickup is worth. Cleared
    /// on every scene change.
    /// </summary>
    [SerializeField] protected Dictionary<int, int> jamInLevel;
    /// <summary>
    /// Maps each collected jam ID to the amount it was worth when collected. Never cleared on scene
    /// change, so it is the game-wide record that gets saved.
    /// </summary>
    [SerializeField] protected Dictionary<int, int> jamCollected;
    [SerializeField] protected List<ScentManager.ScentObjectType> learnableScentsInLevel;
    [SerializeField] protected List<BiographyData.Character> unlockableBiosInLevel;
    [SerializeField] protected int geocachesCollectedInLevel;
    /// <summary>
    /// Not created by InitializeNullLists, so it relies on its serialized value and is cleared with
    /// a null-conditional call.
    /// </summary>
    [SerializeField] protected List<Geocache> geocachesInLevel;
    [SerializeField] protected int geocachesCollectedInGame;

    #endregion

    protected ProgressionManager() : base()
    {

    }

    /// <summary>
    /// Act buckets by jam ID: 100–599 is act 1, 600–1199 is act 2, 1200 and up is act 3. IDs below
    /// 100 fall in no act, so the three act totals can add up to less than numJamCollectedInGame.
    /// </summary>
    private bool isAct1ID(int id) => id >= 100 && id < 600;
    private bool isAct2ID(int id) => id >= 600 && id < 1200;
    private bool isAct3ID(int id) => id >= 1200;

    #region Acquire Totals and Counts

    public int numDocumentsInLevel => PlayerDocumentManager.instance.NumDocumentsInLevel();
    public int numDocumentsCollectedInLevel => PlayerDocumentManager.instance.NumDocumentsCollectedInLevel();

    public int numDocumentsInGame => collectableLoreInGame + collectableRiddlesInGame + collectableMemoirsInGame;
    public int numDocumentsCollectedInGame => PlayerDocumentManager.instance.NumDocumentsCollectedInGame();

    public int numLoreInLevel => PlayerDocumentManager.instance.NumLoreInLevel();
    public int numLoreCollectedInLevel => PlayerDocumentManager.instance.NumLoreCollectedInLevel();
    public int numLoreInGame => collectableLoreInGame;
    public int numLoreCollectedInGame => PlayerDocumentManager.instance.NumLoreCollectedInGame();

    public int numRiddlesInLevel => PlayerDocumentManager.instance.NumRiddlesInLevel();
    public int numRiddlesCollectedInLevel => PlayerDocumentManager.instance.NumRiddlesCollectedInLevel();
    public int numRiddlesInGame => collectableRiddlesInGame;
    public int numRiddlesCollectedInGame => PlayerDocumentManager.instance.NumRiddlesCollectedInGame();

    public int numMemoirsInLevel => PlayerDocumentManager.instance.NumMemoirsInLevel();
    public int numMemoirsCollectedInLevel => PlayerDocumentManager.instance.NumMemoirsCollectedInLevel();
    public int numMemoirsInGame => collectableMemoirsInGame;
    public int numMemoirsCollectedInGame => PlayerDocumentManager.instance.NumMemoirsCollectedInGame();

    /// <summary>
    /// Sums the worth of every registered jam, not the number of pickups. For example, jam 101
    /// worth 3 plus jam 102 worth 1 gives 4.
    /// </summary>
    public int numJamInLevel
    {
        get
        {
            int num = 0;
            foreach (int amount in jamInLevel.Keys)
            {
                num += jamInLevel[amount];
            }
            return num;
        }
    }

    /// <summary>
    /// Walks the current level's IDs and adds their collected worth. Jam collected in other levels
    /// is excluded even though it stays in jamCollected.
    /// </summary>
    public int numJamCollectedInLevel
    {
        get
        {
            int num = 0;
            foreach (int amount in jamInLevel.Keys)
            {
                if (jamCollected.ContainsKey(amount))
                {
                    num += jamCollected[amount];
                }
            }
            return num;
        }
    }

    public int numJamInGame => collectableJamInGame;
    
    /// <summary>
    /// Sums every collected entry, including entries restored by LoadMe for levels not currently
    /// loaded.
    /// </summary>
    public int numJamCollectedInGame
    {
        get
        {
            int num = 0;
            foreach (int amount in jamCollected.Keys)
            {
                num += jamCollected[amount];
            }
            return num;
        }
    }

    /// <summary>
    /// For example, collected entries {101:3, 650:1, 50:2} give 3 here, 1 for act 2 and 0 for act
    /// 3. ID 50 is counted in no act.
    /// </summary>
    public int numJamCollectedInAct1
    {
        get
        {
            int num = 0;
            foreach (int amount in jamCollected.Keys)
            {
                if (isAct1ID(amount))
                {
                    num += jamCollected[amount];
                }
            }
            return num;
        }
    }

    public int numJamCollectedInAct2
    {
        get
        {
            int num = 0;
            foreach (int amount in jamCollected.Keys)
            {
                if (isAct2ID(amount))
                {
                    num += jamCollected[amount];
                }
            }
            return num;
        }
    }

    public int numJamCollectedInAct3
    {
        get
        {
            int num = 0;
            foreach (int amount in jamCollected.Keys)
            {
                if (isAct3ID(amount))
                {
                    num += jamCollected[amount];
                }
            }
            return num;
        }
    }

    public int numLearnableScentsInLevel => learnableScentsInLevel.Count;
    /// <summary>
    /// Counts only scents registered for this level that ScentManager reports as known.
    /// </summary>
    public int numScentsLearnedInLevel
    {
        get
        {
            int count = 0;
            foreach (ScentManager.ScentObjectType scent in learnableScentsInLevel)
            {
                if (ScentManager.instance.ScentKnown(scent))
                {
                    count++;
                }
            }
            return count;
        }
    }
    public int numLearnableScentsInGame => learnableScentsInGame.Count;
    /// <summary>
    /// Intersects the known learnable scents with the inspector's game list, so known scents
    /// missing from that list are not counted.
    /// </summary>
    public int numScentsLearnedInGame => ScentManager.instance.GetKnownLearnableScentTypes().Count(t => learnableScentsInGame.Contains(t));


    public int numUnlockableBiosInLevel => unlockableBiosInLevel.Count;
    /// <summary>
    /// A biography counts only if it is unlocked and its character was registered in this level.
    /// </summary>
    public int numBiosUnlockedInLevel
    {
        get
        {
            int count = 0;
            foreach (BiographyData bio in NotebookManager.instance.biographyData)
            {
                if (bio.unlockedBiography && unlockableBiosInLevel.Contains(bio.character))
                {
                    count++;
                }
            }
            return count;
        }
    }
    public int numUnlockableBiosInGame => unlockableBiographiesInGame;

    public int numBiosUnlockedInGame
    {
        get
        {
            int count = 0;
            foreach (BiographyData bio in NotebookManager.instance.biographyData)
            {
                if (bio.unlockedBiography)
                {
                    count++;
                }
            }
            return count;
        }
    }

    public int numGeocachesCollectedInLevel => geocachesCollectedInLevel;
    public int numGeocachesInLevel => geocachesInLevel.Count;

    public int numGeocachesCollectedInGame => geocachesCollectedInGame;
    public int numGeocachesInGame => -1;

    public int numCompletableObjectivesInLevel => ObjectiveManager.instance.numCompletableObjectivesInLevel;
    public int numObjectivesCompletedInLevel => ObjectiveManager.instance.numObjectivesCompletedInLevel;
    public int numCompletableObjectivesInGame => ObjectiveManager.instance.numCompletableObjectivesInGame;
    public int numObjectivesCompletedInGame => ObjectiveManager.instance.numObjectivesCompletedInGame;

    public int numCompletableMainObjectivesInLevel => ObjectiveManager.instance.numCompletableMainObjectivesInLevel;
    public int numMainObjectivesCompletedInLevel => ObjectiveManager.instance.numMainObjectivesCompletedInLevel;
    public int numCompletableMainObjectivesInGame => ObjectiveManager.instance.numCompletableMainObjectivesInGame;
    public int numMainObjectivesCompletedInGame => ObjectiveManager.instance.numMainObjectivesCompletedInGame;

    public int numCompletableSideObjectivesInLevel => ObjectiveManager.instance.numCompletableSideObjectivesInLevel;
    public int numSideObjectivesCompletedInLevel => ObjectiveManager.instance.numSideObjectivesCompletedInLevel;
    public int numCompletableSideObjectivesInGame => ObjectiveManager.instance.numCompletableSideObjectivesInGame;
    public int numSideObjectivesCompletedInGame => ObjectiveManager.instance.numSideObjectivesCompletedInGame;
    #endregion

    #region Check for Level Wide Tracking Reset
    /// <summary>
    /// Subscriptions are paired with OnDisable so that the static events do not keep calling a
    /// disabled or destroyed instance.
    /// </summary>
    private void OnEnable()
    {
        SceneManager.activeSceneChanged += SceneManager_activeSceneChanged;
        ScentManager.scentLearned += ScentManager_scentLearned;
    }

    private void OnDisable()
    {
        SceneManager.activeSceneChanged -= SceneManager_activeSceneChanged;
        ScentManager.scentLearned -= ScentManager_scentLearned;
    }

    

    /// <summary>
    /// Only level-wide registries are reset here. Collected jam and the game-wide geocache count
    /// carry over into the new scene.
    /// </summary>
    private void SceneManager_activeSceneChanged(Scene oldScene, Scene newScene)
    {
        ResetLevelWideProgressionTracking();
    }

    private void ScentManager_scentLearned(ScentManager.ScentObjectType scentLearned)
    {
        ScentLearned(scentLearned);
    }
    #endregion

    #region Tracking Progression

    protected override void Awake()
    {
        base.Awake();
        // Must run before the reset, which calls Clear on these collections without null checks.
        InitializeNullLists();

        ResetLevelWideProgressionTracking();
    }

    /// <summary>
    /// Creates the collections if they were not deserialized. Existing contents are kept.
    /// </summary>
    protected void InitializeNullLists()
    {
        if (jamInLevel == null)
        {
            jamInLevel = new Dictionary<int, int>();
        }

        if (jamCollected == null)
        {
            jamCollected = new Dictionary<int, int>();
        }

        if (learnableScentsInLevel == null)
        {
            learnableScentsInLevel = new List<ScentManager.ScentObjectType>();
        }

        if (unlockableBiosInLevel == null)
        {
            unlockableBiosInLevel = new List<BiographyData.Character>();
        }
    }

    /// <summary>
    /// jamCollected and geocachesCollectedInGame are deliberately left alone so game-wide progress
    /// persists.
    /// </summary>
    protected void ResetLevelWideProgressionTracking()
    {
        jamInLevel.Clear();
        learnableScentsInLevel.Clear();
        unlockableBiosInLevel.Clear();
        geocachesInLevel?.Clear();
        geocachesCollectedInLevel = 0;
    }

    /// <summary>
    /// The first registration of an ID fixes its worth. A later call with the same ID and a
    /// different jamCount is ignored.
    /// </summary>
    public void RegisterJam(int jamID, int jamCount)
    {
        if (logDebug)
        {
            Debug.Log($"ProgressionManager.RegisterJam(jamID: {jamID}, JamCount: {jamCount})", this);
        }
        // we want to ensure only 1 jam is being counted if we re-enter the level, i.e. don't double count jams
        if (jamInLevel != null && !jamInLevel.ContainsKey(jamID))
        {
            jamInLevel.Add(jamID, jamCount);
        }
    }

    /// <summary>
    /// The worth stored is taken from the level registration, not supplied by the caller. A second
    /// collection of the same ID changes nothing and does not notify RankManager again.
    /// </summary>
    public void JamCollected(int jamID)
    {
        if (logDebug)
        {
            Debug.Log($"ProgressionManager.JamCollected(jamID: {jamID})", this);
        }

        // make sure that only jam registered for a given level is counted,
        // to catch for instances where designers accidentally register jam
        // in levels that shouldn't have it.
        if (jamInLevel != null && jamInLevel.ContainsKey(jamID))
        {
            if (jamCollected != null && !jamCollected.ContainsKey(jamID))
            {
                jamCollected.Add(jamID, jamInLevel[jamID]);

                int progression = numJamCollectedInGame;

                RankManager.instance.JamCollected(jamID);
            }
        }
    }

    /// <summary>
    /// Also returns true for jam restored from a save whose ID is not registered in the current
    /// level.
    /// </summary>
    public bool IsJamCollected(int jamID)
    {
        return jamCollected != null && jamCollected.ContainsKey(jamID);
    }

    /// <summary>
    /// Scents that are known by default and ScentObjectType.None are never added, so they never
    /// count toward level totals. Duplicates are ignored.
    /// </summary>
    public void RegisterLearnableScent(ScentManager.ScentObjectType type)
    {
        if (logDebug)
        {
            Debug.Log($"ProgressionManager.RegisterLearnableScent(type: " + type.ToString() + ")" +
                $"\nDefault Known: {ScentManager.instance.IsDefaultKnownScent(type)}" +
                $"\nLearnable Scents List null: {learnableScentsInLevel == null}" +
                $"\nLearnable Scents List Contains: {learnableScentsInLevel.Contains(type)}", this);
        }

        if (!ScentManager.instance.IsDefaultKnownScent(type) && learnableScentsInLevel != null && !learnableScentsInLevel.Contains(type))
        {
            if(type != ScentManager.ScentObjectType.None)
            {
                if (logDebug)
                {
                    Debug.Log($"ProgressionManager adding scent of type '{type}' to the learnable scents list.", this);
                }
                learnableScentsInLevel.Add(type);
                // A scent already known when registered is passed to ScentLearned immediately
                // instead of waiting for the scentLearned event.
                if (ScentManager.instance.ScentKnown(type))
                {
                    ScentLearned(type);
                }
            }
        }
    }

    /// <summary>
    /// Acts only on scents registered in the current level. Other scents raised by the event are
    /// ignored.
    /// </summary>
    public void ScentLearned(ScentManager.ScentObjectType type)
    {
        if(learnableScentsInLevel != null && learnableScentsInLevel.Contains(type))
        {
            int progression = numScentsLearnedInGame;
            int total = numLearnableScentsInGame;
        }
    }

    /// <summary>
    /// Duplicate characters are ignored, so numUnlockableBiosInLevel counts distinct characters.
    /// </summary>
    public void RegisterUnlockableBiography(BiographyData.Character character)
    {
        if (unlockableBiosInLevel != null && !unlockableBiosInLevel.Contains(character))
        {
            unlockableBiosInLevel.Add(character);
        }
    }

    public void RegisterGeocache(Geocache geocache)
    {
        if (logDebug)
        {
            // The ternary uses Unity's object truthiness, so a destroyed geocache logs as NULL.
            Debug.Log($"ProgressionManager.RegisterGeocache({(geocache ? geocache.name : "NULL")})", geocache);
        }

        // A destroyed Unity object compares equal to null here and is not added.
        if (geocache != null && geocachesInLevel != null && !geocachesInLevel.Contains(geocache))
        {
            geocachesInLevel.Add(geocache);
        }
    }

    /// <summary>
    /// Increments both counters with no check of which geocache was found or whether it was already
    /// counted. Every call adds one.
    /// </summary>
    public void GeocacheCollected()
    {
        if (logDebug)
        {
            Debug.Log($"ProgressionManager.GeocacheCollected()", this);
        }

        geocachesCollectedInLevel++;
        geocachesCollectedInGame++;
    }

    #endregion

    #region Save and Load

    /// <summary>
    /// Flattens jamCollected into indexed string keys, because entries are stored as separate JSON
    /// fields. For example, {101:3, 650:1} becomes jamCollected_Count "2", jamCollected_0_Key
    /// "101", jamCollected_0_Value "3", jamCollected_1_Key "650", jamCollected_1_Value "1". Key
    /// order follows dictionary enumeration, but each key stays paired with its value.
    /// </summary>
    public JSONClass SaveMe()
    {
        JSONClass classToSave = new JSONClass();

        try
        {
            classToSave["jamCollected_Count"] = jamCollected.Count.ToString();

            // Copying the keys gives an index for building the numbered field names.
            List<int> temp = new List<int>(jamCollected.Keys);

            for (int i = 0; i < temp.Count; i++)
            {
                classToSave["jamCollected_" + i.ToString() + "_Key"] = temp[i].ToString();
                classToSave["jamCollected_" + i.ToString() + "_Value"] = jamCollected[temp[i]].ToString();
            }

            classToSave["geocachesCollectedInLevel"] = numGeocachesCollectedInLevel.ToString();
            classToSave["geocachesCollectedInGame"] = numGeocachesCollectedInGame.ToString();
        }
        catch (Exception e)
        {
            Debug.LogError($"<color=red>EXCEPTION ENCOUNTERED: in script " + GetType().ToString() + 
                " on object " + name + " while saving: " + e.ToString() + "</color>", gameObject);
        }

        if (logDebug)
        {
            Debug.Log("Saving Progression Manager:\n" + classToSave.ToString(), this);
        }

        return classToSave;
    }

    /// <summary>
    /// Reads back the format written by SaveMe. Missing fields leave the current values unchanged.
    /// </summary>
    public void LoadMe(JSONNode loadedData)
    {
        if (logDebug)
        {
            Debug.Log("Loading Progression Manager:\n" + loadedData.ToString(), this);
        }

        try
        {
            // Ensures jamCollected exists before it is cleared or filled, whatever state Awake
            // left it in.
            InitializeNullLists();

            int jamCount = 0;
            // jamCollected is only replaced when a count field exists. Data without it keeps the
            // jam already in memory.
            if (loadedData["jamCollected_Count"] != null)
            {
                jamCount = loadedData["jamCollected_Count"].AsInt;
                jamCollected.Clear();

                for (int i = 0; i < jamCount; i++)
                {
                    // An index with a missing key or value is skipped, so fewer entries than
                    // jamCollected_Count can be loaded.
                    if (loadedData["jamCollected_" + i.ToString() + "_Key"] != null &&
                        loadedData["jamCollected_" + i.ToString() + "_Value"] != null)
                    {
                        // A repeated key in the data makes Add throw, which sends control to the
                        // catch block below.
                        jamCollected.Add(loadedData["jamCollected_" + i.ToString() + "_Key"].AsInt,
                            loadedData["jamCollected_" + i.ToString() + "_Value"].AsInt);
                    }
                }
            }

            if (loadedData["geocachesCollectedInLevel"] != null)
            {
                geocachesCollectedInLevel = loadedData["geocachesCollectedInLevel"].AsInt;
            }

            if (loadedData["geocachesCollectedInGame"] != null)
            {
                geocachesCollectedInGame = loadedData["geocachesCollectedInGame"].AsInt;
            }
        }
        catch (Exception e)
        {
            Debug.LogError($"<color=red>EXCEPTION ENCOUNTERED: in script " + GetType().ToString() +
                " on object " + name + " while loading: " + e.ToString() + "</color>", gameObject);

            // On any failure, jam and geocache progress is wiped rather than left half-loaded.
            jamCollected.Clear();
            geocachesCollectedInLevel = 0;
            geocachesCollectedInGame = 0;
        }
    }

    /// <summary>
    /// Editor cheat. Each registered jam goes through JamCollected so RankManager is notified the
    /// same way as a normal pickup.
    /// </summary>
    [ContextMenu("Collect Everything Cheat (Level-wide)")]
    public void CollectEverythingInLevelCheat()
    {
        PlayerDocumentManager.instance.CollectAllDocumentsInLevel();

        foreach (int id in jamInLevel.Keys)
        {
            JamCollected(id);
        }

        foreach (ScentManager.ScentObjectType t in learnableScentsInLevel)
        {
            ScentLearned(t);
        }

        // Biographies are unlocked by setting the flag directly on NotebookManager's data, limited
        // to characters registered in this level.
        for (int i = 0; i < NotebookManager.instance.biographyData.Count; i++)
        {
            if (unlockableBiosInLevel.Contains(NotebookManager.instance.biographyData[i].character))
            {
                NotebookManager.instance.biographyData[i].unlockedBiography = true;
            }
        }

        // Only the level counter is raised. geocachesCollectedInGame is not changed by this cheat.
        geocachesCollectedInLevel = numGeocachesInLevel;
    }

    /// <summary>
    /// Clears game-wide collection across the document, scent and notebook managers. Level
    /// registries and geocachesCollectedInLevel are left as they are.
    /// </summary>
    [ContextMenu("Reset Collection")]
    public void ResetCollection()
    {
        PlayerDocumentManager.instance.ClearDocuments();
        jamCollected.Clear();
        ScentManager.instance.ResetKnownScents();
        NotebookManager.instance.ResetBiographyProgress();
        geocachesCollectedInGame = 0;
    }

    [ContextMenu("Print Jam Collection")]
    private void PrintJameCollection()
    {
        // Act lines show only collected amounts, because no per-act totals are stored.
        StringBuilder returnString = new StringBuilder("Jam Collection:\n");
        returnString.Append("Total in Level: ");
        returnString.Append(numJamCollectedInLevel);
        returnString.Append(" / ");
        returnString.Append(numJamInLevel);
        returnString.AppendLine();

        returnString.Append("Total in Game: ");
        returnString.Append(numJamCollectedInGame);
        returnString.Append(" / ");
        returnString.Append(numJamInGame);
        returnString.AppendLine();

        returnString.Append("Total in Act 1: ");
        returnString.Append(numJamCollectedInAct1);
        returnString.AppendLine();

        returnString.Append("Total in Act 2: ");
        returnString.Append(numJamCollectedInAct2);
        returnString.AppendLine();

        returnString.Append("Total in Act 3: ");
        returnString.Append(numJamCollectedInAct3);

        Debug.Log(returnString);
    }
    #endregion
}

/*
 * Imports progress from the saved player prefs of three earlier acts into the running game. On
 * Start the loader is initialised and one coroutine walks acts 1, 2 and 3 in turn. For each act it
 * reads the flags, persistent and checkpoint entries, hands any non-empty text to a parsing
 * coroutine, and waits for that coroutine to finish before moving on. Parsed flags and ranks are
 * pushed into LevelManager and RankManager, while jam and memoir totals build up in private
 * counters exposed read-only. UpdateMemoirCounts can later rebuild the memoir total alone from the
 * act 2 and act 3 persistent entries.
 */
using UnityEngine;
using System.Collections;
using System;
using PlistCS;

using CMSimpleJSON;
using System.Collections.Generic;

public class ExternalGameSaveManager :  Singleton<ExternalGameSaveManager>
{
    public string[] checkpointCrossSaveVariables;
    public string[] permenentCrossSaveVariables;
    /// <summary>
    /// Only flag keys listed here are copied from an old save; a key absent from this array is
    /// ignored even when its stored value is 1.
    /// </summary>
    public string[] permenentFlagCrossSaveVariables;
    
    /// <summary>
    /// company and the three act strings form the lookup passed to LoadSavedPlayerPref, one product
    /// string per earlier act, each combined with a fixed entry name such as PERSISTENT_SAVE_FILE.
    /// </summary>
    public string company = "ZalraFen";
    public string act1 = "The Lost Legends of Redwall - The Scout";
    public string act2 = "LLOR The Scout Act II";
    public string act3 = "LLOR The Scout Act III";

    /// <summary>
    /// While loading, both totals are only ever added to, so they sum across all acts read; Start
    /// zeroes them, and UpdateMemoirCounts zeroes the memoir total before recounting.
    /// </summary>
    private int _jamCollected = 0;
    private int _memoirsCollected = 0;
    public int jamCollected { get { return _jamCollected; } }
    public int memoirsCollected { get { return _memoirsCollected; } }
    
    //! Initialization
    void Start()
    {
        // Reset before loading because LoadPersistentCoroutine adds to these counters rather than
        // assigning them.
        _jamCollected = _memoirsCollected = 0;
        // Runs before the coroutine is started, so the loader's Init comes before every
        // LoadSavedPlayerPref call made by LoadExternalData.
        ExternalLoader.WindowsExternalSaveLoader.Init();
        //! Get the current variables from the old game state
        StartCoroutine (LoadExternalData ());       
    }
    /// <summary>
    /// Each act is handled in the same three steps, flags then persistent data then checkpoint, and
    /// each step yields on its nested coroutine so the next entry is not read until the previous
    /// one is fully parsed. A missing or empty entry is skipped without affecting the others. Ranks
    /// are merged with a maximum, totals are summed and flags are only ever set, so the merged
    /// result is the same whatever order the acts are read in.
    /// </summary>
    IEnumerator LoadExternalData()
    {
        Debug.Log("ACT 1 EXTERNAL CHECK");
        // Waits one frame before the first read, so nothing is loaded during the frame in which
        // Start runs.
        yield return null;
        //! Load Persistent Flags
        string persistentData1 =  ExternalLoader.WindowsExternalSaveLoader.LoadSavedPlayerPref(company, act1, "PERSISTENT_FLAGS_SAVE_FILE");
        if (!string.IsNullOrEmpty(persistentData1) )
        {
            yield return null;
            yield return StartCoroutine(LoadPersistentFlagsCoroutine(persistentData1));
            yield return null;
        }
        
        //! Load Persistent Data
        persistentData1 =  ExternalLoader.WindowsExternalSaveLoader.LoadSavedPlayerPref(company, act1, "PERSISTENT_SAVE_FILE");
        if (!string.IsNullOrEmpty(persistentData1) )
        {
            yield return null;
            yield return StartCoroutine(LoadPersistentCoroutine(persistentData1));
            yield return null;
        }
        
        //! Load Checkpoint Data
        persistentData1 =  ExternalLoader.WindowsExternalSaveLoader.LoadSavedPlayerPref(company, act1, "CHECKPOINT_SAVE_FILE");
        if (!string.IsNullOrEmpty(persistentData1) )
        {
            yield return null;
            yield return StartCoroutine(LoadCheckpointCoroutine(persistentData1));
            yield return null;
        }

        Debug.Log("ACT 2 EXTERNAL CHECK");
        //! Load Persistent Flags
        persistentData1 =  ExternalLoader.WindowsExternalSaveLoader.LoadSavedPlayerPref(company, act2, "PERSISTENT_FLAGS_SAVE_FILE");
        if (!string.IsNullOrEmpty(persistentData1) )
        {
            yield return null;
            yield return StartCoroutine(LoadPersistentFlagsCoroutine(persistentData1));
            yield return null;
        }
        
        //! Load Persistent Data
        persistentData1 =  ExternalLoader.WindowsExternalSaveLoader.LoadSavedPlayerPref(company, act2, "PERSISTENT_SAVE_FILE");
        if (!string.IsNullOrEmpty(persistentData1) )
        {
            yield return null;
            yield return StartCoroutine(LoadPersistentCoroutine(persistentData1));
            yield return null;
        }
        
        //! Load Checkpoint Data
        persistentData1 =  ExternalLoader.WindowsExternalSaveLoader.LoadSavedPlayerPref(company, act2, "CHECKPOINT_SAVE_FILE");
        if (!string.IsNullOrEmpty(persistentData1) )
        {
            yield return null;
            yield return StartCoroutine(LoadCheckpointCoroutine(persistentData1));
            yield return null;
        }
        
        Debug.Log("ACT 3 EXTERNAL CHECK");
        //! Load Persistent Flags
        persistentData1 =  ExternalLoader.WindowsExternalSaveLoader.LoadSavedPlayerPref(company, act3, "PERSISTENT_FLAGS_SAVE_FILE");
        if (!string.IsNullOrEmpty(persistentData1) )
        {
            yield return null;
            yield return StartCoroutine(LoadPersistentFlagsCoroutine(persistentData1));
            yield return null;
        }
        
        //! Load Persistent Data
        persistentData1 =  ExternalLoader.WindowsExternalSaveLoader.LoadSavedPlayerPref(company, act3, "PERSISTENT_SAVE_FILE");
        if (!string.IsNullOrEmpty(persistentData1) )
        {
            yield return null;
            yield return StartCoroutine(LoadPersistentCoroutine(persistentData1));
            yield return null;
        }
        
        //! Load Checkpoint Data
        persistentData1 =  ExternalLoader.WindowsExternalSaveLoader.LoadSavedPlayerPref(company, act3, "CHECKPOINT_SAVE_FILE");
        if (!string.IsNullOrEmpty(persistentData1) )
        {
            yield return null;
            yield return StartCoroutine(LoadCheckpointCoroutine(persistentData1));
        }
    }
    /// <summary>
    /// Expects JSON whose LevelManagerPersistentData field is itself a JSON string; that inner
    /// object holds FlagsCount and the pairs Key_0/Value_0, Key_1/Value_1 and so on. For example,
    /// FlagsCount 2 with Key_1 naming a listed flag and Value_1 equal to "1" sets just that flag.
    /// Flags stored as 0 are never cleared in the current game, so this step can only turn flags
    /// on.
    /// </summary>
    IEnumerator LoadPersistentFlagsCoroutine(string persistentData)
    {
        string data = persistentData;
        // Parsing waits until the end of the current frame, as it also does in the other two load
        // coroutines.
        yield return new WaitForEndOfFrame();
        
        if (!string.IsNullOrEmpty(data))
        {
            try
            {
                JSONNode dataNode = JSONNode.Parse(data);
                if (dataNode == null)
                {
                    yield break;
                }
                
                if (!string.IsNullOrEmpty(dataNode["LevelManagerPersistentData"]))
                {
                    // The field is parsed a second time because it holds serialized JSON text, not
                    // a nested object.
                    JSONNode loadNode = JSONNode.Parse(dataNode["LevelManagerPersistentData"]);
                    
                    for (int i = 0; i < loadNode["FlagsCount"].AsInt; i++)
                    {
                        string key = loadNode["Key_" + i].Value;
                        foreach(string s in permenentFlagCrossSaveVariables)
                        {
                            // Only the exact string "1" counts; any other stored value leaves the
                            // flag untouched. A key listed twice in the array sets the same flag
                            // twice with the same value.
                            if(s == key && loadNode["Value_" + i].Value == "1")
                            {
                                LevelManager.instance.SetPersistentFlag(s, 1);
                            }
                        }
                    }
                 }                
            } catch (Exception e) {
                // A parse or lookup error ends processing of this entry and is logged against this
                // object; the calling coroutine still continues with the next entry.
                Debug.LogError(e.Message, gameObject);
            }
        }
    }
    
    /// <summary>
    /// Reads three nested JSON strings from the entry: ProgressionData for jam, DocumentSaveData
    /// for memoirs and RankSaveData for item ranks. Each section is parsed separately. An exception
    /// in an earlier section skips the later ones for this entry but keeps whatever was already
    /// added.
    /// </summary>
    IEnumerator LoadPersistentCoroutine(string persistentData)
    {
        string data = persistentData;
        yield return new WaitForEndOfFrame();
        
        if (!string.IsNullOrEmpty(data))
        {
            try
            {
                JSONNode dataNode = JSONNode.Parse(data);
                if (dataNode == null)
                {
                    yield break;
                }
                
                // Progression Data
                JSONNode loadNode = JSONNode.Parse(dataNode["ProgressionData"]);
                // Jam values are summed, not counted: jamCollected_Count 3 with values 1, 0 and 2
                // adds 3 to _jamCollected.
                int jamCount = loadNode["jamCollected_Count"].AsInt;
                for (int i = 0; i < jamCount; ++i)
                {
                    _jamCollected += loadNode["jamCollected_" + i.ToString() + "_Value"].AsInt;
                }

                // Memoir Data
                loadNode = JSONNode.Parse(dataNode["DocumentSaveData"]);
                // Document entries are skipped when the count field is absent; otherwise each
                // documents_i string is parsed as its own JSON object.
                if (loadNode["documents_Count"] != null)
                {
                    int docCount = loadNode["documents_Count"].AsInt;
                    for (int i = 0; i < docCount; i++)
                    {
                        string docPrefab = loadNode["documents_" + i.ToString()];
                        JSONNode docNode = JSONNode.Parse(loadNode["documents_" + i.ToString()]);
                        if (docNode != null)
                        {
                            // Only documents whose documentType equals the MEMOIR enum value add
                            // to the memoir total; other types are read and ignored.
                            if (docNode["documentType"].AsInt == (int)Document.DocumentType.MEMOIR)
                            {
                                _memoirsCollected++;
                            }
                        }
                    }
                }
                
                
                // Rank Data
                loadNode = JSONNode.Parse(dataNode["RankSaveData"]);
                
                // Each rank key that is present is merged by keeping the higher of the current and
                // stored rank, so loading several acts never lowers a rank. For example, a current
                // rank of 2 with a stored 1 stays 2, while a stored 3 raises it to 3. Absent keys
                // leave the rank unchanged.
                if (loadNode["coatSophia"] != null)
                {
                    int rank = loadNode["coatSophia"].AsInt;
                    RankManager.instance.sophiaCoatRank = (RankManager.PlayerRank)Mathf.Max((int)RankManager.instance.sophiaCoatRank, rank);
                }
                if (loadNode["satchelSophia"] != null)
                {
                    int rank = loadNode["satchelSophia"].AsInt;
                    RankManager.instance.sophiaSatchelRank = (RankManager.PlayerRank)Mathf.Max((int)RankManager.instance.sophiaSatchelRank, rank);
                }
                if (loadNode["spyglassSophia"] != null)
                {
                    int rank = loadNode["spyglassSophia"].AsInt;
                    RankManager.instance.sophiaWayglassRingRank = (RankManager.PlayerRank)Mathf.Max((int)RankManager.instance.sophiaWayglassRingRank, rank);
                }
                if (loadNode["wayglassRingSophia"] != null)
                {
                    int rank = loadNode["wayglassRingSophia"].AsInt;
                    RankManager.instance.sophiaWayglassRingRank = (RankManager.PlayerRank)Mathf.Max((int)RankManager.instance.sophiaWayglassRingRank, rank);
                }
                if (loadNode["wayglassLensSophia"] != null)
                {
                    int rank = loadNode["wayglassLensSophia"].AsInt;
                    RankManager.instance.sophiaWayglassLensRank = (RankManager.PlayerRank)Mathf.Max((int)RankManager.instance.sophiaWayglassLensRank, rank);
                }
                if (loadNode["slingshotSophia"] != null)
                {
                    int rank = loadNode["slingshotSophia"].AsInt;
                    RankManager.instance.sophiaSlingshotRank = (RankManager.PlayerRank)Mathf.Max((int)RankManager.instance.sophiaSlingshotRank, rank);
                }               
                if (loadNode["hatSophia"] != null)
                {
                    int rank = loadNode["hatSophia"].AsInt;
                    RankManager.instance.sophiaHatRank = (RankManager.PlayerRank)Mathf.Max((int)RankManager.instance.sophiaHatRank, rank);
                }               
                
                // Liam Save Data
                if (loadNode["coatLiam"] != null)
                {
                    int rank = loadNode["coatLiam"].AsInt;
                    RankManager.instance.liamCoatRank = (RankManager.PlayerRank)Mathf.Max((int)RankManager.instance.liamCoatRank, rank);
                }
                if (loadNode["satchelLiam"] != null)
                {
                    int rank = loadNode["satchelLiam"].AsInt;
                    RankManager.instance.liamSatchelRank = (RankManager.PlayerRank)Mathf.Max((int)RankManager.instance.liamSatchelRank, rank);
                }
                if (loadNode["spyglassLiam"] != null)
                {
                    int rank = loadNode["spyglassLiam"].AsInt;
                    RankManager.instance.liamWayglassRingRank = (RankManager.PlayerRank)Mathf.Max((int)RankManager.instance.liamWayglassRingRank, rank);
                }
                if (loadNode["spyglassLensLiam"] != null)
                {
                    int rank = loadNode["spyglassLensLiam"].AsInt;
                    RankManager.instance.liamWayglassLensRank = (RankManager.PlayerRank)Mathf.Max((int)RankManager.instance.liamWayglassLensRank, rank);
                }
                if (loadNode["slingshotLiam"] != null)
                {
                    int rank = loadNode["slingshotLiam"].AsInt;
                    RankManager.instance.liamSlingshotRank = (RankManager.PlayerRank)Mathf.Max((int)RankManager.instance.liamSlingshotRank, rank);
                }               
                if (loadNode["hatLiam"] != null)
                {
                    int rank = loadNode["hatLiam"].AsInt;
                    RankManager.instance.liamHatRank = (RankManager.PlayerRank)Mathf.Max((int)RankManager.instance.liamHatRank, rank);
                }               
            } catch (Exception e) {
                Debug.LogError(e.Message, gameObject);
            }
        }
    }
    
    IEnumerator LoadCheckpointCoroutine(string persistentData)
    {
        string data = persistentData;
        yield return new WaitForEndOfFrame();
        
        if (!string.IsNullOrEmpty(data))
        {
            try
            {
                JSONNode dataNode = JSONNode.Parse(data);
                if (dataNode == null)
                {
                    yield break;
                }
            } catch (Exception e) {
                Debug.LogError(e.Message, gameObject);
            }
        }
    }

    /// <summary>
    /// Rebuilds only the memoir total, and only from the act 2 and act 3 persistent entries; the
    /// act 1 entry and the jam total are not touched. Zeroing first means the result reflects only
    /// these two reads.
    /// </summary>
    public void UpdateMemoirCounts()
    {
        _memoirsCollected = 0;
        
        //function updates all count values, so no risk of dupes
        string persistentData1 = ExternalLoader.WindowsExternalSaveLoader.LoadSavedPlayerPref(company, act2, "PERSISTENT_SAVE_FILE");
        if (!string.IsNullOrEmpty(persistentData1))
        {
            CountMemoirsFromData(persistentData1);
        }
        
        persistentData1 = ExternalLoader.WindowsExternalSaveLoader.LoadSavedPlayerPref(company, act3, "PERSISTENT_SAVE_FILE");
        if (!string.IsNullOrEmpty(persistentData1))
        {
            CountMemoirsFromData(persistentData1);
        }
        
    }
    
    
    /// <summary>
    /// Counts memoirs the same way LoadPersistentCoroutine does, but synchronously and without the
    /// jam or rank sections. A parse error is logged and keeps any memoirs already counted from
    /// this data.
    /// </summary>
    private void CountMemoirsFromData(string data)
    {
        if (!string.IsNullOrEmpty(data))
        {
            try
            {
                JSONNode dataNode = JSONNode.Parse(data);
                if (dataNode == null)
                {
                    return;
                }
                
                JSONNode loadNode = JSONNode.Parse(dataNode["DocumentSaveData"]);
                if (loadNode["documents_Count"] != null)
                {
                    int docCount = loadNode["documents_Count"].AsInt;
                    for (int i = 0; i < docCount; i++)
                    {
                        string docPrefab = loadNode["documents_" + i.ToString()];
                        JSONNode docNode = JSONNode.Parse(loadNode["documents_" + i.ToString()]);
                        if (docNode != null)
                        {
                            if (docNode["documentType"].AsInt == (int)Document.DocumentType.MEMOIR)
                            {
                                _memoirsCollected++;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message, gameObject);
            }
        }
    }
    
}

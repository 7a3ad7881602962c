/*
 * Keeps the game's list of journal and objective entries, creates them, marks objectives complete
 * or failed, and raises a static popup event when an entry has popup text. Checkpoints here are
 * only timestamps: reverting removes each entry whose creation date is later than the last hard or
 * soft checkpoint. Completing an objective can also schedule a delayed save checkpoint through
 * SaveManager. SaveMe and LoadMe flatten the list into numbered JSON keys and rebuild it, and UI
 * code reads filtered copies through the two getter methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CMSimpleJSON;

public class JournalManager : Singleton<JournalManager> {

    /// <summary>
    /// Listeners receive the text to show and the kind of popup; the event is static, so
    /// subscribers need no reference to the instance.
    /// </summary>
    public delegate void NewObjectivePopup(string popupText, PopupType popupType);
    public static event NewObjectivePopup newObjectivePopup;

    public enum PopupType { info, objectiveObtain, objectiveComplete, objectiveFail }

    /// <summary>
    /// Trigger that can be set from the inspector or other code: Update consumes it on the next
    /// frame, resets it and records a hard checkpoint.
    /// </summary>
    public bool SetNewCheckPoint = false;
    public List<JournalEntry> allEntries;
    /// <summary>
    /// True while AfterCheckpoint is waiting to create its save checkpoint.
    /// </summary>
    private bool completeCheckpointing = false;
    private DateTime lastCheckpointTime;
    private DateTime lastSoftCheckpointTime;

    #region ResetStuff
    void OnEnable() {
        if (allEntries == null) {
            allEntries = new List<JournalEntry>();
        }
    }

    void Start() {
        ResetJournalEntries();
    }

    public void ClearJournalEntries() {
        allEntries = new List<JournalEntry>();
    }

    /// <summary>
    /// Stamps the hard checkpoint time as now and drops every objective entry, keeping journal-only
    /// entries; iterating from the end stops RemoveAt from skipping the element that shifts into
    /// the freed slot.
    /// </summary>
    public void ResetJournalEntries() {
        lastCheckpointTime = DateTime.Now;
        if (allEntries == null) {
            allEntries = new List<JournalEntry>();
        }
        for (int i = allEntries.Count - 1; i >= 0; i--) {
            if (allEntries[i].isObjective) {
                allEntries.RemoveAt(i);
            }
        }
    }
    #endregion

    void Update() {
        if (SetNewCheckPoint) {
            SetNewCheckPoint = false;
            NewCheckPoint();
        }
    }

    #region completeFail
    public void CompleteObjective(int objectiveId) {
        CompleteObjective(objectiveId, true);
    }

    /// <summary>
    /// Marks every entry with the matching id as complete, so duplicates are all updated, and an
    /// unknown id changes nothing. The popup and checkpoint steps below run only when the popup
    /// event has subscribers.
    /// </summary>
    public void CompleteObjective(int objectiveId, bool makeCheckpoint) {
        foreach (var entry in allEntries) {
            if (entry.objetiveId == objectiveId) {
                entry.objectiveComplete = true;
                if (newObjectivePopup != null) {
                    if (!string.IsNullOrEmpty(entry.objectivePopupText)) {
                        newObjectivePopup("Completed: " + entry.objectivePopupText, PopupType.objectiveComplete);
                    }
                    if (makeCheckpoint) {
                        if (!completeCheckpointing) {
                            StopCoroutine("AfterCheckpoint");
                        }
                        // Starting the coroutine by name lets StopCoroutine with the same string
                        // cancel it; 0.5 is the wait in seconds before the checkpoint is saved.
                        StartCoroutine("AfterCheckpoint", 0.5f);
                    }
                }
            }
        }
    }

    public void FailObjective(int objectiveId) {
        foreach (var entry in allEntries) {
            if (entry.objetiveId == objectiveId) {
                entry.objectiveFailed = true;
                if (newObjectivePopup != null) {
                    if (!string.IsNullOrEmpty(entry.objectivePopupText)) {
                        newObjectivePopup("Failed: " + entry.objectivePopupText, PopupType.objectiveFail);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Waits the given seconds, then asks SaveManager for a checkpoint with false as its argument,
    /// and finally clears the in-progress flag.
    /// </summary>
    IEnumerator AfterCheckpoint(float waitTime) {
        completeCheckpointing = true;
        yield return new WaitForSeconds(waitTime);
        Singleton<SaveManager>.instance.CreateCheckpoint(false);
        completeCheckpointing = false;
    }
    #endregion

    /// <summary>
    /// A hard checkpoint also moves the soft time, so a soft revert never removes entries older
    /// than the latest hard checkpoint.
    /// </summary>
    public void NewCheckPoint() {
        lastCheckpointTime = DateTime.Now;
        lastSoftCheckpointTime = DateTime.Now;
    }

    public void NewSoftCheckPoint() {
        lastSoftCheckpointTime = DateTime.Now;
    }

    #region Load/Save
    public JSONClass SaveMe() {
        JSONClass ret = new JSONClass();

        try {
            // The count is stored next to one JSON string per entry under JournalEntry_0,
            // JournalEntry_1 and so on; LoadMe relies on these key names. An entry that throws
            // while saving is logged and its key is left out.
            ret["JournalEntriesCount"] = allEntries.Count.ToString();
        }
        catch (Exception e) {
            Debug.LogError("<color=red>EXCEPTION ENCOUNTERED: in script " + this.GetType().ToString() + " on object " + gameObject.name + " while saving: " + e.Message + "</color>", gameObject);
        }
        for (int i = 0; i < allEntries.Count; i++) {
            try {
                ret["JournalEntry_" + i] = allEntries[i].SaveMe().ToString();
            }
            catch (Exception e) {
                Debug.LogError("<color=red>EXCEPTION ENCOUNTERED: in script " + this.GetType().ToString() + " on object " + gameObject.name + ", journal entry index " + i + " while saving: " + e.Message + "</color>", gameObject);
            }
        }

        return ret;
    }

    /// <summary>
    /// Replaces the whole list. A count that cannot be read falls back to zero. Each stored entry
    /// string is parsed back into a node and loaded, and an entry that throws is logged and
    /// skipped, so every later entry moves down one index.
    /// </summary>
    public void LoadMe(JSONNode loadedData) {

        allEntries = new List<JournalEntry>();

        int journalEntriesCount;
        try {
            journalEntriesCount = loadedData["JournalEntriesCount"].AsInt;
        }
        catch (Exception e) {
            Debug.LogError("<color=red>EXCEPTION ENCOUNTERED: in script " + this.GetType().ToString() + " on object " + gameObject.name + " while loading: " + e.Message + "</color>", gameObject);
            journalEntriesCount = 0;
        }
        for (int i = 0; i < journalEntriesCount; i++) {
            JSONNode entryData = JSONNode.Parse(loadedData["JournalEntry_" + i]);
            JournalEntry ent = new JournalEntry();
            try {
                ent.LoadMe(entryData);
                allEntries.Add(ent);
            }
            catch (Exception e) {
                Debug.LogError("<color=red>EXCEPTION ENCOUNTERED: in script " + this.GetType().ToString() + " on object " + gameObject.name + ", journal entry index " + i + " while loading: " + e.Message + "</color>", gameObject);
            }
        }
    }
    #endregion

    /// <summary>
    /// Removes entries created strictly after the last hard checkpoint: with the checkpoint at time
    /// T, an entry stamped two seconds before T stays and one stamped three seconds after T is
    /// removed.
    /// </summary>
    public void RevertToLastCheckPoint() {
        if (allEntries != null) {
            for (int i = allEntries.Count - 1; i >= 0; i--) {
                if (allEntries[i].createDate > lastCheckpointTime) {
                    allEntries.RemoveAt(i);
                }
            }
        }
    }

    public void RevertToLastSoftCheckPoint() {
        if (allEntries != null) {
            for (int i = allEntries.Count - 1; i >= 0; i--) {
                if (allEntries[i].createDate > lastSoftCheckpointTime) {
                    allEntries.RemoveAt(i);
                }
            }
        }
    }

    #region New Entries
    /// <summary>
    /// Journal-only shortcut: passing null objective text means the entry is never treated as an
    /// objective.
    /// </summary>
    public void NewEntry(string journalText, string objectivePopupText) {
        NewEntry(journalText, null, objectivePopupText, false);
    }

    public void NewEntry(string journalText, string objectiveText, string objectivePopupText) {
        NewEntry(journalText, objectiveText, objectivePopupText, true);
    }

    /// <summary>
    /// Null or empty journal and objective texts become empty strings and clear the matching
    /// has-flag; a null popup text becomes empty, which suppresses the popup.
    /// </summary>
    public void NewEntry(string journalText, string objectiveText, string objectivePopupText, bool saveOnComplete) {
        Debug.Log("New Journal Entry!\njournalText: " + journalText + "\nobjectiveText:" + objectiveText + "\nobjectivePopupText:" + objectivePopupText);
        if (allEntries == null) {
            allEntries = new List<JournalEntry>();
        }
        bool hasJournal = true;
        bool hasObjective = true;
        if (string.IsNullOrEmpty(journalText)) {
            hasJournal = false;
            journalText = "";
        }
        if (string.IsNullOrEmpty(objectiveText)) {
            hasObjective = false;
            objectiveText = "";
        }
        if (objectivePopupText == null) {
            objectivePopupText = "";
        }

        JournalEntry entry = new JournalEntry(hasJournal, hasObjective, journalText, objectiveText, objectivePopupText);
        // An objective whose id already exists is dropped without a popup, so issuing the same
        // objective again has no effect; entries without an objective are always added.
        if (!hasObjective || !ObjectiveExists(entry.objetiveId)) {
            allEntries.Add(entry);
            if (!string.IsNullOrEmpty(entry.objectivePopupText) && newObjectivePopup != null) {
                // Objective entries raise objectiveObtain and journal-only entries raise info.
                newObjectivePopup(entry.objectivePopupText, hasObjective ? PopupType.objectiveObtain : PopupType.info);
            }
        }
    }

    public void NewPopupText(string popupText) {
        if (!string.IsNullOrEmpty(popupText) && newObjectivePopup != null) {
            newObjectivePopup(popupText, PopupType.info);
        }
    }
    #endregion

    /// <summary>
    /// Scans the whole list with no early exit and returns true if any entry carries the id; an
    /// empty list gives false.
    /// </summary>
    public bool ObjectiveExists(int objectiveId) {
        bool exists = false;
        for (int i = allEntries.Count - 1; i >= 0; i--) {
            if (allEntries[i].objetiveId == objectiveId) {
                exists = true;
            }
        }
        return exists;
    }

    #region Get Details For UI
    /// <summary>
    /// Returns a new list, so callers can change it without touching allEntries, though the entry
    /// objects are shared. Walking backwards puts the most recently added entry first.
    /// </summary>
    public List<JournalEntry> GetJournalEntries() {
        if (allEntries == null) {
            allEntries = new List<JournalEntry>();
        }
        List<JournalEntry> journalEntries = new List<JournalEntry>();
        for (int i = allEntries.Count - 1; i >= 0; i--) {
            if (allEntries[i].isJournal) {
                journalEntries.Add(allEntries[i]);
            }
        }
        return journalEntries;
    }

    /// <summary>
    /// Same as GetJournalEntries but filtered on isObjective; an entry with both flags appears in
    /// both lists.
    /// </summary>
    public List<JournalEntry> GetObjectiveEntries() {
        if (allEntries == null) {
            allEntries = new List<JournalEntry>();
        }
        List<JournalEntry> objectiveEntries = new List<JournalEntry>();
        for (int i = allEntries.Count - 1; i >= 0; i--) {
            if (allEntries[i].isObjective) {
                objectiveEntries.Add(allEntries[i]);
            }
        }
        return objectiveEntries;
    }
    #endregion
}

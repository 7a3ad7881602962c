/*
 * Holds one journal or objective line: flags for journal, objective, optional, complete and
 * failed, three text fields and a creation time. Each text property falls back through the other
 * two fields in its own order, so an entry with only one text set shows that text everywhere. The
 * full constructor parses an objective string shaped as id|text|extra and asks ObjectiveManager
 * whether the objective is optional when that manager is initialised. SaveMe and LoadMe turn the
 * fields into JSON and back, with booleans stored as 1 and 0.
 */
using UnityEngine;
using System;

[Serializable]
public class JournalEntry
{
    /* define properties */

    //journal variables
    public bool m_isJournal;
    /// <summary>
    /// Read-only view of m_isJournal. The field itself is public and can be set directly.
    /// </summary>
    public bool isJournal
    {
        get { return m_isJournal; }
    }

    //objective variables
    public bool m_isObjective;
    public bool isObjective
    {
        get { return m_isObjective; }
    }

    public bool m_isOptional;
    public bool isOptional
    {
        get { return m_isOptional; }
    }

    /// <summary>
    /// Set by the constructor, true through the shorter constructor chain. SaveMe does not write
    /// it.
    /// </summary>
    public bool m_saveOnComplete;

    //text
    public string m_journalText;
    /// <summary>
    /// Order is journal, then objective, then popup text, then "". With no journal text and an
    /// objective text of "Find the den", it returns "Find the den".
    /// </summary>
    public string journalText
    {
        get
        {
            if (!string.IsNullOrEmpty(m_journalText)) return m_journalText;
            if (!string.IsNullOrEmpty(m_objectiveText)) return m_objectiveText;
            if (!string.IsNullOrEmpty(m_objectivePopupText)) return m_objectivePopupText;
            return "";
        }
    }

    //objective variables
    public int m_objectiveId;
    /// <summary>
    /// Read and write access to the objective id.
    /// </summary>
    public int objetiveId
    {
        get { return m_objectiveId; }
        set { m_objectiveId = value; }
    }

    public bool m_objectiveComplete = false;
    public bool objectiveComplete
    {
        get { return m_objectiveComplete; }
        set { m_objectiveComplete = value; }
    }

    public bool m_objectiveFailed = false;
    public bool objectiveFailed
    {
        get { return m_objectiveFailed; }
        set { m_objectiveFailed = value; }
    }

    //text
    public string m_objectiveText;
    /// <summary>
    /// Order is objective, then popup, then journal text, then "".
    /// </summary>
    public string objectiveText
    {
        get
        {
            if (!string.IsNullOrEmpty(m_objectiveText)) return m_objectiveText;
            if (!string.IsNullOrEmpty(m_objectivePopupText)) return m_objectivePopupText;
            if (!string.IsNullOrEmpty(m_journalText)) return m_journalText;
            return "";
        }
    }

    public string m_objectivePopupText;
    /// <summary>
    /// Order is popup, then objective, then journal text, then "".
    /// </summary>
    public string objectivePopupText
    {
        get
        {
            if (!string.IsNullOrEmpty(m_objectivePopupText)) return m_objectivePopupText;
            if (!string.IsNullOrEmpty(m_objectiveText)) return m_objectiveText;
            if (!string.IsNullOrEmpty(m_journalText)) return m_journalText;
            return "";
        }
    }

    //miscellaneous variables
    public DateTime m_createDate;
    /// <summary>
    /// Set to DateTime.Now in the constructor and not saved, so a loaded entry keeps the time it
    /// was constructed.
    /// </summary>
    public DateTime createDate
    {
        get { return m_createDate; }
    }
    /* define accessors */
    /* ^^^^^ END OF ACCESSORS  ^^^^^ */

    /* public variables */
    /* ^^^^^ END OF VARIABLES  ^^^^^ */

    /* private variables */
    /* __oo__ END OF DEFINITIONS __oo__ */

    /* constructors */
    public JournalEntry()
        : this(false, false, "", "", "")
    {
    }

    /// <summary>
    /// Builds an entry with both the journal and objective flags false.
    /// </summary>
    public JournalEntry(string newJournalText, string newObjectiveText)
        : this(false, false, newJournalText, newObjectiveText, "")
    {
    }

    public JournalEntry(string newJournalText, string newObjectiveText, string newObjectivePopupText)
        : this(false, false, newJournalText, newObjectiveText, newObjectivePopupText)
    {
    }

    public JournalEntry(bool newIsJournal, bool newIsObjective, string newJournalText, string newObjectiveText)
        : this(newIsJournal, newIsObjective, newJournalText, newObjectiveText, "")
    {
    }

    /// <summary>
    /// Uses true for save-on-complete.
    /// </summary>
    public JournalEntry(bool newIsJournal, bool newIsObjective, string newJournalText, string newObjectiveText, string newObjectivePopupText)
        : this(newIsJournal, newIsObjective, newJournalText, newObjectiveText, newObjectivePopupText, true)
    {
    }

    /// <summary>
    /// newObjectiveText is split on '|'. Example: "12|Find water" gives id 12 and objective text
    /// "Find water". "12|Find water|x" also marks the entry optional.
    /// </summary>
    public JournalEntry(bool newIsJournal, bool newIsObjective, string newJournalText, string newObjectiveText, string newObjectivePopupText, bool newSaveOnComplete)
    {
        m_isJournal = newIsJournal;
        m_isObjective = newIsObjective;
        m_journalText = newJournalText;
        if (newObjectiveText != "")
        {
            string[] splitText = newObjectiveText.Split('|');
            // If the first segment is not a number, TryParse leaves the id at 0.
            Int32.TryParse(splitText[0], out m_objectiveId);
            // The lookup runs only when the manager is initialised. Otherwise optional stays false
            // unless a third segment is given.
            if (Singleton<ObjectiveManager>.instance_Initialised)
            {
                Objective tempObjective = Singleton<ObjectiveManager>.instance.GetObjectiveById(m_objectiveId);
                if (tempObjective != null)
                {
                    m_isOptional = tempObjective.optional;
                }
            }
            if (splitText.Length > 1)
            {
                m_objectiveText = splitText[1];
            }
            // Any third segment sets optional to true, overriding the manager's value.
            if (splitText.Length > 2)
                m_isOptional = true;
        }
        if (newObjectivePopupText != "")
        {
            string[] splitText = newObjectivePopupText.Split('|');
            // Only the first segment of the popup text is kept, and it is trimmed. The objective
            // text is not trimmed.
            m_objectivePopupText = splitText[0].Trim();
        }
        m_createDate = DateTime.Now;

        m_saveOnComplete = newSaveOnComplete;
    }

    /* ^^^^^ END OF CONSTRUCTORS ^^^^^ */


    /* public functions */

    // --------------==============< SaveMe >==============--------------
    // Saves the current object's state into a JSON node and returns that
    // node.
    public virtual CMSimpleJSON.JSONClass SaveMe()
    {
        // Booleans are written as "1" or "0" and the id is always written. Texts that are null are
        // left out, and createDate and m_saveOnComplete are not written.
        CMSimpleJSON.JSONClass nodeOut = new CMSimpleJSON.JSONClass();

        // Save all of the class's variables
        try
        {
            if (m_isJournal)
            {
                nodeOut["m_isJournal"] = "1";
            }
            else
            {
                nodeOut["m_isJournal"] = "0";
            }
            if (m_isObjective)
            {
                nodeOut["m_isObjective"] = "1";
            }
            else
            {
                nodeOut["m_isObjective"] = "0";
            }
            if (m_isOptional)
            {
                nodeOut["m_isOptional"] = "1";
            }
            else
            {
                nodeOut["m_isOptional"] = "0";
            }
            if (m_objectiveComplete)
            {
                nodeOut["m_objectiveComplete"] = "1";
            }
            else
            {
                nodeOut["m_objectiveComplete"] = "0";
            }
            if (m_objectiveFailed)
            {
                nodeOut["m_objectiveFailed"] = "1";
            }
            else
            {
                nodeOut["m_objectiveFailed"] = "0";
            }
            if (m_journalText != null)
                nodeOut["m_journalText"] = m_journalText;
            nodeOut["m_objectiveId"] = m_objectiveId.ToString();
            if (m_objectiveText != null)
                nodeOut["m_objectiveText"] = m_objectiveText;
            if (m_objectivePopupText != null)
                nodeOut["m_objectivePopupText"] = m_objectivePopupText;

            if (nodeOut != null)
            {
                nodeOut.ToString();
            }
            else
            {
                // Declare a new JSONClass, set it to nodeOut, and return it.
                nodeOut = new CMSimpleJSON.JSONClass();
            }
        }
        catch (Exception e)
        {
            // An exception is likely due to the state of this object
            // is incompatible with the type that we are converting
            // it into, or something within it is considered not
            // existing. Or the object's variables are unable to be
            // converted to strings.
            throw e;
        }

        return nodeOut;
    }

    // -------------==============< LoadMe >==============-------------
    // Loads the current object's state from the given JSON node.
    public void LoadMe(CMSimpleJSON.JSONNode loadedData)
    {
        try
        {
            // Any stored value other than 1 is read as false.
            if (loadedData["m_isJournal"].AsInt == 1)
                m_isJournal = true;
            else
                m_isJournal = false;
            if (loadedData["m_isObjective"].AsInt == 1)
                m_isObjective = true;
            else
                m_isObjective = false;
            if (loadedData["m_isOptional"].AsInt == 1)
                m_isOptional = true;
            else
                m_isOptional = false;
            if (loadedData["m_objectiveComplete"].AsInt == 1)
                m_objectiveComplete = true;
            else
                m_objectiveComplete = false;
            if (loadedData["m_objectiveFailed"].AsInt == 1)
                m_objectiveFailed = true;
            else
                m_objectiveFailed = false;
            m_objectiveId = loadedData["m_objectiveId"].AsInt;
            m_journalText = loadedData["m_journalText"];
            m_objectiveText = loadedData["m_objectiveText"];
            m_objectivePopupText = loadedData["m_objectivePopupText"];
        }
        catch (Exception e)
        {
            // An exception is likely due to the given node not being
            // compatible with the current object, or something
            // within it is considered not
            // existing. Or the object's variables are unable to be
            // converted to strings.
            m_isJournal = false;
            // On failure, the fields are reset with an id of -1 and null texts, and the exception
            // is rethrown so the caller sees it.
            m_isObjective = false;
            m_objectiveComplete = false;
            m_objectiveFailed = false;
            m_objectiveId = -1;
            m_journalText = null;
            m_objectiveText = null;
            m_objectivePopupText = null;

            throw e;
        }
    }
    /* ^^^^^ END OF FUNCTIONS  ^^^^^ */

    /* protected functions */
    /* ^^^^^ END OF FUNCTIONS  ^^^^^ */

    /* private functions */
    /* ^^^^^ END OF FUNCTIONS  ^^^^^ */
}

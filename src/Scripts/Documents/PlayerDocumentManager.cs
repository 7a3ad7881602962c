/*
 * Keeps two lists: the documents collected so far, saved and restored through SaveMe and LoadMe,
 * and the documents the current level registers, cleared on every active-scene change. Documents
 * are matched by kind, title and image rather than by object, so saved copies line up with the
 * level's assets. Collecting adds plain documents as they are and mail as copies. The list
 * properties and counters filter the collected list by kind, and documentsLoaded turns true once
 * LoadMe runs, ClearDocuments runs or Start finds no persistent save.
 */
using System;
using System.Collections.Generic;
using CMSimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;

// Keeps the documents and mail the player has collected (saved with the persistent data) and the ones placed in the current level, and counts them.
public class PlayerDocumentManager : Singleton<PlayerDocumentManager>
{
    public bool logDebug;

    [SerializeField] private List<DocumentObj> collectedDocuments = new List<DocumentObj>();
    /// <summary>
    /// Refilled by RegisterDocument in each scene; the in-level counts read only this list.
    /// </summary>
    [SerializeField] private List<DocumentObj> documentsInLevel = new List<DocumentObj>();

    private bool _documentsLoaded = false;
    public bool documentsLoaded { get { return _documentsLoaded; } }

    /// <summary>
    /// A new list on each read, but it holds the stored MailObj objects, so changing one (as
    /// MarkMailAsDelivered does) changes the collection.
    /// </summary>
    public List<MailObj> mailItems
    {
        get
        {
            List<MailObj> items = new List<MailObj>();
            foreach (DocumentObj doc in collectedDocuments)
            {
                if (doc is MailObj mail)
                {
                    items.Add(mail);
                }
            }
            return items;
        }
    }

    // The lore tab lists lore, riddles and memoirs.
    public List<DocumentObj> loreItems
    {
        get { return CollectedOfKind(t => t == DocumentType.Lore || t == DocumentType.Riddle || t == DocumentType.Memoir); }
    }

    public List<DocumentObj> recipeItems
    {
        get { return CollectedOfKind(t => t == DocumentType.Recipe); }
    }

    public List<DocumentObj> allDocumentItems
    {
        // A copy of the list: adding to or removing from it leaves the collection as it was.
        get { return new List<DocumentObj>(collectedDocuments); }
    }

    private void OnEnable()
    {
        SceneManager.activeSceneChanged += SceneManager_activeSceneChanged;
    }

    private void OnDisable()
    {
        SceneManager.activeSceneChanged -= SceneManager_activeSceneChanged;
    }

    private void Start()
    {
        // With no persistent save the SaveManager never calls LoadMe, so there is nothing to wait for.
        if (!PlayerPrefs.HasKey(SaveManager.persistentSaveKey))
        {
            // Otherwise documentsLoaded stays false until LoadMe runs.
            _documentsLoaded = true;
        }
    }

    private void SceneManager_activeSceneChanged(Scene oldScene, Scene newScene)
    {
        // In-level counts restart with the new scene; collected documents stay.
        documentsInLevel.Clear();
    }

    #region Registering and Collecting

    public void RegisterDocument(DocumentObj document)
    {
        // Two assets with the same kind, title and image register only once.
        if (document != null && IndexOf(documentsInLevel, document) < 0)
        {
            documentsInLevel.Add(document);
        }
    }

    public bool IsDocumentCollected(DocumentObj document)
    {
        return IndexOf(collectedDocuments, document) >= 0;
    }

    public void FoundDocument(DocumentObj document, bool showCollectionPopup)
    {
        if (logDebug)
        {
            Debug.Log("PlayerDocumentManager.FoundDocument(" + document.PrintMe() + ")", this);
        }

        if (!IsDocumentCollected(document))
        {
            // Plain documents are stored as the object passed in.
            collectedDocuments.Add(document);
        }

        // The popup shows on every call that asks for it, even for a document collected before.
        if (showCollectionPopup && Singleton<JournalManager>.instance_Initialised)
        {
            Singleton<JournalManager>.instance.NewPopupText("Document found: " + document.title);
        }
    }

    // Mail is kept as a copy, since its delivered state changes.
    public void FoundMail(MailObj mail)
    {
        if (logDebug)
        {
            Debug.Log("PlayerDocumentManager.FoundMail(" + mail.PrintMe() + ")", this);
        }

        // Unlike FoundDocument, the popup shows only on the first collection.
        if (!IsDocumentCollected(mail))
        {
            collectedDocuments.Add(new MailObj(mail));

            if (Singleton<JournalManager>.instance_Initialised)
            {
                Singleton<JournalManager>.instance.NewPopupText("Mail collected: " + mail.title);
            }
        }
    }

    public void MarkMailAsDelivered(DeliveryDest destination)
    {
        // Every collected mail for that destination is marked, whether it was delivered before or
        // not.
        foreach (MailObj mail in mailItems)
        {
            if (mail.deliveryDestination == destination)
            {
                mail.hasBeenDelivered = true;
            }
        }
    }

    [ContextMenu("Collect All Documents In Level")]
    public void CollectAllDocumentsInLevel()
    {
        foreach (DocumentObj document in documentsInLevel)
        {
            // Mail keeps its own copying and popup; other documents are collected without a popup.
            if (document is MailObj mail)
            {
                FoundMail(mail);
            }
            else
            {
                FoundDocument(document, false);
            }
        }
    }

    [ContextMenu("Clear Documents")]
    public void ClearDocuments()
    {
        collectedDocuments.Clear();
        // An empty collection counts as loaded.
        _documentsLoaded = true;
    }

    #endregion

    #region Counts

    // "Documents" are the lore, riddles and memoirs; mail and recipes are counted apart.
    private static bool IsCountedDocument(DocumentType type)
    {
        return type == DocumentType.Lore || type == DocumentType.Riddle || type == DocumentType.Memoir;
    }

    /// <summary>
    /// A level with 2 lore, 1 riddle and 1 mail, of which the player holds 1 lore, gives 3 in the
    /// level and 1 collected.
    /// </summary>
    public int NumDocumentsInLevel() { return CountInLevel(IsCountedDocument, false); }
    public int NumDocumentsCollectedInLevel() { return CountInLevel(IsCountedDocument, true); }
    public int NumDocumentsCollectedInGame() { return CountCollected(IsCountedDocument); }

    public int NumLoreInLevel() { return CountInLevel(t => t == DocumentType.Lore, false); }
    public int NumLoreCollectedInLevel() { return CountInLevel(t => t == DocumentType.Lore, true); }
    public int NumLoreCollectedInGame() { return CountCollected(t => t == DocumentType.Lore); }

    public int NumRiddlesInLevel() { return CountInLevel(t => t == DocumentType.Riddle, false); }
    public int NumRiddlesCollectedInLevel() { return CountInLevel(t => t == DocumentType.Riddle, true); }
    public int NumRiddlesCollectedInGame() { return CountCollected(t => t == DocumentType.Riddle); }

    public int NumMemoirsInLevel() { return CountInLevel(t => t == DocumentType.Memoir, false); }
    public int NumMemoirsCollectedInLevel() { return CountInLevel(t => t == DocumentType.Memoir, true); }
    public int NumMemoirsCollectedInGame() { return CountCollected(t => t == DocumentType.Memoir); }

    private int CountInLevel(Predicate<DocumentType> kind, bool collectedOnly)
    {
        int count = 0;
        foreach (DocumentObj document in documentsInLevel)
        {
            // IsDocumentCollected runs only when collectedOnly is set.
            if (kind(document.documentType) && (!collectedOnly || IsDocumentCollected(document)))
            {
                count++;
            }
        }
        return count;
    }

    private int CountCollected(Predicate<DocumentType> kind)
    {
        return CollectedOfKind(kind).Count;
    }

    private List<DocumentObj> CollectedOfKind(Predicate<DocumentType> kind)
    {
        // FindAll returns a new list, so callers get a filtered copy.
        return collectedDocuments.FindAll(d => kind(d.documentType));
    }

    // Documents are the same when their kind, title and image are: saved copies compare with the level's originals.
    private static int IndexOf(List<DocumentObj> list, DocumentObj document)
    {
        // A document rebuilt from JSON is a new object, yet it matches the level asset with the
        // same three fields.
        return list.FindIndex(d => d.documentType == document.documentType && d.title == document.title && d.documentImage == document.documentImage);
    }

    #endregion

    #region Save and Load

    public JSONClass SaveMe()
    {
        JSONClass classToSave = new JSONClass();

        try
        {
            // Layout: documents_Count, then documents_0 to documents_(Count-1), each holding one
            // document's JSON stored as a string.
            classToSave["documents_Count"] = collectedDocuments.Count.ToString();
            for (int i = 0; i < collectedDocuments.Count; i++)
            {
                classToSave["documents_" + i.ToString()] = collectedDocuments[i].SaveMe().ToString();
            }
        }
        catch (Exception e)
        {
            Debug.LogError("<color=red>EXCEPTION ENCOUNTERED: in script " + GetType() + " on object " + name + " while saving: " + e + "</color>", gameObject);
        }

        // After an exception, the entries written so far are still returned.
        return classToSave;
    }

    public void LoadMe(JSONNode loadedData)
    {
        try
        {
            // Cleared first, so a load replaces the collection instead of adding to it.
            collectedDocuments.Clear();

            int count = loadedData["documents_Count"].AsInt;
            // Each entry was saved as text, so it is parsed again here.
            for (int i = 0; i < count; i++)
            {
                // Mail is told apart by the fields that only MailObj saves.
                JSONNode documentData = JSONNode.Parse(loadedData["documents_" + i.ToString()]);
                if (documentData["deliveryDestination"] != null)
                {
                    collectedDocuments.Add(new MailObj(documentData));
                }
                else
                {
                    collectedDocuments.Add(new DocumentObj(documentData));
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError("<color=red>EXCEPTION ENCOUNTERED: in script " + GetType() + " on object " + name + " while loading: " + e + "</color>", gameObject);
        }

        // Set even after an exception, so it marks the load as over, not as successful.
        _documentsLoaded = true;
    }

    #endregion
}

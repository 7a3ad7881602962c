/*
 * Builds and refreshes a scrollable list of document entries for one DocumentType whenever the
 * panel is enabled or ResetEntities is called, and shows a chosen document's image over it.
 * LoadMyEntities picks one of three coroutines by type. Each coroutine hides the group through its
 * CanvasGroup alpha, destroys the old children of entryHolder in batches, creates one entry per
 * item from PlayerDocumentManager, links it back to this manager and the scroll helper, then shows
 * the group again. The resetingEntities flag blocks a second rebuild while one is running. Entries
 * call ShowDocument, which saves the current selection, and HideDocument restores it; both keep
 * NotebookManager.documentShowing in step.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class DocumentUIManager : MonoBehaviour
{
    /// <summary>
    /// Chooses the list that is built: Mail, Lore, Riddle, Memoir and Recipe give one entry per
    /// item in entryHolder, and All gives a grid of icon rows.
    /// </summary>
    public DocumentType myType;

    /// <summary>
    /// Prefab instantiated once per item. It must carry the component the chosen coroutine looks
    /// for: MailEntryUI in a child for mail, DocumentEntryUI on the root for single types,
    /// DocumentEntryIconUI on the root for All.
    /// </summary>
    public GameObject textDisplay;
    /// <summary>
    /// Row prefab for the All grid; one is created for every four entries.
    /// </summary>
    public GameObject horizontalLayout;

    /// <summary>
    /// Parent of all generated entries or rows; its anchoredPosition is set to zero so the list
    /// starts scrolled to the top.
    /// </summary>
    public RectTransform entryHolder;
    /// <summary>
    /// Set to alpha 0 while a rebuild runs and back to 1 at the end, so the half-built list is
    /// never visible.
    /// </summary>
    public CanvasGroup entitiyGroupCanvas;

    /// <summary>
    /// True while a load coroutine runs. LoadMyEntities ignores calls while it is set, so a reset
    /// requested during a rebuild is dropped, not queued.
    /// </summary>
    public bool resetingEntities = false;

    public GameObject documentImageHolder;
    public Image documentImage;

    /// <summary>
    /// Passed to every entry's SelectableDynamicScrollviewElement.
    /// </summary>
    public ScrollToDynamicElement mySTDE;
    /// <summary>
    /// First selectable icon in the All grid, kept so UnselectFirst can clear its selection once.
    /// </summary>
    DocumentEntryIconUI firstEntry;

    /// <summary>
    /// Entry that was selected when ShowDocument opened an image, so HideDocument can return focus
    /// to it.
    /// </summary>
    Selectable lastSelectedDocumentEntry;
    void OnEnable()
    {
        // Rebuilds every time the panel becomes active, so documents found since the last visit
        // appear.
        LoadMyEntities();
    }

    public void ResetEntities()
    {
        LoadMyEntities();
    }

    public void OnDisable()
    {
        // StopAllCoroutines can end a rebuild before it clears resetingEntities, so the flag is
        // reset here to let the next OnEnable rebuild. If a rebuild is cut off this way, the alpha
        // can stay at 0 until that next rebuild.
        StopAllCoroutines();
        resetingEntities = false;
    }

    void LoadMyEntities()
    {
        if(!resetingEntities)
        {
            // Mail has its own coroutine. The four single-document types share LoadDocumentItems,
            // which picks the source list from myType. Any other value builds nothing and leaves
            // the flag clear.
            switch (myType)
            {
                case DocumentType.Mail:
                    StartCoroutine("LoadMailItems");
                    break;
                case DocumentType.Lore:
                    StartCoroutine("LoadDocumentItems");
                    break;
                case DocumentType.Riddle:
                    StartCoroutine("LoadDocumentItems");
                    break;
                case DocumentType.Memoir:
                    StartCoroutine("LoadDocumentItems");
                    break;
                case DocumentType.Recipe:
                    StartCoroutine("LoadDocumentItems");
                    break;
                case DocumentType.All:
                    StartCoroutine(LoadAllDocuments());
                    break;
                default:
                    break;
            }
        }
    }


    IEnumerator LoadMailItems()
    {
        resetingEntities = true;

        yield return new WaitForEndOfFrame();

        entitiyGroupCanvas.alpha = 0;

        yield return new WaitForEndOfFrame();


        // Destroys children from last to first and yields whenever the index is a multiple of 20.
        // For example, 45 children yield after indices 40, 20 and 0, which spreads the work over
        // frames.
        for (int i = entryHolder.transform.childCount - 1; i >= 0; i--)
        {
            GameObject.Destroy(entryHolder.transform.GetChild(i).gameObject);

            if(i % 20 == 0)
                yield return new WaitForEndOfFrame();
        }

        entryHolder.anchoredPosition = Vector2.zero;

        List<MailObj> mails = null;

        // Only the Mail type reads mailItems. For any other type mails stays null and no entries
        // are created.
        if (myType == DocumentType.Mail)
        {
            mails = PlayerDocumentManager.instance.mailItems;
        }

        if (mails != null && textDisplay != null)
        {

            bool gotFirst = true;

            // Counts down from the end, so the last mail in the list is placed first, at the top.
            for (int i = mails.Count - 1; i >= 0; i--)
            {
                GameObject created = Instantiate(textDisplay);
                MailEntryUI display = (MailEntryUI)created.GetComponentInChildren(typeof(MailEntryUI));
                // Underscores in the destination's enum name are shown as spaces.
                display.to.text = $"To: {mails[i].to} C/O {mails[i].deliveryDestination.ToString().Replace('_',' ')}";
                display.from.text = $"From: {mails[i].from}";
                display.title.text = mails[i].title;
                display.delivered.gameObject.SetActive(mails[i].hasBeenDelivered);

                display.myMail = mails[i];
                display.myManager = this;

                created.transform.position = Vector3.zero;
                created.transform.SetParent(entryHolder.transform);
                created.transform.localScale = Vector3.one;

                // Selects the first entry created, which is the last mail in the list. This gives
                // controller navigation a starting point.
                if(gotFirst && display.mySelectable != null)
                {
                    display.mySelectable.Select();
                    gotFirst = false;
                }

                if(display.mySDSE != null)
                {
                    display.mySDSE.myScrollToDynamicElement = mySTDE;
                }

                // Counting down, i = 0 always hits this test, so the loop always ends on a yield.
                // Resetting anchoredPosition before each yield keeps the view at the top while
                // content grows.
                if (i % 20 == 0)
                {
                    entryHolder.anchoredPosition = Vector2.zero;
                    yield return new WaitForEndOfFrame();
                }

            }
        }

        // These final frame waits let the layout settle before the group is shown and the flag is
        // cleared.
        yield return new WaitForEndOfFrame();

        entryHolder.anchoredPosition = Vector2.zero;
        entitiyGroupCanvas.alpha = 1;

        yield return new WaitForEndOfFrame();


        resetingEntities = false;
    }

    IEnumerator LoadDocumentItems()
    {
        resetingEntities = true;

        yield return new WaitForEndOfFrame();

        entitiyGroupCanvas.alpha = 0;

        yield return new WaitForEndOfFrame();


        for (int i = entryHolder.transform.childCount - 1; i >= 0; i--)
        {
            GameObject.Destroy(entryHolder.transform.GetChild(i).gameObject);

            if (i % 20 == 0)
                yield return new WaitForEndOfFrame();
        }

        entryHolder.anchoredPosition = Vector2.zero;

        List<DocumentObj> entitys = null;

        // Lore, Riddle and Memoir all read loreItems, and Recipe reads recipeItems.
        if (myType == DocumentType.Lore || myType == DocumentType.Riddle || myType == DocumentType.Memoir)
        {
            entitys = PlayerDocumentManager.instance.loreItems;
        }
        else if (myType == DocumentType.Recipe)
        {
            entitys = PlayerDocumentManager.instance.recipeItems;
        }

        if (entitys != null && textDisplay != null)
        {

            bool gotFirst = true;

            for (int i = entitys.Count - 1; i >= 0; i--)
            {
                GameObject created = Instantiate(textDisplay);
                // Unlike the mail component, this one must be on the prefab's root.
                DocumentEntryUI display = created.GetComponent<DocumentEntryUI>();
                display.title.text = entitys[i].title;

                display.myDocument = entitys[i];
                display.myManager = this;

                created.transform.position = Vector3.zero;
                created.transform.SetParent(entryHolder.transform);
                created.transform.localScale = Vector3.one;

                if (gotFirst && display.mySelectable != null)
                {
                    display.mySelectable.Select();
                    gotFirst = false;
                }


                if (display.mySDSE != null)
                {
                    display.mySDSE.myScrollToDynamicElement = mySTDE;
                }

                if (i % 20 == 0)
                {
                    entryHolder.anchoredPosition = Vector2.zero;
                    yield return new WaitForEndOfFrame();
                }

            }
        }

        yield return new WaitForEndOfFrame();

        entryHolder.anchoredPosition = Vector2.zero;
        entitiyGroupCanvas.alpha = 1;

        yield return new WaitForEndOfFrame();


        resetingEntities = false;
    }

    IEnumerator LoadAllDocuments()
    {
        resetingEntities = true;

        yield return new WaitForEndOfFrame();

        entitiyGroupCanvas.alpha = 0;

        yield return new WaitForEndOfFrame();


        for (int i = entryHolder.transform.childCount - 1; i >= 0; i--)
        {
            GameObject.Destroy(entryHolder.transform.GetChild(i).gameObject);

            if (i % 20 == 0)
                yield return new WaitForEndOfFrame();
        }

        entryHolder.anchoredPosition = Vector2.zero;

        // Reads allDocumentItems whatever myType is, and walks it forward from index 0.
        List<DocumentObj> entitys = PlayerDocumentManager.instance.allDocumentItems;

        if (entitys != null && textDisplay != null)
        {
            // Cleared so the first selectable icon of this rebuild becomes firstEntry.
            firstEntry = null;
            GameObject row = null;

            for (int i = 0; i < entitys.Count; i++)
            {
                // Starts a new row at indices 0, 4, 8 and so on. For example, 10 items give rows
                // of 4, 4 and 2.
                if(i % 4 == 0)
                {
                    row = Instantiate(horizontalLayout);
                    row.transform.SetParent(entryHolder.transform);
                    row.transform.localScale = Vector3.one;
                }

                GameObject created = Instantiate(textDisplay);
                DocumentEntryIconUI display = created.GetComponent<DocumentEntryIconUI>();
                display.title.text = entitys[i].title;

                display.myDocument = entitys[i];
                display.myManager = this;
                display.SetSprite();

                created.transform.SetParent(row.transform);
                created.transform.localScale = Vector3.one;

                if (firstEntry == null && display.mySelectable != null)
                {
                    display.mySelectable.Select();
                    firstEntry = display;
                }


                if (display.mySDSE != null)
                {
                    display.mySDSE.myScrollToDynamicElement = mySTDE;
                }

                // Because this loop counts up, the yield comes after the first entry of each batch
                // of 20 (indices 0, 20, 40).
                if (i % 20 == 0)
                {
                    entryHolder.anchoredPosition = Vector2.zero;
                    yield return new WaitForEndOfFrame();
                }

            }
        }

        yield return new WaitForEndOfFrame();

        entryHolder.anchoredPosition = Vector2.zero;
        entitiyGroupCanvas.alpha = 1;

        yield return new WaitForEndOfFrame();


        resetingEntities = false;
    }


    /// <summary>
    /// Opens an image only when none is already showing. It stores and clears the current
    /// selection, so nothing stays selected while the image is open.
    /// </summary>
    public void ShowDocument(DocumentType docType, string showDocumentImage)
    {
        if (!NotebookManager.instance.documentShowing)
        {
            if(EventSystem.current != null)
            {
                if(EventSystem.current.currentSelectedGameObject != null)
                    lastSelectedDocumentEntry = EventSystem.current.currentSelectedGameObject.GetComponent(typeof(Selectable)) as Selectable;
                EventSystem.current.SetSelectedGameObject(null);
            }

            // The sprite path uses the enum's numeric value. For example, a docType of value 2
            // with image name "Letter" loads "Documents/2/Images/Letter" from Resources.
            Sprite temp = Resources.Load<Sprite>("Documents/" + ((int)docType).ToString() + "/Images/" + showDocumentImage);
            documentImage.sprite = temp;
            // Opaque white shows the sprite untinted.
            documentImage.color = new Color(1f, 1f, 1f, 1);

            documentImageHolder.SetActive(true);
            NotebookManager.instance.documentShowing = true;
        }
    }

    public void HideDocument()
    {
        // Also runs when NotebookManager's instance is not initialised; in that case its
        // documentShowing flag is left alone.
        if (NotebookManager.instance_Initialised == false || NotebookManager.instance.documentShowing)
        {
            documentImageHolder.SetActive(false);
            
            if (NotebookManager.instance_Initialised)
            {
                NotebookManager.instance.documentShowing = false;
            }

            // Gives focus back to the entry saved by ShowDocument. If there is none, it falls back
            // to the first direct child of entryHolder that has a DocumentEntryUI.
            if (lastSelectedDocumentEntry != null)
            {
                lastSelectedDocumentEntry.Select();
            }
            else
            {
                for (int i = 0; i < entryHolder.transform.childCount; i++)
                {
                    DocumentEntryUI display = (DocumentEntryUI)entryHolder.transform.GetChild(i).GetComponent(typeof(DocumentEntryUI));
                    if (display != null)
                    {
                        display.mySelectable.Select();
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// After one call firstEntry is null, so later calls do nothing until the next All rebuild sets
    /// it again.
    /// </summary>
    public void UnselectFirst(BaseEventData data)
    {
        if(firstEntry != null)
        {
            firstEntry.UnselectMe(data);
            firstEntry = null;
        }
    }
}

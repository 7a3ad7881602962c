/*
 * Rebuilds a scrolling list of journal or objective entries from JournalManager whenever the
 * object is enabled or ResetEntities is called. The work runs as a coroutine that hides the group,
 * destroys the old rows, creates new ones and yields every 20 rows to spread the cost over frames,
 * then sets the scrollbar and shows the group again. resettingEntities stops a second rebuild from
 * starting while one runs. OnDisable clears it, because stopping the coroutine partway would
 * otherwise leave it set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class JournalGUIManager : MonoBehaviour {
    /* define properties */
    public enum DisplayType { Journal, Objective }
    /* ^^^^^ END OF PROPERTIES ^^^^^ */

    /* define accessors */
    /* ^^^^^ END OF ACCESSORS  ^^^^^ */

    /* public variables */
    public DisplayType myType;
    /// <summary>
    /// Prefab for one row. In objective mode it needs an Image at child 0 of child 0 and a TMP_Text
    /// at child 1.
    /// </summary>
    public GameObject textDisplay;
    public GameObject entryHolder;
    public CanvasGroup entitiyGroupCanvas;
    public Scrollbar myScrollbar;
    public Sprite mainObjectiveSprite;
    public Sprite optionalObjectiveSprite;
    /* ^^^^^ END OF VARIABLES  ^^^^^ */

    /* private variables */
    public bool resettingEntities;
    /* __oo__ END OF DEFINITIONS __oo__ */

    private void OnEnable()
    {
        if (!resettingEntities)
        {
            // Skipped while a rebuild is already running.
            StartCoroutine("LoadEntities");
        }
    }

    public void ResetEntities()
    {
        if (!resettingEntities)
        {
            StartCoroutine("LoadEntities");
        }
    }

    public void OnDisable()
    {
        // If a rebuild is stopped partway, the flag and the zero alpha stay behind. Clearing the
        // flag lets the next OnEnable rebuild run, and that rebuild restores the alpha.
        StopAllCoroutines();
        resettingEntities = false;
    }

    /* public functions */

    /* protected functions */

    /* private functions */
    private IEnumerator LoadEntities()
    {
        resettingEntities = true;

        // Hides the half-built list until the end of the rebuild.
        entitiyGroupCanvas.alpha = 0f;

        int tempCount = entryHolder.transform.childCount;
        // Children are removed from last to first, with a yield whenever i is a multiple of 20.
        // For 45 children, the yields come at i = 40, 20 and 0.
        for (int i = tempCount - 1; i >= 0; i--)
        {
            Destroy(entryHolder.transform.GetChild(i).gameObject);
            if (i % 20 == 0)
                yield return new WaitForEndOfFrame();
        }

        // One more frame so the deferred destroys finish before the new rows are added.
        yield return new WaitForEndOfFrame();

        List<JournalEntry> entities;
        if (myType == DisplayType.Journal)
        {
            entities = Singleton<JournalManager>.instance.GetJournalEntries();
        }
        else
        {
            entities = Singleton<JournalManager>.instance.GetObjectiveEntries();
        }
        if (textDisplay != null)
        {
            TMP_Text tempText = null;
            Image tempImage = null;
            // When textDisplay is null, no rows are created, but the scrollbar and alpha steps
            // still run.
            for (int i = 0; i < entities.Count; i++)
            {
                GameObject tempGO = Instantiate(textDisplay);
                if (myType == DisplayType.Journal)
                {
                    tempText = tempGO.GetComponent<TMP_Text>();
                    if (tempText != null)
                    {
                        tempText.text = entities[i].journalText;
                    }
                }
                else
                {
                    tempImage = tempGO.transform.GetChild(0).GetChild(0).GetComponent<Image>();
                    tempText = tempGO.transform.GetChild(1).GetComponent<TMP_Text>();
                    string newTempText = entities[i].objectiveText;
                    // Complete is checked before failed. Both clear the icon with a null sprite
                    // and a transparent colour, and set italic strikethrough text. Open optional
                    // objectives get optionalObjectiveSprite, and open main objectives keep the
                    // prefab's sprite.
                    if (entities[i].objectiveComplete)
                    {
                        newTempText = "Completed: " + newTempText;
                        if (tempImage != null)
                        {
                            tempImage.sprite = null;
                            tempImage.color = new Color(0f, 0f, 0f, 0f);
                        }
                        tempText.fontStyle = FontStyles.Italic | FontStyles.Strikethrough;
                    }
                    else if (entities[i].objectiveFailed)
                    {
                        newTempText = "Failed: " + newTempText;
                        if (tempImage != null)
                        {
                            tempImage.sprite = null;
                            tempImage.color = new Color(0f, 0f, 0f, 0f);
                        }
                        tempText.fontStyle = FontStyles.Italic | FontStyles.Strikethrough;
                    }
                    else if (entities[i].isOptional && tempImage != null)
                    {
                        tempImage.sprite = optionalObjectiveSprite;
                    }
                    tempText.text = newTempText;
                }
                // The row is zeroed, reparented, and then its local scale is set back to one,
                // because SetParent keeps the world transform and can change the local scale.
                tempGO.transform.position = Vector3.zero;
                tempGO.transform.SetParent(entryHolder.transform);
                tempGO.transform.localScale = Vector3.one;
                // Yields after rows 0, 20, 40 and so on.
                if (i % 20 == 0)
                    yield return new WaitForEndOfFrame();
            }
        }
        // Waits one frame after the last row before setting the scrollbar to 1 and showing the
        // group.
        yield return new WaitForEndOfFrame();
        if (myScrollbar != null)
            myScrollbar.value = 1;

        entitiyGroupCanvas.alpha = 1f;
        yield return new WaitForEndOfFrame();

        // Cleared only at the very end, so ResetEntities calls made during a rebuild are dropped,
        // not queued.
        resettingEntities = false;
    }
    /* ^^^^^ END OF FUNCTIONS ^^^^^ */
}

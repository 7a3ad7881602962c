/*
 * One entry in the biography list: ShowDocument hands its BiographyData to the owning panel when
 * one is set, and the highlight methods forward UI select and deselect events to its
 * ButtonSelectionEvents.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BiographyEntryUI : MonoBehaviour {

    public Text title;
    public Image buttonImage;

    public BiographyData biographyData;
    public NotebookBiographyPanel myManager;
    public Selectable mySelectable;
    public SelectableDynamicScrollviewElement mySDSE;
    public ButtonSelectionEvents myButtonSelectionEvents;

    public void ShowDocument()
    {
        if (myManager != null)
        {
            myManager.ShowBiography(biographyData);
        }
    }

    public void HighlightMe(BaseEventData data)
    {
        myButtonSelectionEvents.OnSelect(data);
    }

    public void UnHighlightMe(BaseEventData data)
    {
        myButtonSelectionEvents.OnDeselect(data);
    }
}

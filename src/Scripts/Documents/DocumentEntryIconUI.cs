using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

// One icon of the notebook's all-documents grid: an entry that shows the document's image small and opens it when clicked.
public class DocumentEntryIconUI : DocumentEntryUI
{
    public Image iconImage;

    // The icon is the document's own image, from the same place DocumentUIManager shows it from.
    public void SetSprite()
    {
        if (iconImage != null && myDocument != null)
        {
            iconImage.sprite = Resources.Load<Sprite>("Documents/" + ((int)myDocument.documentType).ToString() + "/Images/" + myDocument.documentImage);
        }
    }

    // Drops the selection this entry was given when the list was built.
    public void UnselectMe(BaseEventData data)
    {
        if (EventSystem.current != null && mySelectable != null && EventSystem.current.currentSelectedGameObject == mySelectable.gameObject)
        {
            EventSystem.current.SetSelectedGameObject(null);
        }
    }
}

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

// One icon of the notebook's all-documents grid: shows the document's image small and opens it when clicked.
public class DocumentEntryIconUI : MonoBehaviour
{
    public Text title;
    public Image iconImage;

    public DocumentObj myDocument;
    public DocumentUIManager myManager;

    public Selectable mySelectable;
    public SelectableDynamicScrollviewElement mySDSE;

    private void Awake()
    {
        // The button opens this copy's document (a copy of the prefab must not open the prefab's).
        Button button = mySelectable as Button;
        if (button != null)
        {
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(ShowDocument);
        }
    }

    // The icon is the document's own image, from the same place DocumentUIManager shows it from.
    public void SetSprite()
    {
        if (iconImage != null && myDocument != null)
        {
            iconImage.sprite = Resources.Load<Sprite>("Documents/" + ((int)myDocument.documentType).ToString() + "/Images/" + myDocument.documentImage);
        }
    }

    public void ShowDocument()
    {
        if (myManager != null && myDocument != null)
        {
            myManager.ShowDocument(myDocument.documentType, myDocument.documentImage);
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

using UnityEngine;
using UnityEngine.UI;

// One row of a notebook document list; clicking it asks the document manager to show the document.
public class DocumentEntryUI : MonoBehaviour
{
    public Text title;

    public DocumentObj myDocument;
    public DocumentUIManager myManager;

    public Selectable mySelectable;
    public SelectableDynamicScrollviewElement mySDSE;

    private void Awake()
    {
        Button button = mySelectable as Button;
        if (button != null)
        {
            button.onClick.AddListener(ShowDocument);
        }
    }

    public void ShowDocument()
    {
        if (myManager != null && myDocument != null)
        {
            myManager.ShowDocument(myDocument.documentType, myDocument.documentImage);
        }
    }
}

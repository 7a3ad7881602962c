using UnityEngine;
using UnityEngine.UI;

// Mail bag entry helper: clicking it shows its document's image in the document display.
public class DisplayDocument : MonoBehaviour
{
    public DocumentObj displayedDocument;
    public Image documentDisplay;

    public void ShowDocument()
    {
        if (displayedDocument != null && documentDisplay != null)
        {
            documentDisplay.sprite = Resources.Load<Sprite>("Documents/" + ((int)displayedDocument.documentType).ToString() + "/Images/" + displayedDocument.documentImage);
            documentDisplay.gameObject.SetActive(true);
        }
    }
}

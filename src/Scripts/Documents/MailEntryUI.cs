/*
 * One row of the mail list, filled in by DocumentUIManager. ShowDocument asks the manager to open
 * the mail's image and does nothing until both references are set.
 */
using UnityEngine;
using UnityEngine.UI;

public class MailEntryUI : MonoBehaviour
{
    public Text from;
    public Text to;
    public Text title;
    public Text delivered;

    public MailObj myMail;
    public DocumentUIManager myManager;

    public Selectable mySelectable;
    public SelectableDynamicScrollviewElement mySDSE;

    public void ShowDocument()
    {

        if (myManager != null && myMail != null)
        {
            myManager.ShowDocument(myMail.documentType, myMail.documentImage);
        }
    }
}

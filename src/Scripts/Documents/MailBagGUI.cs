/*
 * Shows MailBag's list as text objects parented under this GameObject and refreshes them on every
 * mailChange. The MailBag must sit on the same GameObject, since Start fetches it with
 * GetComponent.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MailBagGUI : MonoBehaviour
{
    private MailBag mailBag;
    public GameObject textDisplay;
    private List<GameObject> mailTextsGO;
    public float textSpacing;
    public GameObject documentDisplayPanel;

    void Start()
    {
        mailTextsGO = new List<GameObject>();
        mailBag = GetComponent<MailBag>();
        mailBag.mailChange += generateMailText;
    }

    /// <summary>
    /// Points the text's DisplayDocument at this mail and at the shared panel's Image.
    /// </summary>
    void displayMail(MailObj mail, Text text)
    {
        text.text = mail.printMailAddress();
        DisplayDocument myDisplay = text.GetComponent<DisplayDocument>();
        myDisplay.displayedDocument = mail;
        myDisplay.documentDisplay = documentDisplayPanel.GetComponent<Image>();
    }

    void displayDeliveredMail(MailObj mail, Text text)
    {
        text.text = mail.printMailAddress() + " Delivered";
        DisplayDocument myDisplay = text.GetComponent<DisplayDocument>();
        myDisplay.displayedDocument = mail;
        myDisplay.documentDisplay = documentDisplayPanel.GetComponent<Image>();
    }

    public void generateMailText()
    {
        // The pool of text objects only grows, and objects are reused in order on each refresh.
        while (mailTextsGO.Count < mailBag.currentMail.Count)
        {
            GameObject intantiatedApp = Instantiate(textDisplay);
            intantiatedApp.transform.parent = transform;
            mailTextsGO.Add(intantiatedApp);

        
        }

        // Follows MailBag's ordering: entries before Count minus currentDeliveredIndex are
        // undelivered. For example, 5 mails with 2 delivered show indices 0 to 2 plainly and
        // indices 3 and 4 with " Delivered".
        for (int i = 0; i < mailBag.currentMail.Count - mailBag.currentDeliveredIndex; i++)
        {
            displayMail(mailBag.currentMail[i], mailTextsGO[i].GetComponent<Text>());
        }
        for (int i = mailBag.currentMail.Count - mailBag.currentDeliveredIndex; i < mailBag.currentMail.Count; i++)
        {
            displayDeliveredMail(mailBag.currentMail[i], mailTextsGO[i].GetComponent<Text>());
        }
    }
}

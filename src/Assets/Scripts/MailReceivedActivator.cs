/*
 * Tries the activatables each time the assigned mailbox reports mail received.
 */
using UnityEngine;

public class MailReceivedActivator : Activator
{
    [SerializeField]
    private MailBox myMailBox;

    private void OnEnable()
    {
        // With no mailbox assigned, nothing is subscribed.
        if (myMailBox != null)
        {
            myMailBox.mailReceived += MyMailBoxOnMailReceived;
        }   
    }

    private void OnDisable()
    {
        if (myMailBox != null)
        {
            myMailBox.mailReceived -= MyMailBoxOnMailReceived;
        }
    }

    private void MyMailBoxOnMailReceived()
    {
        TryActivateActivatables();
    }
}

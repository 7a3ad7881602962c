/*
 * An interactable mailbox that, when used, marks mail for its destinationID as delivered, hands
 * its outgoing mail to PlayerDocumentManager, and then deactivates itself. In Start it registers
 * every outgoing mail and drops the ones already collected unless ignoreCollectedStatus is set. If
 * none remain, the box deactivates at once, and it can only be interacted with while outgoing mail
 * remains.
 */
using UnityEngine;
using System.Collections.Generic;


public class MailBox : Interactable
{
    [Header("Mail Box")]
    public DeliveryDest destinationID;
    public MailLocation[] mailLocations;

    public List<MailObj> outgoingMail;

    public event System.Action mailReceived;

    protected override void Start()
    {
        base.Start();

        if (outgoingMail == null)
        {
            outgoingMail = new List<MailObj>();
        }

        outgoingMail.RemoveAll(item => item == null);
        // Walks backward so RemoveAt does not shift items not yet visited. Each mail is registered
        // before the collected check, including ones that are then removed.
        for (int i = outgoingMail.Count - 1; i >= 0; i--)
        {
            PlayerDocumentManager.instance.RegisterDocument(outgoingMail[i]);

            if ((!outgoingMail[i].ignoreCollectedStatus) && PlayerDocumentManager.instance.IsDocumentCollected(outgoingMail[i]))
            {
                outgoingMail.RemoveAt(i);
            }
        }

        if (outgoingMail.Count == 0)
        {
            gameObject.SetActive(false);
        }
    }

    private void AddOutgoingMailToMailbag()
    {
        if (outgoingMail != null)
        {
            outgoingMail.RemoveAll(item => item == null);
            for (int i = 0; i < outgoingMail.Count; i++)
            {
                PlayerDocumentManager.instance.FoundMail(outgoingMail[i]);
            }

            // Leaving the list empty makes CanBeInteractedWith return false from now on.
            outgoingMail.Clear();
        }
    }

    private void CheckForDeliveredMail()
    {
        PlayerDocumentManager.instance.MarkMailAsDelivered(destinationID);
    }

    protected override void Interacted_Generic(GameObject callerObject, bool secondaryInteract)
    {
        // The delivery check runs before this box's outgoing mail is added.
        CheckForDeliveredMail();
        AddOutgoingMailToMailbag();

        mailReceived?.Invoke();

        // A box is single-use and hides itself after one interaction.
        this.gameObject.SetActive(false);
    }

    public override void EndInteract()
    {

    }

    public override bool CanBeInteractedWith()
    {
        // An empty or missing outgoing list blocks interaction before the base class checks run.
        if (outgoingMail == null || outgoingMail.Count == 0)
        {
            return false;
        }

        return base.CanBeInteractedWith();
    }
}

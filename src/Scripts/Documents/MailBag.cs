/*
 * Holds the player's mail as one list, with undelivered mail at the front and delivered mail at
 * the back. mailChange is raised after each add or delivery. Starting from the empty list made in
 * Start, currentDeliveredIndex counts delivered items, so the last that many entries are the
 * delivered ones.
 */
using System.Collections.Generic;
using UnityEngine;

public class MailBag : Singleton<MailBag>
{
    public delegate void onMailChange();
    public onMailChange mailChange;

    public List<MailObj> currentMail;

    int m_CurrentDeliveredMailIndex = 0;
    public int currentDeliveredIndex
    {
        get { return m_CurrentDeliveredMailIndex; }
        private set { m_CurrentDeliveredMailIndex = value; }
    }

    public MailBox testBox;

    public List<MailObj> getCurrentMail()
    {
        return currentMail;
    }


    // Start is called before the first frame update
    void Start()
    {
        currentDeliveredIndex = 0;

        currentMail = new List<MailObj>();

    }

    public void addMail(MailObj addedMail)
    {
        addedMail.hasBeenDelivered = false;
        currentMail.Add(addedMail);

        // Moves the new mail from the end to index 0 with adjacent swaps, so the newest comes
        // first; for example, [A,B] plus C becomes [C,A,B].
        for (int i = currentMail.Count - 1; i > 0; --i)
        {
            MailObj temp = currentMail[i];
            currentMail[i] = currentMail[i - 1];
            currentMail[i - 1] = temp;
        }

        if (mailChange != null)
            mailChange();
    }

    public void markMailAsDelivered(DeliveryDest DeliveryID)
    {
        for (int i = 0; i < currentMail.Count; ++i)
        {
            if (DeliveryID == currentMail[i].deliveryDestination && !currentMail[i].hasBeenDelivered)
            {
                currentMail[i].hasBeenDelivered = true;
                ++currentDeliveredIndex;

                // Moves the delivered item to index Count minus currentDeliveredIndex, the front
                // of the delivered block. With 5 items and 1 delivered, delivering index 1 raises
                // the count to 2 and the item ends at index 3.
                for (int j = i; j < currentMail.Count - currentDeliveredIndex; ++j)
                {
                    MailObj temp = currentMail[j];
                    currentMail[j] = currentMail[j + 1];
                    currentMail[j + 1] = temp;
                }
                // Each call marks only the first undelivered match for the destination.
                break;
            }
        }

        if (mailChange != null)
            mailChange();
    }
}

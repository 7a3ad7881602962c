/*
 * Disables the listed components while the message UI reports its mod API active and re-enables
 * them afterwards, listening only while enabled and skipping empty slots.
 */
using UnityEngine;

public class MessageModAPISetActive : MonoBehaviour
{
    public MonoBehaviour[] componentsToSet;

    private void OnEnable()
    {
        GCC.MessageUI.modAPIActive += ModAPIActive;
    }

    private void OnDisable()
    {
        GCC.MessageUI.modAPIActive -= ModAPIActive;
    }

    private void ModAPIActive(bool active)
    {
        Debug.Log("Set Action: " + active, gameObject);

        // The null checks let an unassigned array or a destroyed entry pass without an exception.
        if(componentsToSet != null)
        {
            foreach (MonoBehaviour c in componentsToSet)
            {
                if(c != null)
                {
                    c.enabled = !active;
                }
            }
        }
    }
}

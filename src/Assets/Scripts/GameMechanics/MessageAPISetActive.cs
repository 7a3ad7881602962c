/*
 * Disables every listed component while the message UI reports its API active and re-enables them
 * when it reports inactive, listening only while this component is enabled.
 */
using UnityEngine;

public class MessageAPISetActive : MonoBehaviour
{
    public MonoBehaviour[] componentsToSet;

    private void OnEnable()
    {
        GCC.MessageUI.messageAPIActive += MessageAPIActive;
    }

    private void OnDisable()
    {
        GCC.MessageUI.messageAPIActive -= MessageAPIActive;
    }

    private void MessageAPIActive(bool active)
    {
        foreach (MonoBehaviour c in componentsToSet)
        {
            c.enabled = !active;
        }
    }
}

/*
 * Forwards transition-end and mouse drop-off calls, with the drop-off's y rotation, to a
 * CaptSnowDialogManager. It looks one up in the scene at Start when none is assigned, and the
 * calls do nothing without one.
 */
using UnityEngine;

public class OwlTransportHelper : MonoBehaviour
{
    public CaptSnowDialogManager myOwlManager;

    public void Start()
    {
        if(myOwlManager == null)
        {
            myOwlManager = FindObjectOfType<CaptSnowDialogManager>();
        }
    }

    public void EndTransition()
    {
        if(myOwlManager != null)
        {
            myOwlManager.EndTransition();
        }
    }

    public void MouseDropOff(float yRot)
    {
        if (myOwlManager != null)
        {
            myOwlManager.DeliverMouse(yRot);
        }
    }
}

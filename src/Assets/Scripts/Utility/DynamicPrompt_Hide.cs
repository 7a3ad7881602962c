/*
 * Hides the referenced dynamic prompt when activated; an empty reference does nothing.
 */
using UnityEngine;

public class DynamicPrompt_Hide : Activatable
{
    public DynamicPromptDisplay myDPD;

    protected override void VirtualActivate()
    {
        if (debug) Debug.Log("DynamicPrompt_Hide.VirtualActivate()", this);

        if (myDPD != null)
        {
            myDPD.HidePrompt();
        }
    }
}

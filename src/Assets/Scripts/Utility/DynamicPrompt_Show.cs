/*
 * Shows the referenced dynamic prompt with prefix, button name and suffix, in that order, when
 * activated; an empty reference does nothing.
 */
using UnityEngine;

public class DynamicPrompt_Show : Activatable
{
    public DynamicPromptDisplay myDPD;

    public string prefix;

	[UnityEngine.Serialization.FormerlySerializedAs("cInputKeyName")]
	public string buttonName;

    public string suffix;

    protected override void VirtualActivate()
    {
        if (debug) Debug.Log("DynamicPrompt_Display.VirtualActivate()", this);

        if (myDPD != null)
        {
            myDPD.DisplayPrompt(prefix, buttonName, suffix);
        }

    }

}

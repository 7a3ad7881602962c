/*
 * When activated, sets one Ink story variable to the configured string value through
 * DialogManager, and does nothing unless both the variable name and the value are non-empty.
 */
using UnityEngine;

public class DialogSetVariable : Activatable {

    [SerializeField]
    string inkVariable;

    [SerializeField]
    string inkValue;

    protected override void VirtualActivate()
    {
        if (debug) Debug.Log("ACTIVATE DIALOG SET VARIABLE");
        if (!string.IsNullOrEmpty(inkVariable) && !string.IsNullOrEmpty(inkValue))
        {
            if (debug) Debug.Log("ACTIVATE DIALOG SET VARIABLE :: VAR] " + inkVariable + " VALUE] " + inkValue);
            Singleton<DialogManager>.instance.SetStoryVariable(inkVariable, inkValue);
        }
    }
}

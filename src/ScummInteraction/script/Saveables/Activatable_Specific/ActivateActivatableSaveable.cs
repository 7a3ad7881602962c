/*
 * Saves an ActivateActivatable's GameObject active flag, its component enabled flag and its
 * numInteractions count, and restores them in that order on load.
 */
using UnityEngine;
using CMSimpleJSON;

public class ActivateActivatableSaveable : Saveable
{
    public ActivateActivatable myActivatable;

    public override JSONClass SaveMe()
    {
        JSONClass jsonClass = base.SaveMe();
        try
        {
            if (myActivatable != null)
            {
                jsonClass["active"] = myActivatable.gameObject.activeSelf ? "t" : "f";
                jsonClass["enabled"] = myActivatable.enabled ? "t" : "f";
                jsonClass["numInteractions"] = myActivatable.numInteractions.ToString();
            }
        }
        catch (System.Exception e)
        {
            throw e;
        }
        return jsonClass;
    }

    public override void LoadMe(JSONNode loadedData)
    {
        base.LoadMe(loadedData);
        try
        {
            if (myActivatable != null)
            {
                // The GameObject is activated or deactivated before the enabled flag and counter
                // are set. Anything other than "t" loads as false.
                myActivatable.gameObject.SetActive(loadedData["active"].Value == "t");
                myActivatable.enabled = loadedData["enabled"].Value == "t";
                int num = 0;
                // A missing or non-numeric count leaves numInteractions at its current value
                // instead of zeroing it.
                if (int.TryParse(loadedData["numInteractions"].Value, out num)) { myActivatable.numInteractions = num; }
            }
        }
        catch (System.Exception e)
        {
            throw e;
        }
    }
}

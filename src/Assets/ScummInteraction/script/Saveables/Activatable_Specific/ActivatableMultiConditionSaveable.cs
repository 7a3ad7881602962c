/*
 * Saves and restores the activations count of an ActivatableMultiCondition in the JSON save data,
 * on top of the base Saveable fields.
 */
using UnityEngine;
using CMSimpleJSON;

public class ActivatableMultiConditionSaveable : Saveable
{
    public ActivatableMultiCondition activatableMultiCondition;

    public override JSONClass SaveMe()
    {
        JSONClass jsonClass = base.SaveMe();
        try
        {
            if (activatableMultiCondition != null)
            {
                jsonClass["activations"] = activatableMultiCondition.activations.ToString();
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
            if (activatableMultiCondition != null)
            {
                int num = 0;
                // The count is zeroed first, so a missing or non-numeric "activations" entry loads
                // as 0 rather than keeping the value it had before the load.
                activatableMultiCondition.activations = 0;
                if (int.TryParse(loadedData["activations"].Value, out num)) { activatableMultiCondition.activations = num; }
            }
        }
        catch (System.Exception e)
        {
            throw e;
        }
    }
}

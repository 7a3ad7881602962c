/*
 * Saves an Activator's numActivates counter and restores it on load.
 */
using UnityEngine;
using UnityEngine.Serialization;
using CMSimpleJSON;

public class ActivatorSaveable : Saveable
{
    /// <summary>
    /// FormerlySerializedAs keeps the Inspector reference that scenes stored under the field name
    /// myActivatable.
    /// </summary>
    [FormerlySerializedAs("myActivatable")]
    public Activator myActivator;

    public override JSONClass SaveMe()
    {
        JSONClass jsonClass = base.SaveMe();
        try
        {
            jsonClass["numActivates"] = myActivator.numActivates.ToString();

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
            // "numActivates" is read first, with "numTriggers" as the fallback. If neither key
            // exists, the counter is not touched.
            if (loadedData["numActivates"] != null)
            {
                myActivator.numActivates = loadedData["numActivates"].AsInt;
            }
            else if (loadedData["numTriggers"] != null)
            {
                //for supporting previous saves
                myActivator.numActivates = loadedData["numTriggers"].AsInt;
            }
        }
        catch (System.Exception e)
        {
            throw e;
        }
    }
}

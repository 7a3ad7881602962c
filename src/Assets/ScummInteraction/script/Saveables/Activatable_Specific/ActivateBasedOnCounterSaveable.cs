/*
 * Stores the activations counter of an ActivateBasedOnCounter in the save data and restores it on
 * load.
 */
using UnityEngine;
using CMSimpleJSON;

public class ActivateBasedOnCounterSaveable : Saveable
{
    public ActivateBasedOnCounter myActivateBasedOnCounter;

    public override JSONClass SaveMe()
    {
        JSONClass jsonClass = base.SaveMe();
        try
        {
            if (myActivateBasedOnCounter != null)
            {
                jsonClass["activations"] = myActivateBasedOnCounter.activations.ToString();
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
            if (myActivateBasedOnCounter != null)
            {
                // int.Parse throws on a missing or non-numeric value, unlike the TryParse loaders,
                // and the catch passes that exception on to the caller.
                myActivateBasedOnCounter.activations = int.Parse((string)loadedData["activations"]);
            }
        }
        catch (System.Exception e)
        {
            throw e;
        }
    }
}

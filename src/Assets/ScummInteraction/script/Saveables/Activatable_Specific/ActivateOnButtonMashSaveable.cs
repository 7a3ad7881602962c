/*
 * Captures the button-mash platform's height, current and effective activation levels, and frozen
 * flag. On load it writes them back and then calls UpdateObjectPosition, so the object's position
 * is refreshed from the restored values.
 */
using UnityEngine;
using CMSimpleJSON;

public class ActivateOnButtonMashSaveable : Saveable
{
    public ActivateOnButtonMash myABM;

    public override JSONClass SaveMe()
    {
        JSONClass jsonClass = base.SaveMe();
        try
        {
            jsonClass["platHeight"] = myABM.currentHeight.ToString();
            jsonClass["currentActivationLevel"] = myABM.currentActivationLevel.ToString();
            jsonClass["effectiveActivationLevel"] = myABM.effectiveActivationLevel.ToString();
            // Booleans are stored as "t"/"f"; on load, anything other than "t" is read as false.
            jsonClass["platFrozen"] = myABM.platformFrozen ? "t" : "f";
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
            myABM.currentHeight = loadedData["platHeight"].AsFloat;
            myABM.currentActivationLevel = loadedData["currentActivationLevel"].AsFloat;
            myABM.effectiveActivationLevel = loadedData["effectiveActivationLevel"].AsFloat;
            myABM.platformFrozen = loadedData["platFrozen"].Value == "t";

            // Must follow the assignments above so it works from the restored height.
            myABM.UpdateObjectPosition();
        }
        catch (System.Exception e)
        {
            throw e;
        }
    }

}

/*
 * Saves and restores an ActivateActivatableOnAIPresence's trigger count and its per-slot aiPresent
 * flags, using keys "aiPresent:N" with "t"/"f" values.
 */
using UnityEngine;
using CMSimpleJSON;

public class ActivateActivatableOnAIPresenceSaveable : Saveable
{
    public ActivateActivatableOnAIPresence myActivatable;

    public override JSONClass SaveMe()
    {
        JSONClass jsonClass = base.SaveMe();
        try
        {
            jsonClass["numTriggers"] = myActivatable.numTriggers.ToString();

            for (int i = 0; i < myActivatable.aisPresent.Count; i++)
            {
                jsonClass["aiPresent:" + i] = myActivatable.aisPresent[i] ? "t" : "f";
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
            // numTriggers is zeroed before parsing, so a missing or invalid value loads as 0.
            int num = myActivatable.numTriggers = 0;

            if (int.TryParse(loadedData["numTriggers"].Value, out num))
            {
                myActivatable.numTriggers = num;
            }

            for (int i = 0; i < myActivatable.aisPresent.Count; i++)
            {
                // Slots are matched by index. Any stored value other than "t" makes that slot
                // false.
                myActivatable.aisPresent[i] = loadedData["aiPresent:" + i].Value == "t";
            }
        }
        catch (System.Exception e)
        {
            throw e;
        }
    }
}

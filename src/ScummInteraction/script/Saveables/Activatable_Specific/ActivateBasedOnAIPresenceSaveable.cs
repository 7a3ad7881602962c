/*
 * Persists the activation count of an ActivateBasedOnAIPresence and the aiPresent flag of each
 * entry in its myAIRequirements list, keyed by list index as "aiPresent:N".
 */
using UnityEngine;
using CMSimpleJSON;

public class ActivateBasedOnAIPresenceSaveable : Saveable
{
    public ActivateBasedOnAIPresence myActivatable;

    public override JSONClass SaveMe()
    {
        JSONClass jsonClass = base.SaveMe();
        try
        {
            jsonClass["numActivations"] = myActivatable.numActivations.ToString();

            for (int i = 0; i < myActivatable.myAIRequirements.Count; i++)
            {
                // Flags are stored as "t"/"f", and only "t" reads back as true.
                jsonClass["aiPresent:" + i] = myActivatable.myAIRequirements[i].aiPresent ? "t" : "f";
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
            myActivatable.numActivations = loadedData["numActivations"].AsInt;

            for (int i = 0; i < myActivatable.myAIRequirements.Count; i++)
            {
                // Requirements are matched by position, so reordering or inserting entries changes
                // which saved flag each one receives.
                myActivatable.myAIRequirements[i].aiPresent = loadedData["aiPresent:" + i].Value == "t";
            }
        }
        catch (System.Exception e)
        {
            throw e;
        }
    }
}

/*
 * Saves an ActivatableSequence's current step and each step's locked flag, and writes them back on
 * load. Lock flags use per-index keys "step_N_locked" with "t"/"f" values. A save therefore only
 * lines up with a sequence whose steps are in the same order.
 */
using UnityEngine;
using CMSimpleJSON;

public class ActivatableSequenceSaveable : Saveable
{
    public ActivatableSequence myActivatableSequence;

    public override JSONClass SaveMe()
    {
        JSONClass jsonClass = base.SaveMe();
        try
        {
            if (myActivatableSequence != null)
            {
                jsonClass["currStep"] = myActivatableSequence.currentStep.ToString();

                for (int i = 0; i < myActivatableSequence.sequenceSteps.Count; i++)
                {
                    jsonClass["step_" + i + "_locked"] = myActivatableSequence.sequenceSteps[i].locked ? "t" : "f";
                }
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
            if (myActivatableSequence != null)
            {
                // int.Parse throws if "currStep" is missing or not a number. The catch rethrows,
                // so the step-lock loop below does not run in that case.
                myActivatableSequence.currentStep = int.Parse((string)loadedData["currStep"]);

                for (int i = 0; i < myActivatableSequence.sequenceSteps.Count; i++)
                {
                    // Any stored value other than "t", including a missing key, unlocks that step.
                    myActivatableSequence.sequenceSteps[i].locked = loadedData["step_" + i + "_locked"].Value == "t";
                }
            }
        }
        catch (System.Exception e)
        {
            throw e;
        }
    }
}

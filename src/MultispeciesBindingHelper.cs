/*
 * Routes an object to a binding helper chosen by its species. After the base ApplyBindings, which
 * is empty, it reads the race from the object's Base_Sense_AI and forwards the object to the
 * helper registered for that race. An object without that component, or of a race with no entry,
 * stays bound here and is forwarded nowhere.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SpeciesSpecificBindingHelper
{
    public AIEnum.AIRace race;
    public TimelineBindingHelper bindingHelper;
}

public class MultispeciesBindingHelper : TimelineBindingHelper
{
    public List<SpeciesSpecificBindingHelper> bindingHelpers;
    TimelineBindingHelper tempBindingHelper;

    protected override void ApplyBindings()
    {
        base.ApplyBindings();

        Base_Sense_AI senseAI = objectToBind.GetComponent<Base_Sense_AI>();
        if (senseAI != null)
        {
            // tempBindingHelper keeps the last lookup between calls, but it is read only in this
            // method.
            tempBindingHelper = GetBindingHelperByRace(senseAI.aIRace);

            if (tempBindingHelper != null)
            {
                tempBindingHelper.ReceiveObjectForBinding(objectToBind);
            }
        }
    }

    public TimelineBindingHelper GetBindingHelperByRace(AIEnum.AIRace race)
    {
        if (bindingHelpers != null && bindingHelpers.Count > 0)
        {
            TimelineBindingHelper result = null;
            // This is a linear search in which the first matching entry wins if a race is listed
            // twice; an entry whose helper is empty yields null.
            for (int i = 0; i < bindingHelpers.Count; i++)
            {
                if (bindingHelpers[i].race == race)
                {
                    result = bindingHelpers[i].bindingHelper;
                    break;
                }
            }

            return result;
        }

        return null;
    }
}

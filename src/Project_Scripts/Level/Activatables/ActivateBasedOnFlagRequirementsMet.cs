/*
 * Counts how many entries of flagsRequirements LevelManager evaluates as met, then activates every
 * association whose numRequirementsMet equals that count exactly. Nothing happens until
 * LevelManager reports that its instance is initialised. Null lists are replaced with empty ones
 * on enable.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActivateBasedOnFlagRequirementsMet : Activatable
{
    [System.Serializable]
    public struct NumFlagRequirementToActivatablesAssociator
    {
        public int numRequirementsMet;
        public List<Activatable> activatables;
    }

    public List<FlagRequierment> flagsRequirements;
    /// <summary>
    /// Several associations may share a count, and all of them fire; a count with no association
    /// fires nothing.
    /// </summary>
    public List<NumFlagRequirementToActivatablesAssociator> requirementsToActivatablesAssociations;

    protected override void OnEnable()
    {
        if(flagsRequirements == null)
        {
            flagsRequirements = new List<FlagRequierment>();
        }
        if(requirementsToActivatablesAssociations == null)
        {
            requirementsToActivatablesAssociations = new List<NumFlagRequirementToActivatablesAssociator>();
        }

    }

    protected override void VirtualActivate()
    {
        if (debug)
        {
            Debug.Log("ActivateBasedOnFlagRequirementsMet.VirtualActivate()", this);
        }
        if (flagsRequirements != null && requirementsToActivatablesAssociations != null && Singleton<LevelManager>.instance_Initialised)
        {
            //count number of flags met
            int flagsMet = 0;
            // For example, with three requirements of which two are met, flagsMet is 2 and only
            // associations set to 2 run. With no requirements, flagsMet is 0.
            for (int i = 0; i < flagsRequirements.Count; i++)
            {
                if (Singleton<LevelManager>.instance.EvaluateLevelFlagRequirement(flagsRequirements[i]))
                {
                    flagsMet++;
                }
            }
            if (debug)
            {
                Debug.Log("Num flag Requirements Met: " + flagsMet, this);
            }

            //activate activatables of certain lists depending on flags met
            for(int i = 0; i < requirementsToActivatablesAssociations.Count; i++)
            {
                // The match is exact, not a minimum, so an association set to 1 does not fire when
                // 2 are met.
                if (requirementsToActivatablesAssociations[i].numRequirementsMet == flagsMet)
                {
                    if (debug)
                    {
                        Debug.Log("Activating list at index: " + i, this);
                    }
                    foreach (Activatable a in requirementsToActivatablesAssociations[i].activatables)
                    {
                        a.Activate();
                    }
                }
            }
        }
    }
}

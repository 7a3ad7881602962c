/*
 * Activatable that activates the lists of every entry whose scheme string equals the current
 * control scheme of the player input held by KeybindsManager. Entries are checked in order, and
 * several may match.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActivateBasedOnControlScheme : Activatable
{
    [System.Serializable]
    public class ControlSchemeActivations 
    {
        public string scheme;
        public List<Activatable> activatables;
    }
    public List<ControlSchemeActivations> controlSchemes;

    protected override void VirtualActivate()
    {
        if(controlSchemes != null)
        {
            for (int i = 0; i< controlSchemes.Count; i++ )
            {
                // string.Equals compares ordinally and is case-sensitive, so scheme names must
                // match exactly.
                if (controlSchemes[i].scheme.Equals(Singleton<KeybindsManager>.instance.playerInput.currentControlScheme))
                {
                    for (int j = 0; j < controlSchemes[i].activatables.Count; j++)
                    {
                        controlSchemes[i].activatables[j].Activate();
                    }
                }
            }
        }
    }
}

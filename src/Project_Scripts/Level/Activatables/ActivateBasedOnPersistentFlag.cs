/*
 * Checks each FlagSetting in order against LevelManager's persistent flag of the same name and
 * runs the activatables of every setting whose value matches. Settings are independent, so several
 * can fire, and null activatables are skipped. Nothing runs until LevelManager reports an
 * initialised instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActivateBasedOnPersistentFlag : Activatable
{
    [System.Serializable]
    public class FlagSetting
    {
        public string levelFlag;
        public int flagValue;
        public List<Activatable> activatables;
    }

    public List<FlagSetting> flags;

    /// <summary>
    /// Holds only the most recently read flag value; every loop pass overwrites it.
    /// </summary>
    private int flag;

    protected override void OnEnable()
    {
        if(flags == null)
        {
            flags = new List<FlagSetting>();
        }
    }

    protected override void VirtualActivate()
    {
        if (flags != null && Singleton<LevelManager>.instance_Initialised)
        {
            for (int i = 0; i < flags.Count; i++)
            {
                flag = Singleton<LevelManager>.instance.GetPersistentFlag(flags[i].levelFlag);
                if (flag == flags[i].flagValue)
                {
                    for (int j = 0; j < flags[i].activatables.Count; j++)
                    {
                        if (flags[i].activatables[j] != null)
                        {
                            flags[i].activatables[j].Activate();
                        }
                    }
                }
            }
        }
    }
}

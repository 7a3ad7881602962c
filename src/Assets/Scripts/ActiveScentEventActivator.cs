/*
 * While enabled, listens to the static player smell toggle and tries its activatables on true, on
 * false, or on both, as activateTime selects.
 */
using UnityEngine;

public class ActiveScentEventActivator : Activator
{
    public enum ActivateTime { OnActive, OnInactive, Both}
    public ActivateTime activateTime;

    private void OnEnable()
    {
        Smell.playerActiveSmell += Smell_playerActiveSmell;
    }

    private void OnDisable()
    {
        Smell.playerActiveSmell -= Smell_playerActiveSmell;
    }

    /// <summary>
    /// Both ignores the flag, so every toggle in either direction is an attempt that can use up
    /// numActivates.
    /// </summary>
    private void Smell_playerActiveSmell(bool turnOn)
    {
        switch (activateTime)
        {
            case ActivateTime.OnActive:
                if (turnOn)
                {
                    TryActivateActivatables();
                }
                break;
            case ActivateTime.OnInactive:
                if (!turnOn)
                {
                    TryActivateActivatables();
                }
                break;
            case ActivateTime.Both:
                TryActivateActivatables();
                break;
        }
    }
}

/*
 * Drives the PauseManager singleton on activation and reuses the object active-state enum: Toggle
 * toggles pause, SetActive pauses and SetInactive unpauses.
 */
using UnityEngine;

public class SetPauseStatus : Activatable
{
    public SetObjectActiveStatus.Type myType;
    public bool showMenu;

    protected override void VirtualActivate()
    {
        base.VirtualActivate();
        if (debug)
            Debug.Log("SetPauseStatus.Activate()", this);

        // Does nothing until the PauseManager instance is initialised.
        if (Singleton<PauseManager>.instance_Initialised)
        {
            switch (myType)
            {
                case SetObjectActiveStatus.Type.Toggle:
                    Singleton<PauseManager>.instance.TogglePause();
                    break;
                case SetObjectActiveStatus.Type.SetActive:
                    // showMenu is passed to Pause and Unpause but not to TogglePause.
                    Singleton<PauseManager>.instance.Pause(showMenu);
                    break;
                case SetObjectActiveStatus.Type.SetInactive:
                    Singleton<PauseManager>.instance.Unpause(showMenu);
                    break;
            }
        }
    }
}

/*
 * Subscribes to one static DialogManager event chosen by activateEvent (dialog start, stop or
 * choice) and tries the activatables each time it fires. OnEnable and OnDisable test the same
 * field, so it must not change while enabled.
 */
using UnityEngine;

public class DialogEventActivator : Activator
{
    public enum ActivateEvent { DialogStart, DialogStop, ChoiceMade }
    public ActivateEvent activateEvent;

    private void OnEnable()
    {
        // The checks are separate ifs, but the field holds one value, so exactly one subscription
        // is made.
        if (activateEvent == ActivateEvent.DialogStart)
        {
            DialogManager.dialogStarted += DialogManager_dialogStarted;
        }
        if (activateEvent == ActivateEvent.DialogStop)
        {
            DialogManager.dialogStopped += DialogManager_dialogStopped;
        }
        if (activateEvent == ActivateEvent.ChoiceMade)
        {
            DialogManager.dialogChoiceMade += DialogManager_dialogChoiceMade;
        }
    }

    private void OnDisable()
    {
        if (activateEvent == ActivateEvent.DialogStart)
        {
            DialogManager.dialogStarted -= DialogManager_dialogStarted;
        }
        if (activateEvent == ActivateEvent.DialogStop)
        {
            DialogManager.dialogStopped -= DialogManager_dialogStopped;
        }
        if (activateEvent == ActivateEvent.ChoiceMade)
        {
            DialogManager.dialogChoiceMade -= DialogManager_dialogChoiceMade;
        }
    }


    /// <summary>
    /// The handlers ignore event details; use limits and flag checks happen in CanActivate.
    /// </summary>
    private void DialogManager_dialogStarted()
    {
        TryActivateActivatables();
    }

    private void DialogManager_dialogStopped()
    {
        TryActivateActivatables();
    }

    private void DialogManager_dialogChoiceMade()
    {
        TryActivateActivatables();
    }
}

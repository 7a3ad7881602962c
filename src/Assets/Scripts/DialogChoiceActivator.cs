/*
 * While enabled, every dialog choice announced by the static DialogManager event triggers an
 * activation attempt, whichever choice was made.
 */
using UnityEngine;

public class DialogChoiceActivator : Activator
{
    public void OnEnable()
    {
        DialogManager.dialogChoiceMade += DialogManager_dialogChoiceMade;
    }

    public void OnDisable()
    {
        DialogManager.dialogChoiceMade -= DialogManager_dialogChoiceMade;
    }

    private void DialogManager_dialogChoiceMade()
    {
        TryActivateActivatables();
    }
}

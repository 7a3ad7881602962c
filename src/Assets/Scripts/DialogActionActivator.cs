/*
 * While enabled, tries the activatables whenever the static story action event raises a string
 * exactly equal to dialogAction.
 */
using UnityEngine;

public class DialogActionActivator : Activator
{
    [Header("Dialog Action Variables")]
    public string dialogAction;

    private void OnEnable()
    {
        DialogManager.storyAction += DialogAction;
    }

    private void OnDisable()
    {
        DialogManager.storyAction -= DialogAction;
    }

    void DialogAction(string action)
    {
        if(action == dialogAction)
        {
            TryActivateActivatables();
        }
    }
}

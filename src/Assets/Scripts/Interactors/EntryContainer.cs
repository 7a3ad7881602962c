/*
 * Container that asks the player through a dialog first and opens only when the story sends the
 * open_chest action.
 */
using UnityEngine;

public class EntryContainer : Container
{
    public DisplayDialog myDisplayDialog;

    /// <summary>
    /// Static and shared by all instances, so only the container whose dialog was shown last reacts
    /// to open_chest; cleared once used.
    /// </summary>
    private static EntryContainer dialogOwner;

    protected override void OnEnable()
    {
        base.OnEnable();

        DialogManager.storyAction += StoryAction;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        DialogManager.storyAction -= StoryAction;
    }

    private void StoryAction(string action)
    {
        if (action == "open_chest" && dialogOwner == this)
        {
            dialogOwner = null;
            // The parameterless Open plays aiOpenedSound and does not show the cursor;
            // ContainerInventory is opened directly afterwards.
            Open();
            Singleton<ContainerInventory>.instance.OpenContainer(this);
        }
    }

    protected override void Interacted_Generic(GameObject callerObject, bool secondaryInteract)
    {
        if(open == true)
        {
            Close();
        }
        else
        {
            // Player
            if (callerObject.tag == "Player")
            {
                if (myDisplayDialog != null)
                {
                    dialogOwner = this;
                    myDisplayDialog.ShowDialog();
                }
            }
        }
    }
}

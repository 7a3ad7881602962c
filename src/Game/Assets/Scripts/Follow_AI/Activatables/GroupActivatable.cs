using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Adds every listed refugee to the player's group, or removes them, depending on setGroupState.
/// </summary>
public class GroupActivatable : Activatable
{
    public List<Refugee_AI> refugees;
    [Tooltip("If unchecked, remove refugees in list from group. If checked, add refugees to group.")]
    public bool setGroupState;

    protected override void VirtualActivate()
    {
        // There's a race condition if you recall from a dead player.
        // If the recall activates while we're in the process of loading, we can catch some interactables before the PAIGM has initialized.
        // We should probably just find a better way to handle state, but safeguarding against a potential race seems the fastest.
        if (PlayerAIGroupManager.instance == null)
        {
            return;
        }

        foreach (Refugee_AI refugee in refugees)
        {
            // Membership is checked first, so refugees already in or already out of the group are
            // left alone.
            if (setGroupState)
            {
                if (!PlayerAIGroupManager.instance.InGroup(refugee))
                {
                    PlayerAIGroupManager.instance.AddToGroup(refugee);
                }
            }
            else
            {
                if (refugee != null && PlayerAIGroupManager.instance.InGroup(refugee))
                {
                    PlayerAIGroupManager.instance.RemoveFromGroup(refugee);
                }
            }
        }
    }
}

/*
 * Redirects an AI to a single target, temporarily putting it in the player's group while its
 * targets are replaced, and then forces it to think again.
 */
using UnityEngine;

public class MoveAIToLocation : Activatable
{
    public Base_Sense_AI aiToMove;
    public AITarget moveToTarget;

    protected override void VirtualActivate()
    {
        if (debug)
        {
            Debug.Log("MoveAIToLocation.Activate()", this);
        }

        // Records group membership first so that only an AI added here is removed afterwards.
        bool alreadyInGroup = PlayerAIGroupManager.instance.InGroup(aiToMove, false);

        if (!alreadyInGroup)
        {
            PlayerAIGroupManager.instance.AddToGroup(aiToMove, true);
        }
        aiToMove.ReplaceTargetsWith(moveToTarget);
        if (!alreadyInGroup)
        {
            // The AI is removed before the forced think, so it reevaluates outside the group when
            // it was not a member to begin with.
            PlayerAIGroupManager.instance.RemoveFromGroup(aiToMove, true);
        }

        // need force the decisions...
        aiToMove.ExternalForceThink();
    }
}

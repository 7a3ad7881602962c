/*
 * On activation, optionally clears an AI's targets and then hands it a list of new targets. The AI
 * comes from the direct reference or, failing that, from the container. A refugee that is not
 * already in the player's group is added to it for the duration of the update and removed again
 * afterwards.
 */
using System.Collections.Generic;
using UnityEngine;

public class GiveAITargets : Activatable
{
    public Base_Sense_AI myAI;
    public Base_AIContainer container;
    public List<AITarget> newTargets;
    public bool removeCurrentTargets = false;

    protected override void VirtualActivate()
    {
        if (debug)
        {
            Debug.Log("GiveAITargets.VirtualActivate()", this);
        }

        // The resolved AI is stored in myAI, so later activations reuse it without looking at the
        // container again.
        if (myAI == null && container != null)
        {
            myAI = container.ai as Base_Sense_AI;
        }

        if (myAI != null)
        {
            // Defaults to true so that AIs that are not refugees skip the group removal at the
            // end.
            bool refugeeInGroupAlready = true;

            if (myAI is Refugee_AI)
            {
                // This is a necessary bit of hackiness to get groups to respond to new targets soon after recalling.
                refugeeInGroupAlready = PlayerAIGroupManager.instance.InGroup(myAI, false);
                // A refugee outside the group is added temporarily, and the flag records that this
                // method did it.
                if (!refugeeInGroupAlready)
                {
                    PlayerAIGroupManager.instance.AddToGroup(myAI, true);
                }
            }

            if (removeCurrentTargets)
            {
                // Passing null to ReplaceTargetsWith clears the current targets before the new
                // ones are added.
                myAI.ReplaceTargetsWith(null);
            }

            if (newTargets != null && newTargets.Count > 0)
            {
                foreach (AITarget target in newTargets)
                {
                    // Refugees use the two-argument ReceiveTarget overload with false; other AIs
                    // use the one-argument form.
                    if (myAI is Refugee_AI refugee)
                    {
                        refugee.ReceiveTarget(target, false);
                    }
                    else
                    {
                        myAI.ReceiveTarget(target);
                    }
                }
            }

            // Only a refugee that was added above is removed, which leaves refugees already in the
            // group where they were.
            if (myAI is Refugee_AI && !refugeeInGroupAlready)
            {
                PlayerAIGroupManager.instance.RemoveFromGroup(myAI, true);
            }
        }
    }
}

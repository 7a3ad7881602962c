using UnityEngine;

/// <summary>
/// Animator script for the mouse NPCs. Adjusts animations to the Mouse's special animations.
/// </summary>
public class NPCMouseAnimation : NPCAnimation
{
    protected const string a_Gather_Resource = "Gather";
    /// <summary>
    /// Gathering is an Animator bool parameter, while Gather is a state name.
    /// </summary>
    protected const string b_Gathering = "Gathering";

    //I didn't test this or the next function so I don't know if it works.
    public void PlayGatherResource()
    {
        //we only want to set the bool once (it will speed through animations if it's set a bunch of times, that's what crossfade does).
        if(myAnimator != null && !myAnimator.GetBool(b_Gathering))
        {
            // The Gathering bool guards the crossfade, so it plays once until EndGatherResource
            // clears the bool.
            myAnimator.CrossFadeInFixedTime(a_Gather_Resource, .25f);

            myAnimator.SetBool(b_Gathering, true);
        }
    }

    public void EndGatherResource()
    {
        if(myAnimator != null)
        {
            myAnimator.SetBool(b_Gathering, false);
        }
    }

    public void UpdateMovementVariables(float newForward, float newTurn)
    {
        //I decided to not use this function yet because I need custom turn and forward parameters for behavior trees, but I could not come up with how to do that, so I just gave up on this function.
    }

    /// <summary>
    /// These two functions are for if the NPC needs to stop scrounging to fight in combat or something else.
    /// </summary>
    public void AnimatorObtainResource()
    {
        //We should just adjust the way the NPC collects resources to work with the animator, since obtain resources adjusts to the level tag
        if(myAI != null)
        {
            ((Refugee_AI)myAI).ObtainIngredients();
        }
        
    }
}

/*
 * Sets the Animator's "Smelling" bool true on use and false on end, after the base ability
 * handling, and skips this when there is no Animator.
 */
using UnityEngine;

public class SmellAnimator : PlayerAbility
{

    public Animator myAnimator; 
    protected override void UseAbility()
    {
        base.UseAbility(); 
        if (myAnimator != null)
            myAnimator.SetBool("Smelling", true); 
    }

    protected override void EndAbility()
    {
        base.EndAbility(); 
        if (myAnimator != null)
            myAnimator.SetBool("Smelling", false); 
    }

}

/*
 * Swaps an animator's controller and jumps straight to a named state when activated.
 */
using UnityEngine;

public class TimelineTransitionScumsnout : Activatable
{

    public Animator scumsnoutAnimator;
    public RuntimeAnimatorController myController;
    public string destinationAnimation;
    [Range(0, 1)]public float targetTime;

    protected override void VirtualActivate()
    {
        base.VirtualActivate();

        if(scumsnoutAnimator != null)
        {
            scumsnoutAnimator.runtimeAnimatorController = myController;

            // Plays on layer 0 at a normalized time, so 0.5 starts halfway. With a null controller
            // the animator's controller is still cleared, but nothing plays.
            if(myController != null && !string.IsNullOrEmpty(destinationAnimation))
            scumsnoutAnimator.Play(destinationAnimation, 0, targetTime);
            
        }
    }
}

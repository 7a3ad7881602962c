/*
 * Watches an animator state for the moment target matching stops, then broadcasts
 * EnableLadderTranstion once to the animated object and its children.
 */
using UnityEngine;

public class LadderMatchingDetection : StateMachineBehaviour {
    [SerializeField] private bool currentlyMatchTargeting;

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if( animator.isMatchingTarget ) {
            currentlyMatchTargeting = true;
        } else if( currentlyMatchTargeting ) {
            currentlyMatchTargeting = false;
            animator.gameObject.BroadcastMessage("EnableLadderTranstion", SendMessageOptions.DontRequireReceiver);
        }
    }
}

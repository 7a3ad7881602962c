using UnityEngine;

public class RatLootbagAnimationTriggers : StateMachineBehaviour
{
	// Name of the message sent to the animator's game object
	public string functionName;

	// OnStateEnter callback is called when a transition stars and the state machine starts to evaluate this state
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// Inactive animators are skipped. The sent value is the elapsed state time in seconds,
		// which fits the currentTime parameters of the receiving methods.
		if (!string.IsNullOrEmpty(functionName) && animator.isActiveAndEnabled && animator.gameObject.activeInHierarchy)
		{
			animator.SendMessage(functionName, stateInfo.normalizedTime * stateInfo.length, SendMessageOptions.DontRequireReceiver);

		}
	}

}

using UnityEngine;

public class FallingTime : StateMachineBehaviour {
	
	private float currentTime;
	public float transitionTime;
	
	override public void OnStateEnter (Animator animator,  AnimatorStateInfo stateInfo,  int layerIndex)
	{
		// A set PreserveFallTime carries FallTime over once. The flag is cleared so the next entry
		// resets the timer.
		if (animator.GetBool("PreserveFallTime") == true) //If we're preserving the fall time, reset it *after* we check it and make use of it.
		{
			animator.SetBool ("PreserveFallTime", false);
			currentTime = animator.GetFloat ("FallTime");
		}
		else //else we're resetting it now.
		{
			currentTime = 0;
			animator.SetFloat("FallTime",currentTime);
		}
	}
	
	override public void OnStateUpdate (Animator animator,  AnimatorStateInfo stateInfo,  int layerIndex)
	{
		//In update, if animator updates while facing level, update along with fixed update timer.
		//In update, if animator updates when stuck sideways on a wall, update along with normal update timer
		if (animator.updateMode == AnimatorUpdateMode.AnimatePhysics) {
			// FallTime grows by elapsed time divided by transitionTime: with 0.5s, 0.25s of
			// falling gives 0.5. A transitionTime of zero gives infinity.
			currentTime += Time.fixedDeltaTime / transitionTime;
		} else if (animator.updateMode == AnimatorUpdateMode.Normal) {
			currentTime += Time.deltaTime / transitionTime;
		} else if (animator.updateMode == AnimatorUpdateMode.UnscaledTime) {
			currentTime += Time.unscaledDeltaTime / transitionTime;
		}
		
		animator.SetFloat("FallTime",currentTime);
	}
}

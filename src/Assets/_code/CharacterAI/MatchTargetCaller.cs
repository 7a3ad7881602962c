using System;
using UnityEngine;


/// <summary>
/// triggers an animator caller (i.e., event call to the object playing the animation) once the transition time is completed
/// </summary>
public class MatchTargetCaller : StateMachineBehaviour {
	public bool showDebugs;
	public MatchTargetParamaters myMatchTargetParamaters;

	bool _checkingTransitionEnd = false;

	override public void OnStateEnter( Animator animator, AnimatorStateInfo stateInfo, int layerIndex ) {
		_checkingTransitionEnd = true;


	}

	override public void OnStateUpdate( Animator animator, AnimatorStateInfo stateInfo, int layerIndex ) {

		if ( showDebugs ) {
			Debug.Log( name + " is in transition: " + animator.IsInTransition( 0 ) + ", is matching a target: " + animator.isMatchingTarget );
		}

		
		if ( _checkingTransitionEnd ) {
			if ( !( animator.IsInTransition( 0 ) ) ) {
				if ( _checkingTransitionEnd ) {
					_checkingTransitionEnd = false;
					animator.gameObject.BroadcastMessage( "MatchTargetNow", myMatchTargetParamaters, SendMessageOptions.DontRequireReceiver );
				}
				
			}
		}
	}
}

/// <summary>
/// how the burrow movement will interact with the animation
/// </summary>
[Serializable]
public class MatchTargetParamaters {
	public enum matchType { BurrowEnter, BurrowExit, Jump = 10 };
	public matchType myMatchType;
	public float normalizedStartTime;
	public float normalizedTargetTime;
	public Vector3 positionWeight;
	public float rotationWeight;
	public AvatarTarget avatarMatchTarget;
}

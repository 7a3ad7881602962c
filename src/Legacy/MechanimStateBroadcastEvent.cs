/*
 * Broadcasts named messages to an Animator's GameObject and its children at set points in one
 * state's life: on entering, when the incoming transition ends, when an outgoing transition
 * starts, on exiting, at a chosen point of normalized time, and on entering or leaving a sub-state
 * machine. OnStateEnter resets the per-visit flags that OnStateUpdate then reads frame by frame.
 * Every callback returns early while the Animator or its GameObject is inactive. Messages use
 * DontRequireReceiver, so a missing handler is not an error.
 */
using UnityEngine;

public class MechanimStateBroadcastEvent : StateMachineBehaviour
{
	// TRANSITION EVENTS
	
	private enum MessageOption { Unused, Send_This_Only, Send_Down, Send_Up };
	
	[Tooltip("Called when a transition starts and the state machine starts to evaluate this state")]
	public bool useEnterEvent = false;
	public string enterEvent;

	[Tooltip("Called when a transition into this state finishes")]
	public bool useTransitionEndEvent = false;
	/// <summary>
	/// Armed on entry and cleared by the first update that finds layer 0 out of transition, so the
	/// transition-end message goes out at most once per entry.
	/// </summary>
	protected bool _checkingTransitionEnd = false;
	public string transitionEndEvent;
	
	[Tooltip("Called when a transition out of this state starts")]
	public bool useExitTransitionEvent = false;
	protected bool _useExitTransitionEvent = false;	// the actual work variable
	/// <summary>
	/// Becomes true once the incoming transition is over; the next update that sees layer 0 in
	/// transition again broadcasts the exit-transition message and clears it.
	/// </summary>
	protected bool _listenForExitTransition = false;
	public string exitTransitionEvent;	
	
	[Tooltip("Called when a transition ends and the state machine finishes evaluating this state")]
	public bool useExitEvent = false;
	public string exitEvent;	
	
	// TIMED EVENTS

	[Tooltip("Called at the normalized time specified by 'timedEventTime'")]
	public bool useTimedEvent = false;
	[Tooltip("If true, will call every time the animation loops through at the normalized time specified by 'timedEventTime'; If false, will only call the once at that time, and the animator will have to play another state before coming back to this one to play it again.")]
	public bool retriggerWhenStateLoops = false;
	public string timedEvent;
	[Range(0.0f, 1.0f)]
	public float timedEventTime;
	/// <summary>
	/// Per-visit state for the timed event: whether it has fired in the current loop, and the loop
	/// count seen on the last update.
	/// </summary>
	protected bool _haveUsedTimedEvent = false;
	protected int _lastRepetition = 0;
	
	// STATE MACHINE EVENTS

	[Tooltip("Called when entering this statemachine via its Entry Node")]
	public bool useEnterSubstateEvent = false;
	public string enterSubstateEvent;

	[Tooltip("Called when exiting a statemachine via its Exit Node")]
	public bool useExitSubstateEvent = false;
	public string exitSubstateEvent;
	

	// TRANSITIONS
	
   	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

		// Guard
		if( !animator.isActiveAndEnabled || !animator.gameObject.activeInHierarchy )
			return;
		
		if( useEnterEvent && !string.IsNullOrEmpty(enterEvent) )
			animator.gameObject.BroadcastMessage(enterEvent, SendMessageOptions.DontRequireReceiver );
		
		_checkingTransitionEnd = useTransitionEndEvent;
		
		if( useTimedEvent )
		{
			// An empty name switches the timed event off by overwriting the public field itself,
			// so it stays off for later visits too.
			useTimedEvent = !string.IsNullOrEmpty(timedEvent);
			_lastRepetition = 0;	
			_haveUsedTimedEvent = false;
		}
		
		
		if( useExitTransitionEvent )
		{
			_useExitTransitionEvent = !string.IsNullOrEmpty(exitTransitionEvent);
			_listenForExitTransition = false;
		}
	}
	
	override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// Guard
		if( !animator.isActiveAndEnabled || !animator.gameObject.activeInHierarchy )
			return;
		
		if( _listenForExitTransition && animator.IsInTransition(0) )
		{
			_listenForExitTransition = false;
			animator.gameObject.BroadcastMessage(exitTransitionEvent, SendMessageOptions.DontRequireReceiver );
		}

		if( _checkingTransitionEnd || _useExitTransitionEvent )
		{
			// Nothing fires while the entering transition is still running; the first frame after
			// it ends handles both the end event and arming the exit listener.
			if( !animator.IsInTransition(0) )
			{
				if( _checkingTransitionEnd )
				{
					_checkingTransitionEnd = false;
					animator.gameObject.BroadcastMessage(transitionEndEvent,SendMessageOptions.DontRequireReceiver );
				}
				
				if( _useExitTransitionEvent )
				{
					useExitTransitionEvent = false;
					_listenForExitTransition = true;	// we listen to update() for the telltale that the transition has started
				}
			}
		}
		
		if( useTimedEvent )
		{
			// The integer part counts completed loops and the fraction is the position in the
			// current loop, e.g. 2.3 gives repetition 2 and localTime 0.3.
			int repetition = (int)stateInfo.normalizedTime;
			float localTime = stateInfo.normalizedTime - repetition;
			
			// A rise in the loop count, say from 2 at 2.9 to 3 at 3.1, re-arms the event when
			// retriggering is on.
			if( _haveUsedTimedEvent && retriggerWhenStateLoops && _lastRepetition >= 0 && repetition > _lastRepetition )
			{
				_haveUsedTimedEvent = false;
			}
			
			// The comparison is strict: with timedEventTime 0.25, localTime 0.3 fires, 0.25 does
			// not, and a value of 1 can never fire.
			if( !_haveUsedTimedEvent && localTime > timedEventTime )
			{
				_haveUsedTimedEvent = true;
				animator.gameObject.BroadcastMessage( timedEvent, SendMessageOptions.DontRequireReceiver );
			}
			
			_lastRepetition = repetition;
		}
	}

    	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) 
	{
		if( !animator.isActiveAndEnabled || !animator.gameObject.activeInHierarchy )
			return;
		
		// Runs in OnStateExit, after any outgoing transition into another state has been handled.
		if( useExitEvent && !string.IsNullOrEmpty(exitEvent) )
			animator.gameObject.BroadcastMessage(exitEvent, SendMessageOptions.DontRequireReceiver );
	}
	
	// STATEMACHINES
	
	override public void OnStateMachineEnter (Animator animator, int stateMachinePathHash) {
		
		if( !animator.isActiveAndEnabled || !animator.gameObject.activeInHierarchy )
			return;
		
		if( useEnterSubstateEvent && !string.IsNullOrEmpty(enterSubstateEvent) )
			animator.gameObject.BroadcastMessage(enterSubstateEvent, SendMessageOptions.DontRequireReceiver );
	}
	
	override public void OnStateMachineExit (Animator animator, int stateMachinePathHash) {
		
		if( !animator.isActiveAndEnabled || !animator.gameObject.activeInHierarchy )
			return;
		
		if( useExitSubstateEvent && !string.IsNullOrEmpty(exitSubstateEvent) )
			animator.gameObject.BroadcastMessage(exitSubstateEvent, SendMessageOptions.DontRequireReceiver );
	}	

}

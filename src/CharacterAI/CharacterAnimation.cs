/*
 * Wraps a character's Animator for the conversation, balancing and cycle-offset parameters, and
 * layers temporary rotation overrides on its transform. Each override is keyed by the object that
 * requested it and remembers the rotation it replaced. NewTemporaryRotationTarget adds or
 * retargets an override and EndRotationalOverride removes one; both hand the blend to the
 * RotateOverTime coroutine, which eases the transform over a fixed 0.3 seconds. Bool writes that
 * may not exist on every controller go through SafeSetBool, which consults a cached list of
 * parameter names.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterAnimation : MonoBehaviour {

	[SerializeField] protected bool showDebugLogs;
	// parameter names
	protected const string f_forward = "Forward";
	protected const string f_turn = "Turn";
	protected const string b_talking = "Talking";
	// state names
	protected const string a_conversation = "Conversation.Listen";							// note that dot. (State machine is under a blend tree named "Conversation")
	protected const string a_conversationSitting = "Conversation_Sitting.Listen";
	protected const string a_defaultMovement = "Movement.Normal";
	protected const string a_sneakMovement = "Movement.Sneak";
	protected const string b_balancing = "OnBalance";
	protected const string a_balanceBeam = "Balance Beam Blend Tree";
	protected const string f_cycleOffset = "CycleOffset";

	protected const string f_IK_Foot_R = "IK_Foot_R";
	protected const string f_IK_Foot_L = "IK_Foot_L";

	protected const string f_IK_Hand_R = "IK_Hand_R";
	protected const string f_IK_Hand_L = "IK_Hand_L";

	protected const string a_sidle = "Sidle";

	protected bool m_isBalancing;
	[SerializeField, ShowOnly] protected bool m_inConversation;

	public Animator myAnimator;
	[SerializeField, Tooltip("During dialog, if this is checked do not turn this character towards the player")]
	public bool ignoreDialogTurning;
	[Tooltip("During dialog, if this is checked the character will be sitting instead of standing")]
	public bool isSitting;

	[SerializeField]
	public Transform foot_R { get; protected set; }

	// used for retrieving whether the animator has a specific parameter set
	private List<string> animatorParamaters;

	private List<C_OverrideRotation> rotOverrides;

	// time taken to transition between animation rotations
	private const float rotationTransitionTime = 0.3f;

	/// <summary>
	/// Returns the character to walking if a conversation was active, clears both bools where the
	/// controller defines them, and cancels any target matching in progress.
	/// </summary>
	public virtual void Reset() {
		if ( showDebugLogs ) Debug.Log( "Reset the animation of " + gameObject.name, this );
		m_isBalancing = false;

		if ( m_inConversation ) BeginWalking();

		if ( myAnimator != null ) {
			SafeSetBool( b_talking, m_inConversation );
			SafeSetBool( b_balancing, m_isBalancing );

			myAnimator.InterruptMatchTarget();
		}
	}

	protected virtual void Start() {
		if ( Application.isPlaying ) {
			if ( myAnimator != null ) {
				Debug.Log( string.Format( "Attempting to set {0} parameter on {1}.\nAnimator has param: {2}", f_cycleOffset, gameObject.name, HasParamater( f_cycleOffset ) ), this );
				// A random value in [0,1] gives each instance its own cycle offset when the
				// controller has that parameter.
				if ( HasParamater( f_cycleOffset ) ) {
					myAnimator.SetFloat( f_cycleOffset, Random.value );
				}
			}
		}
	}

	protected bool HasParamater( string paramaterName ) {
		bool output = false;

		if ( myAnimator != null ) {
			int count = myAnimator.parameterCount;
			// The name cache is rebuilt only when the parameter count differs, so a controller
			// swap with the same count keeps the old names.
			if ( animatorParamaters == null || animatorParamaters.Count != count ) {
				animatorParamaters = new List<string>( count );
				for ( int i = 0; i < count; i++ ) {
					animatorParamaters.Add( myAnimator.parameters[ i ].name );
				}
			}

			if ( animatorParamaters != null && animatorParamaters.Count > 0 ) {
				output = animatorParamaters.Contains( paramaterName );
			}
		}

		return output;
	}

	protected void SafeSetBool( string boolName, bool newValue ) {
		if ( HasParamater( boolName ) ) myAnimator.SetBool( boolName, newValue );
	}

	public virtual void UpdateTalkingBool( bool newBool ) {
		// Entering talking also crossfades into the listen state; the bool is then written without
		// the parameter check SafeSetBool uses.
		if ( !m_inConversation && newBool == true ) BeginTalking();

		if ( myAnimator != null ) myAnimator.SetBool( b_talking, newBool );
		else Debug.LogWarning( "No Animator", this );
	}

	public virtual void UpdateBalancingBool( bool newBool ) {
		if ( myAnimator != null ) {
			// Writes only on change, so repeated calls with the same value leave the animator
			// untouched.
			if ( newBool != m_isBalancing ) {
				m_isBalancing = newBool;
				myAnimator.SetBool( b_balancing, m_isBalancing );
			}
		} else
			Debug.LogWarning( "No Animator", this );
	}

	public void NewTemporaryRotationTarget( Vector3 newRot, C_OverrideRotation.RotationalMode rotMode, Object caller ) {
		Debug.Log( string.Format( "<color=pink>Got New Rotation for {0}; Current Rot:{1}, New Rot: {2}, Rotation Mode: {3}, Source: {4}</color>", gameObject.name, transform.eulerAngles, newRot, rotMode, caller.name ), this );
		if ( rotOverrides == null ) rotOverrides = new List<C_OverrideRotation>();
		// One override per caller: a repeat call reuses the entry and keeps the rotation captured
		// the first time, in local space for NewLocalRotation and in world space otherwise.
		C_OverrideRotation my_or = GetOverrideByCaller( caller );
		if ( my_or == null ) {
			if ( rotMode == C_OverrideRotation.RotationalMode.NewLocalRotation ) {
				my_or = new C_OverrideRotation( transform.localRotation, caller, rotMode );
			} else {
				my_or = new C_OverrideRotation( transform.rotation, caller, rotMode );
			}
			rotOverrides.Add( my_or );
		}

		if ( rotMode == C_OverrideRotation.RotationalMode.NewWorldRotation || rotMode == C_OverrideRotation.RotationalMode.NewLocalRotation ) {
			my_or.targetVector3 = newRot;
		} else {
			// For look-at modes the transform is turned briefly to read the resulting rotation,
			// then restored so the coroutine blends from where it was. The horizontal mode keeps
			// the target at the character's own height, so it only turns about the vertical axis.
			Quaternion tempStorage = transform.rotation;
			if ( rotMode == C_OverrideRotation.RotationalMode.NewLookAtTarget )
				transform.LookAt( newRot );
			else if ( rotMode == C_OverrideRotation.RotationalMode.NewHorizontalLookAtTarget ) {
				transform.LookAt( new Vector3( newRot.x, transform.position.y, newRot.z ) );
			}
			my_or.targetRotation = transform.rotation;
			transform.rotation = tempStorage;
		}
		StopCoroutine( "RotateOverTime" );
		StartCoroutine( RotateOverTime( my_or ) );
	}

	private IEnumerator RotateOverTime( C_OverrideRotation myOR ) {
		if ( myOR != null ) {
			float transitionTimeRemaining = rotationTransitionTime;
			Quaternion tempQ = Quaternion.identity;
			while ( transitionTimeRemaining > 0f ) {
				yield return new WaitForEndOfFrame();
				transitionTimeRemaining -= Time.deltaTime;
				// The lerp factor is time remaining over 0.3 s, so it moves from original toward
				// target; after 0.15 s it is 0.5, halfway between.
				tempQ = Quaternion.Lerp( myOR.targetRotation, myOR.originalRotation, Mathf.Clamp( transitionTimeRemaining, 0, rotationTransitionTime ) / rotationTransitionTime );
				if ( myOR.rotationalMode == C_OverrideRotation.RotationalMode.NewLocalRotation )
					transform.localRotation = tempQ;
				else
					transform.rotation = tempQ;

			}
			if ( myOR.rotationalMode == C_OverrideRotation.RotationalMode.NewLocalRotation )
				transform.localRotation = myOR.targetRotation;
			else
				transform.rotation = myOR.targetRotation;
		} else
			yield return null;
	}

	public void EndRotationalOverride( Object caller ) {
		int index = GetOverrideIndexByCaller( caller );
		if ( index >= 0 ) {
			// Ending the newest override blends from its target back to the rotation it replaced
			// and removes it.
			if ( index == rotOverrides.Count - 1 ) {
				// The temporary entry swaps roles: its start is the ending override's target and
				// its goal is that override's original rotation.
				C_OverrideRotation tempOR = new C_OverrideRotation( Quaternion.Euler( rotOverrides[ index ].targetVector3 ), caller, rotOverrides[ index ].rotationalMode );
				tempOR.targetRotation = rotOverrides[ index ].originalRotation;
				StopCoroutine( "RotateOverTime" );
				StartCoroutine( RotateOverTime( tempOR ) );
				rotOverrides.RemoveAt( index );
			} else {
				// Ending an older override moves nothing, and its stored original passes to the
				// next entry. When that entry ends later, the transform returns to the rotation
				// from before both; e.g. A holds R0 and B holds A's rotation, so ending A gives B
				// R0.
				rotOverrides[ index + 1 ].originalRotation = rotOverrides[ index ].originalRotation;
				rotOverrides.RemoveAt( index );
			}
		} else {
			if ( caller != null )
				Debug.LogWarning( "No rotational override from object: " + caller.name, this );
			else
				Debug.LogWarning( "Rotational override caller is null", this );
		}
	}


	[ContextMenu( "Start Talking Substate" )]
	public virtual void BeginTalking() {
		m_inConversation = true;
		// Crossfades over 0.25 s of fixed time into the sitting or standing listen state, chosen
		// by isSitting at call time.
		if ( myAnimator != null )
			myAnimator.CrossFadeInFixedTime( ( isSitting ) ? a_conversationSitting : a_conversation, .25f );
	}

	[ContextMenu( "Start Walking Substate" )]
	public virtual void BeginWalking() {
		m_inConversation = false;
		if ( myAnimator != null )
			myAnimator.CrossFadeInFixedTime( a_defaultMovement, .25f );
	}

	#region getter/setter
	private C_OverrideRotation GetOverrideByCaller( Object ob ) {
		C_OverrideRotation output = null;
		if ( ob != null && rotOverrides != null && rotOverrides.Count > 0 ) {
			// Scans from the newest entry and drops null entries on the way; a null caller matches
			// nothing.
			for ( int i = rotOverrides.Count - 1; i >= 0; i-- ) {
				if ( rotOverrides[ i ] == null )
					rotOverrides.RemoveAt( i );
				else if ( rotOverrides[ i ].callerObject == ob ) {
					output = rotOverrides[ i ];
					break;
				}
			}
		}
		return output;
	}

	/// <summary>
	/// Same scan as GetOverrideByCaller, but returns the index, or -1 when the caller has no entry.
	/// </summary>
	private int GetOverrideIndexByCaller( Object ob ) {
		int output = -1;
		if ( ob != null && rotOverrides != null && rotOverrides.Count > 0 ) {
			for ( int i = rotOverrides.Count - 1; i >= 0; i-- ) {
				if ( rotOverrides[ i ] == null )
					rotOverrides.RemoveAt( i );
				else if ( rotOverrides[ i ].callerObject == ob ) {
					output = i;
					break;
				}
			}
		}
		return output;
	}
	#endregion

}

/// <summary>
/// Holds one override: the rotation to return to, the requesting object, how the target was given,
/// and the target itself.
/// </summary>
public class C_OverrideRotation {
	public enum RotationalMode { NewWorldRotation, NewLocalRotation, NewLookAtTarget, NewHorizontalLookAtTarget }
	public Quaternion originalRotation;
	public Object callerObject;
	public RotationalMode rotationalMode;
	public Quaternion targetRotation;
	public C_OverrideRotation() { }

	public C_OverrideRotation( Quaternion newOR ) {
		this.originalRotation = newOR;
	}

	public C_OverrideRotation( Quaternion newOR, Object newC ) {
		this.originalRotation = newOR;
		this.callerObject = newC;
	}

	public C_OverrideRotation( Quaternion newOR, Object newC, RotationalMode newRM ) {
		this.originalRotation = newOR;
		this.callerObject = newC;
		this.rotationalMode = newRM;
	}

	/// <summary>
	/// Euler view of targetRotation; reading it back may give different but equivalent angles, e.g.
	/// 370 degrees comes back as 10.
	/// </summary>
	public Vector3 targetVector3 {
		get { return this.targetRotation.eulerAngles; }
		set { this.targetRotation = Quaternion.Euler( value ); }
	}
}

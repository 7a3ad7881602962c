/*
 * Code sets root motion through applyRootMotion, which marks the value dirty so OnAnimatorMove
 * copies it to the Animator on its next call. While enabled and not ignored, that callback applies
 * the built-in root motion itself.
 */
using UnityEngine;

public class ManualCharacterAnimation : CharacterAnimation {

	protected bool _ARMDirty;
	protected bool _ARM;
	public bool applyRootMotion {
		get {
			return _ARM;
		}
		set {
			_ARMDirty = true;
			_ARM = value;
	} }

	public bool ignoreBuiltinRootMotion;
	protected virtual void OnAnimatorMove() {
		if ( myAnimator != null ) {
            if ( applyRootMotion == true && !ignoreBuiltinRootMotion) {

                    myAnimator.ApplyBuiltinRootMotion();
            }

			if ( _ARMDirty ) {
				_ARMDirty = false;
				myAnimator.applyRootMotion = _ARM;


			}
		}
	}
}

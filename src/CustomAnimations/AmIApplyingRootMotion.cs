/*
 * Copies the Animator's applyRootMotion into three public flags during Update, LateUpdate and
 * FixedUpdate, so the inspector shows what each loop saw.
 */
using UnityEngine;

public class AmIApplyingRootMotion : MonoBehaviour {
    public Animator myAnimator;
    public bool updateApplied, lateUpdateApplied, fixedUpdateApplied;

    void Update() {
        if ( myAnimator != null )
            updateApplied = myAnimator.applyRootMotion;
    }

    void LateUpdate() {
        if ( myAnimator != null )
            lateUpdateApplied = myAnimator.applyRootMotion;
    }

    void FixedUpdate() {
        if ( myAnimator != null )
            fixedUpdateApplied = myAnimator.applyRootMotion;
    }

}

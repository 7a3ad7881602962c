/*
 * Drives the Scumsnout animator by cross-fading into Get_Hit on layer 0 and setting the Stunned
 * bool, and stores a root-motion value together with a dirty flag.
 */
using UnityEngine;
using UnityEngine.AI;

[ExecuteAlways]
public class ScumsnoutAnimation : CharacterAnimation
{

    #region Variables

    public Scumsnout_AI myAI;

    protected const string b_stunned = "Stunned";

    protected const string a_hit = "Get_Hit";


    protected Transform matchTargetTransform;


    #endregion

    #region Animation Controls


    public bool applyRootMotion
    {
        get
        {
            return _ARM;
        }
        // Every assignment sets _ARMDirty, even when the value has not changed.
        set
        {
            _ARMDirty = true;
            _ARM = value;
        }
    }
    protected bool _ARMDirty;
    protected bool _ARM;
    public bool ignoreBuiltinRootMotion;


    #endregion


    /// <summary>
    /// Sets the boss as stunned or not, and launches the get_hit animation
    /// </summary>
    public void GetHit(bool isStunned)
    {
        if (myAnimator != null)
        {
            myAnimator.CrossFadeInFixedTime(a_hit, 0.25f, 0);
            SetStunned(isStunned);
        }
    }


    /// <summary>
    /// Can be called alone to change the stun without replaying the hit animation.
    /// </summary>
    public void SetStunned(bool newStunned)
    {
        if (myAnimator != null)
        {
            myAnimator.SetBool(b_stunned, newStunned);
        }
    }
}

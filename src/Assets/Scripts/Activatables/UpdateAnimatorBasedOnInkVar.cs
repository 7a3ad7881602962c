/*
 * On activation, reads an ink story variable and blends an animator float parameter from its
 * current value to that value over animationBlendTime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UpdateAnimatorBasedOnInkVar : Activatable
{
    public Animator myAnimator;
    public string animatorParameterName;
    public string inkVarName;

    [Tooltip("Used for normalizing")]
    public int maxInkValue;

    public float animationBlendTime;

    public bool clampAnimatorValue;
    public bool normalize = true;

    /// <summary>
    /// Target value, normalized when enabled, which the blend coroutine reads.
    /// </summary>
    float inkVarValue;

    protected override void VirtualActivate()
    {
        base.VirtualActivate();

        if(null != myAnimator)
        {
            inkVarValue = Singleton<DialogManager>.instance.GetStoryVariable(inkVarName);

            if(normalize && maxInkValue != 0)
            {
                // Caps the value at maxInkValue and divides by it, e.g. 2 of 5 gives 0.4 and 7 of
                // 5 gives 1.
                inkVarValue = Mathf.Min(inkVarValue, maxInkValue) / maxInkValue;
            }

            StartCoroutine(SetAnimatorValue());
        }
    }

    IEnumerator SetAnimatorValue()
    {
        float startTime = Time.time;
        float blend = 0;
        float animatorStartValue = myAnimator.GetFloat(animatorParameterName);
        
        while(blend < 1)
        {
            yield return new WaitForEndOfFrame();

            // Blend is measured in elapsed time; Mathf.Lerp clamps the last overshoot, so the
            // parameter ends exactly on the target.
            blend = (Time.time - startTime) / animationBlendTime;
            float val = Mathf.Lerp(animatorStartValue, inkVarValue, blend);

            if(clampAnimatorValue)
            {
                val = Mathf.Clamp01(val);
            }

            myAnimator.SetFloat(animatorParameterName, val);

        }
    }
}

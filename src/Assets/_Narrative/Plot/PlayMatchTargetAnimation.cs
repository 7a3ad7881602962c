/*
 * On a press of triggerKey, fires an animator trigger and waits for the "Triggered" state. It then
 * matches the right hand to targetTransform with the given weights until matchTime, logging
 * progress and drawing a line from matchTransform to the target at each stage.
 */
using System.Collections;
using UnityEngine;

public class PlayMatchTargetAnimation : MonoBehaviour
{
    /// <summary>
    /// Each press starts a new coroutine, even if an earlier one is still running.
    /// </summary>
    public KeyCode triggerKey;
    public Animator myAnimator;
    public Transform targetTransform;
    public Transform matchTransform;

    public AvatarTarget myMatchTargetBone;
    public Vector3 positionWeight;
    [Range(0f, 1f)] public float matchTime;
    public float rotationWeight;
    public string triggerName;

    void Update()
    {
        if (Input.GetKeyDown(triggerKey))
        {
            StartCoroutine(PlayMatchAnimation());
        }
    }

    public IEnumerator PlayMatchAnimation()
    {
        myAnimator.SetTrigger(triggerName);
        Debug.Log("Matching target! Current percent complete: " + myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime);
        Debug.DrawLine(matchTransform.position, targetTransform.position, Color.red, 5);

        // MatchTarget acts on the current state, so it waits until the trigger has moved the
        // animator into it.
        yield return new WaitUntil(() => myAnimator.GetCurrentAnimatorStateInfo(0).IsName("Triggered"));

        myAnimator.MatchTarget(targetTransform.position, targetTransform.rotation,
                               AvatarTarget.RightHand, new MatchTargetWeightMask(positionWeight, rotationWeight),
                               myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime, matchTime);

        Debug.Log("Matching target! Current percent complete: " + myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime);
        Debug.DrawLine(matchTransform.position, targetTransform.position, Color.red, 5);

        // Waits for the state to end so the last log shows where the hand finished.
        yield return new WaitWhile(() => myAnimator.GetCurrentAnimatorStateInfo(0).IsName("Triggered"));

        Debug.Log("Matching target! Current percent complete: " + myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime);
        Debug.DrawLine(matchTransform.position, targetTransform.position, Color.red, 5);

        yield return new WaitForEndOfFrame();
    }
}

/*
 * Drives a screen-space reticle for the slingshot. With no target it sits at the screen centre at
 * 100x100, unrotated and white. When a target is set, a coroutine slides and grows the reticle
 * toward the target's screen position until lock progress reaches 1; after that it follows the
 * target in each LateUpdate and spins. While locked, the slingshot's Aiming state fades the
 * reticle to the ready size and tint, and leaving Aiming fades it back. A coroutine handle is
 * stored for each phase so only one of each runs, and changing the target or disabling the
 * component resets the lock state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TargetAlignment : MonoBehaviour
{
    public Camera myCamera;
    public Transform myTargetTransform;
    public RectTransform myRectTransform;
    public Image myTargetImage;
    public bool targetLocked;
    public bool targetReady;
    /// <summary>
    /// Rises at reticleLockSpeed per second and can pass 1 on the last step; it is both the loop
    /// bound and the Lerp factor in MoveToTarget.
    /// </summary>
    float targetLockProgress;

    Coroutine myMoveToTargetCoroutine;
    Coroutine myTargetReadyCoroutine;

    public void OnEnable()
    {
        if(myCamera == null)
        {
            myCamera = Camera.main;
        }
    }

    public void OnDisable()
    {
        targetLocked = false;
        targetReady = false;
        targetLockProgress = 0f;
        if(myMoveToTargetCoroutine != null)
        {
            StopCoroutine(myMoveToTargetCoroutine);
        }
        myMoveToTargetCoroutine = null;

        if (myTargetReadyCoroutine != null)
        {
            StopCoroutine(myTargetReadyCoroutine);
        }
        myTargetReadyCoroutine = null;
    }

    public void LateUpdate()
    {
        if (myCamera != null && myTargetTransform != null)
        {
            if (!targetLocked)
            {
                if (myMoveToTargetCoroutine == null)
                {
                    myMoveToTargetCoroutine = StartCoroutine(MoveToTarget());
                }
            }
            else // targetLocked
            {
                // WorldToScreenPoint gives pixel x and y with depth in z, and these are used
                // directly as the reticle position.
                transform.position = myCamera.WorldToScreenPoint(myTargetTransform.position);
                // Adds reticleLockRotationSpeed degrees every frame, not per second, wrapped into
                // 0 to 360.
                myRectTransform.eulerAngles = new Vector3(0, 0, (myRectTransform.eulerAngles.z + Singleton<SlingshotManager>.instance.reticleLockRotationSpeed) % 360f);
                if (Singleton<SlingshotManager>.instance.mySlingshot.State == Slingshot.SlingshotState.Aiming)
                {
                    // One handle guards both fades, so a ready fade and an unready fade never
                    // overlap; if the state flips mid-fade, the reverse fade starts only after the
                    // running one ends.
                    if (myTargetReadyCoroutine == null && !targetReady)
                    {
                        myTargetReadyCoroutine = StartCoroutine(TargetReady());
                    }
                }
                else
                {
                    if(myTargetReadyCoroutine == null && targetReady)
                    {
                        myTargetReadyCoroutine = StartCoroutine(TargetUnready());
                    }
                }
            }
        }
        else // no target
        {
            // Reset every frame while there is no camera or target, so the next target starts from
            // the centre at 100x100.
            transform.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f);
            targetLocked = false;
            targetReady = false;
            targetLockProgress = 0f;
            myRectTransform.sizeDelta = new Vector2(100f, 100f);
            myRectTransform.eulerAngles = Vector3.zero;
            myTargetImage.color = Color.white;
        }
    }

    public void SetTargetTransform(Transform newTransform)
    {
        // Lock state is reset here only when switching between two different non-null targets; a
        // null target is reset by LateUpdate's no-target branch instead.
        if(newTransform != null && myTargetTransform != null)
        {
            if(newTransform != myTargetTransform)
            {
                targetLocked = false;
                targetReady = false;
                targetLockProgress = 0f;
            }
        }
        myTargetTransform = newTransform;
    }

    IEnumerator MoveToTarget()
    {
        while (targetLockProgress < 1f && myTargetTransform != null)
        {
            // Lerps from the current position by a growing factor, so the reticle eases in: at
            // progress 0.5 it covers half the remaining distance in that frame.
            transform.position = Vector3.Lerp(transform.position, myCamera.WorldToScreenPoint(myTargetTransform.position), targetLockProgress);
            myRectTransform.sizeDelta = Vector2.Lerp(myRectTransform.sizeDelta,new Vector2(Singleton<SlingshotManager>.instance.reticleLockSize,Singleton<SlingshotManager>.instance.reticleLockSize), targetLockProgress);
            targetLockProgress += Time.deltaTime * Singleton<SlingshotManager>.instance.reticleLockSpeed;
            yield return new WaitForEndOfFrame(); 
        }

        // If the target was cleared mid-move, no lock is set. The handle is always cleared so
        // LateUpdate can start a new move.
        if (myTargetTransform != null)
        {
            targetLocked = true;
        }
        myMoveToTargetCoroutine = null;
    }

    IEnumerator TargetReady()
    {
        float transition = 0f;
        while (transition < 1f && myTargetTransform != null)
        {
            myRectTransform.sizeDelta = Vector2.Lerp(myRectTransform.sizeDelta, new Vector2(Singleton<SlingshotManager>.instance.reticleTargetReadySize, Singleton<SlingshotManager>.instance.reticleTargetReadySize), transition);
            myTargetImage.color = Color.Lerp(Color.white,  Singleton<SlingshotManager>.instance.reticleTargetReadyTint, transition);
            // The fade rises by 4 per second, so it takes about 0.25 s.
            transition += Time.deltaTime * 4f;
            yield return new WaitForEndOfFrame();
        }

        if (myTargetTransform != null)
        {
            targetReady = true;
        }
        myTargetReadyCoroutine = null;
    }

    IEnumerator TargetUnready()
    {
        float transition = 0f;
        while (transition < 1f && myTargetTransform != null)
        {
            myRectTransform.sizeDelta = Vector2.Lerp(myRectTransform.sizeDelta, new Vector2(Singleton<SlingshotManager>.instance.reticleLockSize, Singleton<SlingshotManager>.instance.reticleLockSize), transition);
            myTargetImage.color = Color.Lerp(Singleton<SlingshotManager>.instance.reticleTargetReadyTint, Color.white, transition);
            transition += Time.deltaTime * 4f;
            yield return new WaitForEndOfFrame();
        }

        // Unlike TargetReady, this clears targetReady even if the target vanished during the fade.
        targetReady = false;
        myTargetReadyCoroutine = null;
    }
}

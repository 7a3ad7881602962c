/*
 * Squeeze-through spot. On activation it turns on a transition camera, plays a 3D sound at the
 * spot, and turns the camera off again after transitionTime seconds.
 * SqueezethroughAnimationFinished can turn the camera off earlier. A checkpoint reset also turns
 * it off, so it does not stay live after a reset. The scent fields are not read by this class.
 */
using UnityEngine;
using System.Collections;
using Cinemachine;
using DarkTonic.MasterAudio;

public class MobilitySpot_SqueezeThrough : MobilitySpot
{
    [Header("Squeeze Through Specific Data")]
    public float transitionTime = 1.0f;
    public Transform endPoint;
    public CinemachineVirtualCameraBase transitionCamera;

    [SoundGroup]
    public string squeezeThroughSound;

    [Header("Scent Overriding Data")]
    public bool replaceScent;
    [Tooltip("The duration of the scent override, in seconds.\nFor positive values, the scent will revert after the time has passed.\nFor a value of 0, the scent will revert immediately.\nFor negative values, the scent will not revert until another scent override causes it to.")]
    public float duration;
    public ScentManager.ScentObjectType scentReplaceType;
    public ScentManager.ScentObjectFreshness scentReplaceFreshness;

    /// <summary>
    /// Subscribes on enable and unsubscribes on disable, so a disabled spot gets no reset callbacks
    /// and the static event stops holding a reference to it.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        SaveManager.checkPointResetStarted += SaveManager_checkPointResetStarted;
    }
    protected override void OnDisable()
    {
        base.OnDisable();
        SaveManager.checkPointResetStarted -= SaveManager_checkPointResetStarted;
    }
    void SaveManager_checkPointResetStarted()
    {
        // Guards against an unassigned camera, because a reset reaches every enabled spot,
        // including ones never used.
        if (transitionCamera != null && transitionCamera.gameObject != null)
        {
            transitionCamera.gameObject.SetActive(false);
        }
    }

    public override void Activate()
    {
        base.Activate();

        transitionCamera.gameObject.SetActive(true);

        MasterAudio.PlaySound3DAtTransformAndForget(squeezeThroughSound, transform, 1);

        StartCoroutine(WaitForAnimation());
    }

    /// <summary>
    /// Whichever of this method and WaitForAnimation runs first turns the camera off. When the
    /// other one runs, it sets the camera inactive again, which changes nothing.
    /// </summary>
    public void SqueezethroughAnimationFinished()
    {
        transitionCamera.gameObject.SetActive(false);
    }

    IEnumerator WaitForAnimation()
    {
        yield return new WaitForSeconds(transitionTime);
        transitionCamera.gameObject.SetActive(false);
    }
}

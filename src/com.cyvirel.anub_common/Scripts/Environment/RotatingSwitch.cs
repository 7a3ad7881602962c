/*
 * Turns a transform about its local X axis by one step on each activation, where a step is a full
 * turn divided by the number of entries in a revolving list. While it turns, it disables the
 * slingshot target collider and plays optional start and end animation clips and sounds. It then
 * snaps to the exact end angle and turns the collider back on. OnEnable subscribes to the
 * checkpoint reset event and OnDisable unsubscribes, so after a reset the tracked angle matches
 * the list's current index.
 */
using DarkTonic.MasterAudio;
using System.Collections;
using UnityEngine;

public class RotatingSwitch : Activatable
{
    [SerializeField]
    private float degreesPerSecond;
    [SerializeField]
    private RevolvingActivatableList revolvingActivatableList;
    [SerializeField]
    private Collider slingshotTargetCollider;
    [SerializeField]
    private Transform rotationTransform;

    [SerializeField]
    private Animation legacyAnimationComponent;
    [SerializeField]
    private AnimationClip initialSecondaryMotionAnimation;
    [SerializeField]
    private AnimationClip endingSecondaryMotionAnimation;

    [MasterAudio.SoundGroup]
    [SerializeField]
    private string initialSound;
    [MasterAudio.SoundGroup]
    [SerializeField]
    private string endingSound;

    /// <summary>
    /// Stays 0 when no list is set or the list is empty, and then Rotate exits at once.
    /// </summary>
    private float degreesPerRotation;
    private float degreesRotated;
    private bool colliderStartsOn;

    protected override void OnEnable()
    {
        base.OnEnable();

        if (revolvingActivatableList != null && revolvingActivatableList.rotatingList.Count != 0)
        {
            // E.g. 4 entries give 90 degrees per step.
            degreesPerRotation = 360.0f / revolvingActivatableList.rotatingList.Count;
        }
        Debug.Log(string.Format("DegreesPerRotation: {0}", degreesPerRotation));

        SaveManager.checkPointReset += SaveManagerOnCheckPointReset;

        if (slingshotTargetCollider != null)
        {
            colliderStartsOn = slingshotTargetCollider.enabled;
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        SaveManager.checkPointReset -= SaveManagerOnCheckPointReset;
    }

    private void SaveManagerOnCheckPointReset()
    {
        // The collider is forced back on only if it was enabled when this component was enabled.
        if (colliderStartsOn && slingshotTargetCollider != null)
        {
            slingshotTargetCollider.enabled = true;
        }

        if (revolvingActivatableList != null)
        {
            // Works the angle out again from the list index, e.g. index 2 with 90 degree steps
            // gives 180.
            degreesRotated = revolvingActivatableList.listIndexToActivate * degreesPerRotation;
        }
    }

    protected override void VirtualActivate()
    {
        base.VirtualActivate();
        StartCoroutine(Rotate());
    }

    IEnumerator Rotate()
    {
        if (degreesPerRotation <= 0.0f)
        {
            yield break;
        }

        if (slingshotTargetCollider != null)
        {
            slingshotTargetCollider.enabled = false;
        }

        if (legacyAnimationComponent != null && initialSecondaryMotionAnimation != null)
        {
            legacyAnimationComponent.Play(initialSecondaryMotionAnimation.name);
        }

        if (!string.IsNullOrEmpty(initialSound))
        {
            MasterAudio.PlaySound3DAtTransformAndForget(initialSound, transform);
        }

        float endingRotation = degreesRotated + degreesPerRotation;
        // E.g. 90 degrees at 45 degrees per second takes 2 seconds.
        float rotationTime = degreesPerRotation / degreesPerSecond;
        float time = 0.0f;

        while (time < rotationTime)
        {
            yield return null;
            time += Time.deltaTime;
            rotationTransform.Rotate(new Vector3(degreesPerSecond * Time.deltaTime, 0.0f, 0.0f), Space.Self);
        }

        // Set the rotation manually, so in the case where dt is so big that we skip a frame here, or have rounding errors, that we still have the right value.
        rotationTransform.localEulerAngles = new Vector3(endingRotation, 0, 0);
        // Wraps the tracked angle, e.g. 270 plus 90 becomes 0, while the snap above may use 360,
        // which is the same orientation.
        degreesRotated = (degreesRotated + degreesPerRotation) % 360.0f;

        if (legacyAnimationComponent != null && endingSecondaryMotionAnimation != null)
        {
            legacyAnimationComponent.Play(endingSecondaryMotionAnimation.name);
        }

        if (!string.IsNullOrEmpty(endingSound))
        {
            MasterAudio.PlaySound3DAtTransformAndForget(endingSound, transform);
        }

        if (slingshotTargetCollider != null)
        {
            slingshotTargetCollider.enabled = true;
        }
    }
}

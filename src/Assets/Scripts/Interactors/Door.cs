/*
 * Opens and closes a door either through an Animator's bool parameters or through legacy Animation
 * clips chosen by swing direction, with optional 3D open and close sounds. Open stores the
 * direction in invertedOpen so the next Close picks the matching closing clip, and OnEnable pushes
 * the open field into the Animator.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class Door : MonoBehaviour
{
    [field: SerializeField]
    public bool invertedOpen { get; protected set; }

    public bool debug;

    [Header("Legacy Animation Variables")]
    public Animation myLegacyAnimator;
    public AnimationClip openPositive;
    public AnimationClip closePositive;
    public AnimationClip openNegative;
    public AnimationClip closeNegative;

    [Space]
    public Animator myAnimator;
    public bool open;

    [Header("Door Audio SFX")]
    [SoundGroup]
    public string openDoorSound;
    [SoundGroup]
    public string closeDoorSound;

    protected virtual void OnEnable()
    {
        // Set Open value on door opening
        if(myAnimator)
            myAnimator.SetBool("Open", open);
    }

    [ContextMenu("Open")]
    public virtual void Open()
    {
        if (debug) UnityEngine.Debug.Log("Door.Open()", this);
        // Reuses the last stored direction, so the door swings the same way it did before.
        Open(invertedOpen);
    }

    public virtual void Open(bool invertOpenDirection, bool playSound = true)
    {
        if (debug) UnityEngine.Debug.Log("Door.Open(" + invertOpenDirection + ")", this);
        invertedOpen = invertOpenDirection;

        open = true;

        // Play opening door sound
        if (playSound && openDoorSound != null)
        {
            MasterAudio.PlaySound3DAtTransformAndForget(this.openDoorSound, base.transform);
        }

        // Open up the Animation
        if (myAnimator != null)
        {
            // Open Positive is true when the direction is not inverted and is set before the Open
            // bool.
            myAnimator.SetBool("Open Positive", !invertedOpen);
            myAnimator.SetBool("Open", true);
        }
        else
        {
            if (invertedOpen == false)
            {
                if (myLegacyAnimator != null && openPositive != null)
                {
                    myLegacyAnimator.Play(openPositive.name);
                }
            }
            else
            {
                if (myLegacyAnimator != null && openNegative != null)
                {
                    myLegacyAnimator.Play(openNegative.name);
                }
            }
        }
    }

    [ContextMenu("Close")]
    public virtual void Close(bool playSound = true)
    {
        if (debug) UnityEngine.Debug.Log("Door.Close()", this);
        open = false;

        // Play Door closed sound
        if (playSound && closeDoorSound != null)
        {
            MasterAudio.PlaySound3DAtTransformAndForget(this.closeDoorSound, base.transform);
        }

        // Close Animation
        if (myAnimator != null)
        {
            myAnimator.SetBool("Open", false);
        }
        else
        {
            // Picks the closing clip for the direction stored by the last Open, so a door opened
            // negatively closes with closeNegative.
            if (invertedOpen == false)
            {
                if (myLegacyAnimator != null && closePositive != null)
                {
                    myLegacyAnimator.Play(closePositive.name);
                }
            }
            else
            {
                if (myLegacyAnimator != null && closeNegative != null)
                {
                    myLegacyAnimator.Play(closeNegative.name);
                }
            }
        }
    }
}

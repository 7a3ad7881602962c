/*
 * A door that can be locked. The locked property stores the state and pushes it to the Animator
 * bool, or plays a legacy lock or unlock clip when there is no Animator. Lock and Unlock also
 * toggle the NavMeshObstacle on the doorway and play sounds, and Open passes through to Door only
 * while unlocked. While the door is enabled, dialogue story actions can lock or unlock it through
 * a subscription added in OnEnable and removed in OnDisable.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

#pragma warning disable 0618

public class LockableDoor : Door
{
    string lockBool = "Locked"; // The corresponding variable inside of the Animator

    [Header("Lockable Door Legacy Animation Variables")]
    public AnimationClip unlockAnimation;
    public AnimationClip lockAnimation;

    [Header("Lockable Door Audio SFX")]
    [SoundGroup]
    public string try_locked_door;
    [SoundGroup]
    public string doorOpenFailSound;
    [SoundGroup]
    public string lockDoorSound;
    [SoundGroup]
    public string unlockDoorSound;

    [SerializeField]
    private bool m_Locked = false;
    /// <summary>
    /// Setting the property always re-applies the animation state, even when the value is
    /// unchanged.
    /// </summary>
    public bool locked
    {
        get
        {
            return m_Locked;
        }
        set
        {
            m_Locked = value;

            if (myAnimator != null)
            {
                myAnimator.SetBool(lockBool, m_Locked);
            }
            else
            {
                // Legacy animation system
                PlayLockLegacyAnimation(value);
            }
        }
    }


    public string[] keys;

    /// <summary>
    /// Mirrors the locked state, so navigation agents treat the doorway as blocked only while the
    /// door is locked.
    /// </summary>
    public UnityEngine.AI.NavMeshObstacle doorCarveObject;

    protected override void OnEnable()
    {
        base.OnEnable();
        DialogManager.storyAction += StoryAction;

        if (doorCarveObject != null)
        {
            doorCarveObject.enabled = locked;
        }

        locked = m_Locked;    // In case the script was changed from inspector
    }

    void OnDisable()
    {
        DialogManager.storyAction -= StoryAction;
    }

    void StoryAction(string action)
    {
        if (debug) { Debug.Log("LockableDoor.StorySction(" + action + ")", this); }

        // Only these two action strings are handled; any other action is ignored.
        if (action == "unlock_entry_door")
        {
            Unlock();
        }
        else if (action == "lock_entry_door")
        {
            Lock();
        }
    }


    public void ToggleLock()
    {
        if (debug) { Debug.Log("LockableDoor.ToggleLock()", this); }

        if (locked) Unlock();
        else Lock();
    }

    [ContextMenu("Lock")]
    public void Lock()
    {
        if (debug) { Debug.Log("LockableDoor.Lock()", this); }

        locked = true;

        if (doorCarveObject != null) doorCarveObject.enabled = true;

        if (lockDoorSound != null)
        {
            MasterAudio.PlaySound3DAtTransformAndForget(lockDoorSound, transform);
        }
    }

    [ContextMenu("Unlock")]
    public void Unlock()
    {
        if (debug) { Debug.Log("LockableDoor.Unlock()", this); }

        locked = false;

        if (doorCarveObject != null) doorCarveObject.enabled = false;

        if (unlockDoorSound != null)
        {
            MasterAudio.PlaySound3DAtTransformAndForget(unlockDoorSound, transform);
        }
    }

    public override void Open()
    {
        Open(false);
    }

    /// <summary>
    /// When the door is locked, fail sounds play only if playSound is true. try_locked_door plays
    /// as a non-positional sound, and only when it is neither null nor empty; doorOpenFailSound
    /// plays at the door.
    /// </summary>
    public override void Open(bool invertOpenDirection, bool playSound = true)
    {
        if (debug) { Debug.Log("LockableDoor.Open(" + invertOpenDirection + ")", this); }

        if (!locked)
        {
            base.Open(invertOpenDirection);
        }
        else
        {
            if (playSound && doorOpenFailSound != null)
            {
                if (!string.IsNullOrEmpty(try_locked_door))
                {MasterAudio.PlaySound(try_locked_door);}

                MasterAudio.PlaySound3DAtTransformAndForget(doorOpenFailSound, transform);
            }
        }
    }

    void PlayLockLegacyAnimation(bool lockState)
    {
        // Without a legacy animation component nothing plays; a missing clip for the requested
        // state is also skipped.
        if (myLegacyAnimator == null) { return; }

        if (lockState)
        {
            if (lockAnimation != null)
            {
                myLegacyAnimator.Play(lockAnimation.name);
            }
        }
        else
        {
            if (unlockAnimation != null)
            {
                myLegacyAnimator.Play(unlockAnimation.name);
            }
        }
    }
}

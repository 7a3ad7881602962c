/*
 * Plays storm cloud clips on a legacy Animation component and a delayed thunder sound. Start
 * registers every clip from both arrays under its own name; PlayAnimationByString relies on this,
 * since it plays nothing for a name the component lacks. Clips are chosen by index or at random,
 * then played at once or queued. QueuRandomAfterDelay waits twice thunderDelay before queuing, and
 * PlayDelayedSound plays the sound group at soundHack after thunderDelay.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;
using UnityEngine.Animations;


public class StormCloudAnimationCycler : MonoBehaviour {
    public Animation myLegacyAnimationController;
    public AnimationClip[] randomAnimations; // Need to make sure all clips are added to the animation controller, or this won't work.
    public AnimationClip[] specificAnimations;

    [SoundGroup]
    public string sounds;
    public float thunderDelay;
    public Transform soundHack;


    void Start()
    {
        //make sure the animations are added...

        if (myLegacyAnimationController != null)
        {
            for (int i = 0; i < randomAnimations.Length; i++)
            {
                // Clips already present are skipped, so each name is added at most once.
                if (myLegacyAnimationController.GetClip(randomAnimations[i].name) == null)
                {
                    myLegacyAnimationController.AddClip(randomAnimations[i], randomAnimations[i].name);
                }
            }

            for (int i = 0; i < specificAnimations.Length; i++)
            {
                if (myLegacyAnimationController.GetClip(specificAnimations[i].name) == null)
                {
                    myLegacyAnimationController.AddClip(specificAnimations[i], specificAnimations[i].name);
                }
            }
        }


    }

    public void QueuRandomAfterDelay()
    {
        StartCoroutine(AnimationDelay());
    }

    IEnumerator AnimationDelay()
    {
        // With thunderDelay 1.5 this waits 3 seconds, twice the sound's delay.
        yield return new WaitForSeconds(2 * thunderDelay);
        QueuRandom();
    }

    public void QueuRandom()
    {
        // Pick one of the random animations, mark it as Queued.
        PlayRandomAnimationAtIndex(Random.Range(0, randomAnimations.Length), true);
    }

    public void PlayRandomAnimationAtIndex(int index, bool queu = false)
    {
        // Out-of-range indexes and empty slots are ignored without playing anything.
        if (index >= 0 && index < randomAnimations.Length && randomAnimations[index] != null)
        {
            PlayAnimationByString(randomAnimations[index].name, queu);
        }
    }

    public void PlaySpecificAnimationAtIndex(int index, bool queu = false)
    {
        if (index >= 0 && index < specificAnimations.Length && specificAnimations[index] != null)
        {
            PlayAnimationByString(specificAnimations[index].name, queu);
        }
    }

    void PlayAnimationByString(string animationName, bool queu = false)
    {
        if (myLegacyAnimationController != null && myLegacyAnimationController.GetClip(animationName) != null)
        {
            if (queu)
            {
                // PlayQueued starts the clip after the current one finishes, whereas Play switches
                // at once.
                myLegacyAnimationController.PlayQueued(animationName);
            }
            else
            {
                myLegacyAnimationController.Play(animationName);
            }
        }
    }


    public void PlayDelayedSound()
    {
        StartCoroutine(SoundDelay(thunderDelay));
    }

    public IEnumerator SoundDelay(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        PlaySound();
    }

    void PlaySound()
    {
        // The literal [None] skips playback; any other group is played once at soundHack's
        // position.
        if (sounds != "[None]")
        {
            MasterAudio.PlaySound3DAtTransformAndForget(sounds, soundHack);
        }
    }

}

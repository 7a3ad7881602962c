/*
 * Maps each scout action to a sound group chosen in the inspector, then plays or stops it at the
 * given transform through the base class's PlaySoundAt and StopSoundAt. The slingshot draw sound
 * is the one that can keep running. Deactivating, cancelling and firing each stop it at the same
 * source before playing their own sound, so the draw is cut off when the pull ends.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

// The scout's own sounds: wall slides, ledges, the whistle and the slingshot.
public class PlayerScoutAudio : PlayerBaseAudio
{
    [Header("Climbing")]
    [SoundGroup]
    public string slidingDownWallSound;
    [SoundGroup]
    public string grabLedgeSound;
    [SoundGroup]
    public string climbUpLedgeSound;

    [Header("Whistle")]
    [SoundGroup]
    public string whistleSound;

    [Header("Slingshot")]
    [SoundGroup]
    public string slingshotActivateSound;
    [SoundGroup]
    public string slingshotDeactivateSound;
    [SoundGroup]
    public string slingshotDrawSound;
    [SoundGroup]
    public string slingshotFireSound;
    [SoundGroup]
    public string slingshotCancelSound;

    public void PlaySlidingDownWallSound(Transform source)
    {
        PlaySoundAt(slidingDownWallSound, source);
    }

    // True once the slide sound is stopped.
    public bool StopSlidingDownWallSound(Transform source)
    {
        return StopSoundAt(slidingDownWallSound, source);
    }

    public void PlayGrabLedgeSound(Transform source)
    {
        PlaySoundAt(grabLedgeSound, source);
    }

    public void PlayClimbUpLedgeSound(Transform source)
    {
        PlaySoundAt(climbUpLedgeSound, source);
    }

    public void PlayWhistleSound(Transform source)
    {
        PlaySoundAt(whistleSound, source);
    }

    public void PlaySlingshotActivateSound(Transform source)
    {
        PlaySoundAt(slingshotActivateSound, source);
    }

    public void PlaySlingshotDeactivateSound(Transform source)
    {
        // The draw may still be sounding if the slingshot is put away mid-pull, so it is stopped
        // before the deactivate sound.
        StopSoundAt(slingshotDrawSound, source);
        PlaySoundAt(slingshotDeactivateSound, source);
    }

    // True when the draw sound started, so the slingshot plays it once per pull.
    public bool PlaySlingshotDrawSound(Transform source)
    {
        return PlaySoundAt(slingshotDrawSound, source);
    }

    public void PlaySlingshotCancelSound(Transform source)
    {
        StopSoundAt(slingshotDrawSound, source);
        PlaySoundAt(slingshotCancelSound, source);
    }

    public void PlaySlingshotFireSFX(Transform source)
    {
        // Same order as cancel: stop the draw, then play the release sound, both at one source.
        StopSoundAt(slingshotDrawSound, source);
        PlaySoundAt(slingshotFireSound, source);
    }
}

using DarkTonic.MasterAudio;
using UnityEngine;

// The sounds every player character makes, played through Master Audio.
public class PlayerBaseAudio : MonoBehaviour
{
    [SoundGroup]
    public string rollingSound;

    public void PlayRollingSound(Transform source)
    {
        PlaySoundAt(rollingSound, source);
    }

    // Plays the group at the source if it is named; false when nothing was played.
    protected bool PlaySoundAt(string soundGroup, Transform source)
    {
        if (string.IsNullOrEmpty(soundGroup))
        {
            return false;
        }
        PlaySoundResult result = MasterAudio.PlaySound3DFollowTransform(soundGroup, source);
        return result != null && result.ActingVariation != null;
    }

    protected bool StopSoundAt(string soundGroup, Transform source)
    {
        if (string.IsNullOrEmpty(soundGroup) || MasterAudio.Instance == null)
        {
            return false;
        }
        MasterAudio.StopSoundGroupOfTransform(source, soundGroup);
        return true;
    }
}

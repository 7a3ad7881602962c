/*
 * When activated, plays the named MasterAudio sound group in 3D at the chosen GameObject's
 * transform, and plays nothing if no group name is set.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class PlayAudioGroup : Activatable
{
    [SoundGroup]
    public string audioToPlay;
    public GameObject playSoundAtGameObject;

    protected override void VirtualActivate()
    {
        if (debug)
        {
            Debug.Log("PlayAudioGroup.VirtualActivate()", this);
        }

        if (!string.IsNullOrEmpty(audioToPlay))
        {
            // The "AndForget" call keeps no handle, so nothing here can stop or track the sound
            // once it starts.
            MasterAudio.PlaySound3DAtTransformAndForget(audioToPlay, playSoundAtGameObject.transform);
        }
    }
}

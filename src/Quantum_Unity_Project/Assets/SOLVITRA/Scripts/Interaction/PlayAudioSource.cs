/*
 * Plays the assigned AudioSource each time the Activatable base triggers activation.
 */
using UnityEngine;

public class PlayAudioSource : Activatable
{
    protected override void VirtualActivate()
    {
        if (debug)
        {
            Debug.Log("PlayAudioSource.VirtualActivate()", this);
        }

        // With no source assigned, activation does nothing beyond the optional debug log.
        if (myAudioSource != null)
        {
            myAudioSource.Play();
        }
    }

    public AudioSource myAudioSource;
}

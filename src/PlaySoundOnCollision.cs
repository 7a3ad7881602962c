/*
 * Plays a MasterAudio sound group at this object on each new collision, unless no group name is
 * set.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class PlaySoundOnCollision : MonoBehaviour
{
    [SoundGroup]
    public string collisionSound;

    void OnCollisionEnter(Collision collision)
    {
        if (collisionSound != "")
        {
            MasterAudio.PlaySound3DAtTransformAndForget(collisionSound, transform);
        }
    }
}

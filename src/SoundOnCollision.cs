/*
 * Plays collisionSound at this object when it hits a non-trigger collider on layer 0, Unity's
 * Default layer. Other layers make no sound.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class SoundOnCollision : MonoBehaviour {

    [SoundGroup]
    public string collisionSound;

    private void OnCollisionEnter(Collision collision)
    {
        if (!string.IsNullOrEmpty(collisionSound))
        {
            if (collision.collider.gameObject.layer == 0 && !collision.collider.isTrigger)
            {
                MasterAudio.PlaySound3DAtTransformAndForget(collisionSound, transform);
            }
        }
    }
}

/*
 * Plays the assigned particle system when PlayBurst is called and does nothing if none is
 * assigned.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ParticleBurstScript : MonoBehaviour {

    public ParticleSystem targetSystem;

    public void PlayBurst()
    {
        if (targetSystem != null)
        {
            targetSystem.Play();
        }
    }
}

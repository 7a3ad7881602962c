/*
 * Clears all live particles of this object's particle system when the save manager signals a
 * checkpoint reset, stops the system, and replays it three real-time seconds later. The handler is
 * subscribed in OnEnable and removed in OnDisable, so only enabled objects react to a reset.
 */
using System.Collections;
using UnityEngine;

public class ResetParticlesOnLoadCheckpoint : MonoBehaviour
{
    public ParticleSystem myPS;
    ParticleSystem.Particle[] theParticles;

    void OnEnable()
    {
        myPS = gameObject.GetComponent<ParticleSystem>();
        SaveManager.checkPointResetStarted += CheckPointResetStarted;
    }
    void OnDisable() { SaveManager.checkPointResetStarted -= CheckPointResetStarted; }

    void CheckPointResetStarted()
    {
        // The buffer grows to the system's maximum particle count so GetParticles can copy every
        // live particle.
        if (theParticles == null || theParticles.Length < myPS.main.maxParticles)
        {
            theParticles = new ParticleSystem.Particle[myPS.main.maxParticles];
        }
        int numParticlesAlive = myPS.GetParticles(theParticles);

        // Change only the particles that are alive
        for (int i = 0; i < numParticlesAlive; i++)
        {
            // A negative remaining lifetime expires each particle once the array is written back.
            theParticles[i].remainingLifetime = -1;
        }
        myPS.SetParticles(theParticles, numParticlesAlive);
        myPS.Stop();

        StartCoroutine(RestartParticlesAfterASyncDelay(3f));

    }
    IEnumerator RestartParticlesAfterASyncDelay(float delay)
    {
        // Real-time waiting still finishes if Time.timeScale is zero during the reset.
        yield return new WaitForSecondsRealtime(delay);
        myPS.Play();
    }
    IEnumerator RestartParticlesAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        myPS.Play();
    }
}

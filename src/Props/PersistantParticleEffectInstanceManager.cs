/*
 * Emits particles from one set of particle systems at several stored positions each frame. It
 * moves this object to each position in turn with its optional size and rotation, so one set of
 * systems draws many effect instances. Emission counts come from each system's emission rate and
 * its leftover time, and the pause event stops emission.
 */
using System.Collections.Generic;
using UnityEngine;

public class PersistantParticleEffectInstanceManager : MonoBehaviour
{
    public List<ParticleSystem> myParticleSystems;

    public List<Vector3> explosionPositions;

    public List<float> sizes;
    public List<Quaternion> rotations;
    public bool paused = false;

    public List<float> rolloverTime;

    public void OnEnable()
    {
        PauseManager.pauseEvent += PauseUnpause;
    }

    public void OnDisable()
    {
        PauseManager.pauseEvent -= PauseUnpause;
    }

    public void PauseUnpause(bool isPaused)
    {
        paused = isPaused;
    }

    public void Start()
    {
        // One leftover-time entry per particle system, starting at zero, indexed the same as
        // myParticleSystems.
        rolloverTime = new List<float>();

        while (rolloverTime.Count < myParticleSystems.Count)
        {
            rolloverTime.Add(0f);
        }
    }

    public void EmitMe()
    {
        for (int i = 0; i < explosionPositions.Count; i++)
        {
            transform.position = explosionPositions[i];

            // Sizes and rotations may be shorter than the position list; missing entries keep the
            // transform value from the previous position.
            if (sizes.Count > i)
            {
                transform.localScale = Vector3.one * sizes[i];
            }

            if(rotations.Count > i)
            {
                transform.rotation = rotations[i];
            }

            for (int j = 0; j < myParticleSystems.Count; j++)
            {
                ParticleSystem particle = myParticleSystems[j];
                if (particle != null)
                {
                    float startSize = particle.startSize;
                    float startSpeed = particle.startSpeed;
                    if (sizes.Count > i)
                    {
                        // Size and speed are scaled for this instance and restored after Emit, so
                        // the scaling never builds up across instances or frames.
                        particle.startSize = sizes[i] * startSize;
                        particle.startSpeed = sizes[i] * startSpeed;
                    }

                    // This runs once per position, so each system's leftover time grows by
                    // deltaTime for every position each frame.
                    particle.Emit(SpawnParticleCount(Time.deltaTime, j));

                    particle.startSize = startSize;
                    particle.startSpeed = startSpeed;
                }
            }
        }
    }

    public int SpawnParticleCount(float deltaTime, int index)
    {
        int retVal = 0;

        if (index >= 0  && index < rolloverTime.Count)
        {
            rolloverTime[index] += deltaTime;
            // Whole particles owed are emitted and their time is subtracted, keeping the fraction:
            // rate 30 and 0.05 seconds give 1.5, so 1 particle is emitted and 0.05 - 1/30 ≈ 0.0167
            // is carried over.
            if (rolloverTime[index] * myParticleSystems[index].emissionRate >= 1)
            {
                retVal = Mathf.FloorToInt(rolloverTime[index] * myParticleSystems[index].emissionRate);
                rolloverTime[index] -=  retVal / myParticleSystems[index].emissionRate;
            }
        }


        return retVal;
    }

    public void LateUpdate()
    {
        if(explosionPositions.Count > 0 && !paused)
        {
            EmitMe();
            EnsureRender();
        }
    }

    public void EnsureRender()
    {
        
    }
}

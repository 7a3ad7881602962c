/*
 * Queues particles handed in by other code and, each LateUpdate, re-emits a thinned subset of them
 * through its own particle system. It then parks itself just in front of a camera. The renderer of
 * that system starts hidden and is shown or hidden only by the Smell.playerActiveSmell event.
 * Because the starting index rotates with currentSkip, successive frames sample different
 * particles from the queued batches.
 */
using System.Collections.Generic;
using UnityEngine;

public class PixieTrailEffect : MonoBehaviour
{
    public ParticleSystem myPS;
    public int skipCount = 4;
    public int currentSkip; 
    private List<ParticleSystem.Particle> particlesToSpawn;

    public bool rendering;

    public Camera myRenderCamera;

    public ParticleSystem.EmitParams baseParams;

    // Start is called before the first frame update
    public void Start()
    {
        // Falls back to the main camera so EnsureRender has something to follow. If neither is
        // set, the object stays where it is.
        if (myRenderCamera == null)
        {
            myRenderCamera = Camera.main;
        }
        particlesToSpawn = new List<ParticleSystem.Particle>();
        ParticleSystemRenderer renderer = null;
        // The trail is hidden from the start. It only shows once PlayerActiveSmell(true) turns the
        // renderer back on.
        if (myPS != null)
        {
            renderer = myPS.GetComponent(typeof(ParticleSystemRenderer)) as ParticleSystemRenderer;
            if (renderer != null)
            {
                renderer.enabled = false;
            }
        }
    }

    /// <summary>
    /// Batches from several callers in one frame pile up, and all of them are sampled in the next
    /// LateUpdate. A null list is ignored and leaves rendering unchanged.
    /// </summary>
    public void AddParticlesToSpawn(List<ParticleSystem.Particle> newParticles)
    {
        if (newParticles != null)
        {
            if (particlesToSpawn == null)
            {
                particlesToSpawn = new List<ParticleSystem.Particle>();
            }
            particlesToSpawn.AddRange(newParticles);
            rendering = true;
        }
    }

    /// <summary>
    /// Writes the particle's position, velocity and seed into the shared baseParams, so any other
    /// values already set there carry over to every emission. applyShapeToPosition adds the
    /// system's shape offset on top of the copied position.
    /// </summary>
    public virtual void EmitMe(ParticleSystem.Particle p)
    {
        if (p.startColor.a > 0) //will not emit fully transparent particles
        {
            baseParams.position = p.position;
            baseParams.velocity = p.velocity;
            baseParams.applyShapeToPosition = true;
            baseParams.randomSeed = p.randomSeed;

            myPS.Emit(baseParams, 1);
        }
        
    }

    void LateUpdate()
    {
        // skipCount must be at least 1, since the loop steps down by it and the modulo divides by
        // it.
        if (particlesToSpawn.Count > 0)
        {
            // Takes every skipCount-th particle, walking back from the end. Example: Count 10,
            // currentSkip 1, skipCount 4 gives count 8, so indices 8, 4 and 0 are emitted. On the
            // next frame currentSkip is 2, which yields 7, 3.
            int count = particlesToSpawn.Count - (1+ currentSkip);
            while (count >= 0)
            {
                EmitMe(particlesToSpawn[count]);
                count -= skipCount;
            }
            particlesToSpawn.Clear();
        }
        else
        {
            rendering = false;
        }

        currentSkip = (currentSkip + 1) % skipCount;

        EnsureRender();
    }

    public void EnsureRender()
    {
        if (myRenderCamera != null)
        {
            // Puts the object 2 units beyond the near clip plane along the camera's forward axis.
            // With a near plane of 0.3 that is 2.3 units ahead, which keeps the emitter in view.
            transform.position = myRenderCamera.transform.TransformPoint(Vector3.forward * (2 + myRenderCamera.nearClipPlane));
        }
    }

    void OnEnable()
    {
        // Subscribes in OnEnable and unsubscribes in OnDisable, so the static events never hold a
        // disabled instance.
        Smell.playerActiveSmell += PlayerActiveSmell;
        ScentManager.scentLearned += ScentLearned;
    }

    void OnDisable()
    {
        Smell.playerActiveSmell -= PlayerActiveSmell;
        ScentManager.scentLearned -= ScentLearned;
    }

    void PlayerActiveSmell(bool turnOn)
    {
        ParticleSystemRenderer renderer = null;
        if (myPS != null)
        {
            renderer = myPS.GetComponent(typeof(ParticleSystemRenderer)) as ParticleSystemRenderer;
            if (renderer != null)
            {
                renderer.enabled = turnOn;
            }
        }
    }

    void ScentLearned(ScentManager.ScentObjectType scentLearned)
    {
    }

    protected bool IsUnknownScent(uint randomSeed)
    {
        bool isUnknown = false;
        // Returns true only for the seed value 47.
        if (randomSeed == 47)
        {
            isUnknown = true;
        }
        return isUnknown;
    }
}

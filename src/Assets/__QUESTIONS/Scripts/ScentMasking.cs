/*
 * Destroys far scent particles that enter this object's trigger, except for scent types listed in
 * scentsToKeep. Start scans the scene once for every ScentEmitterTrigger and keeps the far
 * particle systems of those whose type is not kept. OnParticleTrigger then ends the life of each
 * such system's entering particles. The list is built only in Start, so emitters created later are
 * not masked.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScentMasking : MonoBehaviour {

    public ScentManager.ScentObjectType[] scentsToKeep;
    ParticleSystem[] scentEmitters;

    // Start is called before the first frame update
    void Start () {
        ScentEmitterTrigger[] emitters = FindObjectsOfType<ScentEmitterTrigger>();
        // The array is sized for the worst case, where every emitter is masked, and is trimmed to
        // the real count after the loop.
        scentEmitters = new ParticleSystem[emitters.Length];
        int s = 0;
        for (int e = 0; e < emitters.Length; e++) {
            bool removeThisOne = true;
            foreach (ScentManager.ScentObjectType keep in scentsToKeep) {
                if (keep == emitters[e].myScentType) {
                    removeThisOne = false;
                }
            }
            if (removeThisOne) {
                scentEmitters[s++] = emitters[e].myFarParticleSystem;
            }
        }
        // s counts only the masked emitters. For example, 5 emitters with 2 kept types give s = 3,
        // and the array shrinks to 3.
        System.Array.Resize(ref scentEmitters, s);
    }

    private void OnParticleTrigger () {
        foreach (ParticleSystem scentEmitter in scentEmitters) {
            List<ParticleSystem.Particle> getTrig = new List<ParticleSystem.Particle>();
            int exiters = ParticlePhysicsExtensions.GetTriggerParticles(scentEmitter, ParticleSystemTriggerEventType.Enter, getTrig);
            for (int p = 0; p < exiters; p++) {
                // Particle is a struct, so the copy is changed and then stored back into the list.
                ParticleSystem.Particle p_temp = getTrig[p];
                p_temp.remainingLifetime = 0;
                getTrig[p] = p_temp;
            }
            // The lifetimes only take effect when the changed list is written back to the particle
            // system.
            ParticlePhysicsExtensions.SetTriggerParticles(scentEmitter, ParticleSystemTriggerEventType.Enter, getTrig);
        }
    }
}

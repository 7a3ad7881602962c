/*
 * Turns scent particles that touch this object into detections. Particles entering the trigger are
 * removed at once. On a particle collision, the emitting system's parent is checked for a
 * ScentEmitter, and that emitter's scent type, its GameObject and a rotation are passed to myNose.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScentDetection : MonoBehaviour {
    public bool debug;

    public Smell myNose;

    public bool overrideRotation;

    public Vector3 customRotation;

    void OnParticleTrigger() {
        ParticleSystem particleSystem = GetComponent<ParticleSystem>();
        List<ParticleSystem.Particle> enter = new List<ParticleSystem.Particle>();
        int numEnter = particleSystem.GetTriggerParticles(ParticleSystemTriggerEventType.Enter, enter);
        for (int i = 0; i < numEnter; i++) {
            ParticleSystem.Particle p = enter[i];
            // Particles are structs, so the zeroed lifetime takes effect only because each copy is
            // written back to the list and the list is handed to SetTriggerParticles.
            p.remainingLifetime = 0f;
            enter[i] = p;
        }
        particleSystem.SetTriggerParticles(ParticleSystemTriggerEventType.Enter, enter);
    }

    void OnParticleCollision(GameObject other) {
        if (debug) {
            Debug.Log("ScentDetection.OnParticleCollision(" + other.name + ")");
        }
        ParticleSystem otherPS = other.GetComponent<ParticleSystem>();
        if (otherPS != null) {
            // Only a ScentEmitter on the particle system's parent counts. ScentEmitterTrigger does
            // not derive from ScentEmitter, so collisions from its particles are ignored here.
            ScentEmitter otherEmitter = otherPS.transform.parent != null ? otherPS.transform.parent.GetComponent<ScentEmitter>() : null;
            if (otherEmitter != null) {
                // The rotation is either the configured customRotation or this object's local
                // Euler angles.
                Vector3 myRot = overrideRotation ? customRotation : this.transform.localEulerAngles;
                myNose.DetectScent(otherEmitter.myScentType, other.transform.parent.gameObject, myRot);
            }
        }
    }
}

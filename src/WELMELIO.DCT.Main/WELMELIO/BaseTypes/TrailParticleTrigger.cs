/*
 * Forwards particle trigger hits from the attached particle system to the
 * TrailParticleTriggerManager singleton. Start launches a coroutine that turns on the trigger
 * module after one second. From then on, OnParticleTrigger passes the first particle entering a
 * trigger volume to ParticleDetected. While enabled, the component also listens to the manager's
 * static addCollider event.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(ParticleSystem))]
public class TrailParticleTrigger : MonoBehaviour
{
    public bool debug = false;

    void OnEnable()
    {
        TrailParticleTriggerManager.addCollider += TrailParticleTriggerManager_addCollider;
    }

    void OnDisable()
    {
        // Unsubscribing here keeps the static event from holding and calling a disabled or
        // destroyed component.
        TrailParticleTriggerManager.addCollider -= TrailParticleTriggerManager_addCollider;
    }

    void TrailParticleTriggerManager_addCollider(Collider newCollider, int index)
    {
        ParticleSystem ps = GetComponent<ParticleSystem>();
        ParticleSystem.TriggerModule t = ps.trigger;
    }

    IEnumerator EnableTrigger()
    {
        // WaitForSeconds uses scaled time, so at a time scale of 0 the trigger module is never
        // turned on.
        yield return new WaitForSeconds(1);
        ParticleSystem.TriggerModule trigger = GetComponent<ParticleSystem>().trigger;
        trigger.enabled = true;
    }

	// Use this for initialization
	void Start ()
    {
        StartCoroutine("EnableTrigger");
	}

    void OnParticleTrigger()
    {
        if (debug)
            Debug.Log("TrailParticleTrigger.OnParticleTrigger()", this);
        ParticleSystem ps = GetComponent<ParticleSystem>();

        // particles
        List<ParticleSystem.Particle> enter = new List<ParticleSystem.Particle>();
        if (debug)
            Debug.Log("***Num particles***" +
                      "\nEntering: " + ps.GetTriggerParticles(ParticleSystemTriggerEventType.Enter, enter) +
                      "\nExiting:  " + ps.GetTriggerParticles(ParticleSystemTriggerEventType.Exit, enter) +
                      "\nInside:   " + ps.GetTriggerParticles(ParticleSystemTriggerEventType.Inside, enter) +
                      "\nOutside:  " + ps.GetTriggerParticles(ParticleSystemTriggerEventType.Outside, enter),
                      this);
        // Enter is queried again because each debug query above refills the same list with its own
        // type; only enter[0] is forwarded, so other particles entering in the same call are
        // dropped.
        if (ps.GetTriggerParticles(ParticleSystemTriggerEventType.Enter, enter) > 0)
        {
            TrailParticleTriggerManager.instance.ParticleDetected(ps, enter[0]);
        }
    }
}

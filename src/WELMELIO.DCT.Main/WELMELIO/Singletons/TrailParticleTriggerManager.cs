/*
 * Singleton that relays particle hits to listeners of its static trailParticleTrigger event. It
 * also keeps six collider slots filled round-robin, announcing each filled slot through
 * addCollider and each cleared one through removeCollider. Awake must run before any registration,
 * since it creates the slots.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrailParticleTriggerManager : Singleton<TrailParticleTriggerManager>
{
    public delegate void TrailParticleTrigger(ParticleSystem ps, ParticleSystem.Particle part);
    public static event TrailParticleTrigger trailParticleTrigger;

    public delegate void AddCollider(Collider newCollider, int index);
    public static event AddCollider addCollider;

    public delegate void RemoveCollider(int index);
    public static event RemoveCollider removeCollider;

    public bool debug = false;

    List<Collider> currentColliders;
    int currentColliderIndex; // the index where the next added collider will go

    protected TrailParticleTriggerManager() { }

    protected override void Awake()
    {
        base.Awake();
        // The six nulls give the list a Count of 6, so the indexer in RegisterCollider can assign
        // slots 0 to 5 without throwing.
        currentColliders = new List<Collider>(6);
        currentColliders.Add(null);
        currentColliders.Add(null);
        currentColliders.Add(null);
        currentColliders.Add(null);
        currentColliders.Add(null);
        currentColliders.Add(null);
        currentColliderIndex = 0;
    }

    public void ParticleDetected(ParticleSystem ps, ParticleSystem.Particle part)
    {
        if (debug)
            Debug.Log("TrailParticleTriggerManager.ParticleDetected(ParticleSystem" + (ps != null ? "(not null)" : "(null)") + ", ParticleSystem.Particle)", this);
        if (trailParticleTrigger != null)
        {
            trailParticleTrigger(ps, part);
        }
    }

    public void RegisterCollider(Collider newCollider)
    {
        RegisterCollider(newCollider, currentColliderIndex);
        // Round-robin: the seventh registration wraps to slot 0 and replaces the first collider,
        // raising addCollider for the new one and no removeCollider for the old.
        currentColliderIndex = (currentColliderIndex + 1) % 6;
    }

    void RegisterCollider(Collider newCollider, int index)
    {
        currentColliders[index] = newCollider;
        if (addCollider != null)
        {
            addCollider(newCollider, index);
        }
    }

    public void UnregisterCollider(Collider newCollider)
    {
        // Every slot holding the collider is cleared and reported, and a null argument matches
        // each empty slot; the round-robin index is left alone, so a freed slot is not reused
        // first.
        for (int i = 0; i < currentColliders.Count; i++)
        {
            if (currentColliders[i] == newCollider)
            {
                currentColliders[i] = null;
                if (removeCollider != null)
                {
                    removeCollider(i);
                }
            }
        }
    }
}

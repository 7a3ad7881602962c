/*
 * Turns particle collisions from scent emitters into navigation targets for this AI. Unity's
 * particle collision message is forwarded to OnSmellCollision, which finds a
 * PlayerScentEmitterTrigger for the particle system, reads this object's collision events and
 * compares the scent's importance from ScentManager with the existing Scent targets. Less
 * important scent targets are removed and an equally important one is moved via UpdateScentTarget.
 * Only when no equal or higher scent target exists does DetectScent create a new one. The
 * collisionEvents buffer is kept between collisions.
 */
using UnityEngine;
using System.Collections.Generic;


public class Base_Smell_AI : Base_Sense_AI
{
    [Header("Basic Smell Variables")]
    public bool activeSmelling;
    public float scentMoveDistance;
    public List<ScentManager.ScentObjectType> scentsToTrack;

    protected List<ParticleCollisionEvent> collisionEvents;

    protected override void Start()
    {
        base.Start();
    }

    protected virtual void OnParticleCollision(GameObject other)
    {
        OnSmellCollision(other);
    }

    public virtual void OnSmellCollision(GameObject other)
    {
        if (debug)
        {
            Debug.Log("Base_Smell_AI.OnParticleCollision(" + other.name + ")", this);
        }

        ParticleSystem pSys = other.GetComponent<ParticleSystem>();
        if (pSys != null)
        {
            // The emitter is looked up on the particle system's parent first, then on its own
            // object; particles without one are ignored.
            PlayerScentEmitterTrigger incomingScent = pSys.transform.parent != null ? pSys.transform.parent.GetComponent(typeof(PlayerScentEmitterTrigger)) as PlayerScentEmitterTrigger : null;
            if (incomingScent == null)
            {
                incomingScent = pSys.GetComponent(typeof(PlayerScentEmitterTrigger)) as PlayerScentEmitterTrigger;
            }
            if (incomingScent != null)
            {
                if (collisionEvents == null || collisionEvents.Count < pSys.GetSafeCollisionEventSize())
                {
                    collisionEvents = new List<ParticleCollisionEvent>(pSys.GetSafeCollisionEventSize());
                }

                // Only events where these particles hit this object are written into the buffer,
                // so a count of zero leaves the targets unchanged.
                int evCount = pSys.GetCollisionEvents(gameObject, collisionEvents);
                if (evCount > 0)
                {
                    //detect the scent that collided with us
                    int counter = Singleton<ScentManager>.instance.GetScentTypeImportance(incomingScent.myScentType);

                    // Stays true only while every existing scent target is less important than the
                    // incoming scent, or there is none.
                    bool foundTarget = true;

                    for (int i = targets.Count - 1; i >= 0; i--)
                    {
                        if (targets[i].myType == AITargetManager.AITargetType.Scent)
                        {
                            // For example, an incoming importance of 3 against scent targets of 1
                            // and 3 removes the 1, moves the 3 and creates nothing new; against a
                            // 5, nothing changes.
                            if (targets[i].importance < counter)
                            {
                                //get rid of existing less important scent
                                Singleton<AITargetManager>.instance.RemoveTarget(targets[i]);
                            }
                            else
                            {
                                foundTarget = false;
                                if (targets[i].importance == counter)
                                {
                                    //update existing same type scent
                                    UpdateScentTarget(targets[i], incomingScent.myScentType, other, collisionEvents[0]);
                                }
                            }
                        }
                    }

                    //detect new scent that's more important to the rat than existing targets
                    if (foundTarget)
                    {
                        // Only the first collision event decides where the new target goes.
                        DetectScent(incomingScent.myScentType, other, collisionEvents[0]);
                    }
                }
            }
        }
    }

    public virtual void DetectScent(ScentManager.ScentObjectType type, GameObject other, ParticleCollisionEvent collisionEvent)
    {        
        if (debug)
        {
            Debug.Log("Base_Smell_AI.DetectScent(" + type.ToString() + ", " + other.name + ", " + collisionEvent.velocity.ToString() + ")");
        }
        // Scent types missing from scentsToTrack are ignored here, but UpdateScentTarget does not
        // check this list.
        if (scentsToTrack.Contains(type))
        {
            // The point lies 2 units back along the particle's travel, toward where the scent came
            // from; a velocity of (0,0,5) gives position + (0,0,-2).
            Vector3 scentTargetPoint = transform.position + (collisionEvent.velocity.normalized * -2);
            ReceiveTarget(Singleton<AITargetManager>.instance.CreateNavMeshTarget(scentTargetPoint, 2f,
                Singleton<ScentManager>.instance.GetScentTypeImportance(type), AITargetManager.AITargetType.Scent));
        }
    }

    public virtual void UpdateScentTarget(AITarget target, ScentManager.ScentObjectType type, GameObject other, ParticleCollisionEvent collisionEvent)
    {        
        if (debug)
        {
            Debug.Log("Base_Smell_AI.UpdateScent(" + target.transform.position.ToString() + ", " + collisionEvent.velocity.ToString() + ")");
        }
        // Same back-projection as DetectScent, applied to the existing target instead of creating
        // one.
        Vector3 scentTargetPoint = transform.position + (collisionEvent.velocity.normalized * -2);
        Singleton<AITargetManager>.instance.MoveNavMeshTarget(target, scentTargetPoint, 2f);
    }
}

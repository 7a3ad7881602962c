/*
 * Rat with no wandering or target search; particles carrying an AITarget make it that rat's
 * target, others fall back to scent handling.
 */
using UnityEngine;

public class DumbRat_AI : Rat_AI
{
    protected override void Wander()
    {
    }

    protected override void LookForTargets()
    {
    }

    protected override void OnParticleCollision(GameObject other)
    {
        AITarget aiTarget = other.GetComponentInChildren(typeof(AITarget)) as AITarget;
        if (aiTarget != null)
        {
            ReceiveTarget(aiTarget);
            return;
        }

        base.OnParticleCollision(other);
    }
}

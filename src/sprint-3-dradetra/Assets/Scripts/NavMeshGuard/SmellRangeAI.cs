/*
 * Turns particle hits from scent emitters into targets for a Rat_AI. When a particle system
 * collides with this object, it finds the ScentObject on that system's parent or on the system
 * itself. It then gathers the collision events and compares the scent's importance from
 * ScentManager with the AI's existing scent targets. A more important new scent replaces weaker
 * ones and is reported through DetectScent, an equal one refreshes the existing target, and a less
 * important one is dropped. Creating a target also fires the listed Activatables and can switch
 * off myCol.
 */
using System.Collections.Generic;
using UnityEngine;

public class SmellRangeAI : MonoBehaviour
{
    public bool debug;

    public enum rangeType
    {
        player,
        ai
    }
    public rangeType smellType;
    public GameObject myParent;

    public Rat_AI myAI;

    public List<Activatable> myActivatables;

    public bool deactivateColliderOnCollision;
    public Collider myCol;

    protected List<ParticleCollisionEvent> collisionEvents;

    public void Start()
    {
        // Falls back to a Rat_AI on this same GameObject when none is assigned.
        if (myAI == null)
        {
            myAI = GetComponent<Rat_AI>();
        }
    }

    private void OnParticleCollision(GameObject other)
    {
        // An incapacitated AI ignores every scent hit.
        if (!myAI.isIncapacitated())
        {
            if (debug) Debug.Log("Base_Smell_AI.OnParticleCollision(" + other.name + ")", other);

            ParticleSystem aPS = other.GetComponent<ParticleSystem>();
            if (aPS != null)
            {
                // The parent's ScentObject is checked first, and the particle system's own is the
                // fallback.
                ScentObject myScent = aPS.transform.parent != null ? aPS.transform.parent.GetComponent<ScentObject>() : null;

                if (myScent == null)
                    myScent = aPS.GetComponent<ScentObject>();

                if (myScent != null)
                {
                    if ((collisionEvents == null) || (collisionEvents.Count < aPS.GetSafeCollisionEventSize()))
                        collisionEvents = new List<ParticleCollisionEvent>(aPS.GetSafeCollisionEventSize());

                    // Goes on only when at least one collision event against this GameObject was
                    // recorded and the ScentManager singleton exists; collisionEvents[0] is the
                    // hit passed on below.
                    if (aPS.GetCollisionEvents(gameObject, collisionEvents) > 0)
                        if (Singleton<ScentManager>.instance_Initialised)
                        {
                            int newImportance = Singleton<ScentManager>.instance.GetScentTypeImportance(myScent.myCurrentType);

                            bool createNewTarget = true;

                            // Example: an existing scent target of importance 2 against a new
                            // scent of importance 3 is removed and a new target is made; at 3
                            // against 3 the existing one is updated and no target is made; at 4
                            // against 3 nothing changes.
                            for (int i = myAI.targets.Count - 1; i >= 0; i--)
                                if (myAI != null && myAI.targets != null && myAI.targets[i] != null)     // Will sometimes be triggered by "old" targets that were removed at end of last update
                                    if (myAI.targets[i].myType == AITargetManager.AITargetType.Scent)
                                    {
                                        // new scent is more important; remove existing scent target and add new one instead
                                        if (myAI.targets[i].importance < newImportance)
                                        {
                                            Singleton<AITargetManager>.instance.RemoveTarget(myAI.targets[i]);
                                        }
                                        // other scent is more important; do not add new one
                                        else
                                        {
                                            createNewTarget = false;

                                            // two scents are of the same importance type; update the existing scent target
                                            if (myAI.targets[i].importance == newImportance)
                                                myAI.UpdateScentTarget(myAI.targets[i], myScent.myCurrentType, other, collisionEvents[0]);
                                        }
                                    }

                            if (createNewTarget)
                            {
                                if (myActivatables != null)
                                    if (myActivatables.Count > 0)
                                        foreach (Activatable activatable in myActivatables)
                                            activatable.Activate();

                                if (myCol != null)
                                    if (deactivateColliderOnCollision)
                                    {
                                        // Switched off only when a new target is created, not when
                                        // an existing one is updated.
                                        myCol.enabled = false;
                                    }

                                myAI.DetectScent(myScent.myCurrentType, other, collisionEvents[0]);
                            }
                        }
                }
            }
        }
    }
}

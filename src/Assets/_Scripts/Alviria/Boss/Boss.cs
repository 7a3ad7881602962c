/*
 * Runs a boss fight. On Start, if an AI is assigned and a Player-tagged object exists, it gives
 * the AI a new Patrol whose only waypoint is the player's transform. Every timeBetweenAttacks
 * seconds it starts an Attack coroutine. That coroutine announces a random direction through
 * prepareAttack, waits attackTime, then fires makeAttack with the same direction. TakeDamage
 * counts health down and deactivates the boss and the exit blocker at zero.
 */
using UnityEngine;
using System.Collections;

public class Boss : MonoBehaviour
{
    public DumbNavMeshAI myAI;
    public GameObject exitBlocker;

    public float attackTime;
    public float timeBetweenAttacks;
    private float nextAttackTime;

    public int health = 5;

    public delegate void PrepareAttack(AttackType type);
    /// <summary>
    /// The event is static, so listeners hear attacks from every Boss instance without holding a
    /// reference to one.
    /// </summary>
    public static event PrepareAttack prepareAttack;
    public delegate void MakeAttack(AttackType type);
    public static event MakeAttack makeAttack;

    public enum AttackType { None, High, Low, Left, Right }

    void Start()
    {
        if (myAI != null)
        {
            GameObject target = GameObject.FindGameObjectWithTag("Player");
            if (target != null)
            {
                // The patrol targets the player's live transform, so its one waypoint moves with
                // the player.
                Patrol newPatrol = gameObject.AddComponent<Patrol>();
                newPatrol.myWaypoints = new System.Collections.Generic.List<Transform>();
                newPatrol.myWaypoints.Add(target.transform);
                myAI.myPatrol = newPatrol;
                myAI.patrol = true;
            }
        }

        nextAttackTime = Time.time + timeBetweenAttacks;
    }

    void Update()
    {
        if (Time.time > nextAttackTime)
        {
            StartCoroutine(Attack());
            // The next attack is timed from this launch, not from the end of the attack. If
            // attackTime exceeds timeBetweenAttacks, two Attack coroutines run at once.
            nextAttackTime = Time.time + timeBetweenAttacks;
        }
    }

    IEnumerator Attack()
    {
        // The int overload of Random.Range excludes its upper bound, so this yields 1 to 4 (High,
        // Low, Left, Right) and never None.
        AttackType type = (AttackType)Random.Range(1, 5);
        if (prepareAttack != null)
            prepareAttack(type);

        // Listeners get this gap between the warning and the hit to react.
        yield return new WaitForSeconds(attackTime);

        if (makeAttack != null)
            makeAttack(type);
    }

    public void TakeDamage()
    {
        health--;

        // With the default health of 5, the fifth call deactivates the boss; calls 1 to 4 show the
        // hurt line.
        if (health <= 0)
        {
            gameObject.SetActive(false);
            if (exitBlocker != null)
                exitBlocker.SetActive(false);
            Singleton<DialogBox>.instance.NewDialog("<Scumsnout falls over dead.>");
        }
        else
        {
            Singleton<DialogBox>.instance.NewDialog("<Scumsnout is hurt.>");
        }
    }
}

/*
 * Melee hitbox for Scumsnout whose collider is enabled only while the weapon is active, optionally
 * for a set time, and which reports a player hit to the owning AI object by message.
 */
using UnityEngine;
using System.Collections;

public class ScumsnoutWeapon : MonoBehaviour
{
    public GameObject myAI;
    public Collider myCollider;

    protected bool active = false;

    protected Coroutine timedDisableCoroutine;

    // Start is called before the first frame update
    protected virtual void Start()
    {
        if (myCollider == null)
        {
            myCollider = GetComponent(typeof(Collider)) as Collider;
        }

        SetWeaponActive(false);
    }

    public virtual void SetWeaponActive(bool newState)
    {
        active = newState;
        if (myCollider != null)
        {
            myCollider.enabled = active;
        }
    }

    public virtual void SetWeaponActive(bool newState, float time)
    {
        SetWeaponActive(newState);
        // Cancels any earlier pending revert so only the newest timed call decides when the state
        // flips back; e.g. (true, 0.5) enables now and disables after 0.5 s.
        if (timedDisableCoroutine != null)
        {
            StopCoroutine(timedDisableCoroutine);
        }
        timedDisableCoroutine = StartCoroutine(SetWeaponActiveAfterDelay(!newState, time));
    }

    protected IEnumerator SetWeaponActiveAfterDelay(bool newState, float delay)
    {
        yield return new WaitForSeconds(delay);

        // Cleared first because this pending revert has finished once it runs.
        timedDisableCoroutine = null;

        SetWeaponActive(newState);
    }

    protected virtual void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            if (myAI != null)
            {
                if (Singleton<PlayerManager>.instance.playerMovement != null)
                {
                    // Only a scout-movement player who is not on a ledge counts as hit; the AI
                    // object gets PlayerHit with the mace death cause, and nothing fails if no
                    // receiver handles it.
                    if (Singleton<PlayerManager>.instance.playerMovement is PlayerMovement_Scout && !((PlayerMovement_Scout)Singleton<PlayerManager>.instance.playerMovement).onLedge)
                    {
                        myAI.SendMessage("PlayerHit", DeathManager.PlayerDeathCause.ScumsnoutMace, SendMessageOptions.DontRequireReceiver);
                    }
                }
            }
        }
    }
}

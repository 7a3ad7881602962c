/*
 * Reports the player entering and leaving this trigger to the DeathManager singleton, passing
 * itself so the manager can read its cause and flags; only colliders tagged Player count.
 */
using UnityEngine;

public class PlayerDeathArea : MonoBehaviour
{
    public DeathManager.PlayerDeathCause myType;
    [Tooltip("When instant the player will be immediately reset")]
    public bool instant;
    [Tooltip("When reversed the player will start dying while outside the trigger")]
    public bool reversed;

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            // Reversed flips the calls, so entering the trigger counts as leaving the death area
            // and exiting counts as entering it.
            if (reversed)
            {
                Singleton<DeathManager>.instance.PlayerExitedDeathArea(this);
            }
            else
            {
                Singleton<DeathManager>.instance.PlayerEnteredDeathArea(this);
            }
        }

    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {
            if (reversed)
            {
                Singleton<DeathManager>.instance.PlayerEnteredDeathArea(this);
            }
            else
            {
                Singleton<DeathManager>.instance.PlayerExitedDeathArea(this);
            }
        }
    }
}

/*
 * Announces through a static event when a Player-tagged collider leaves this trigger.
 */
using UnityEngine;

public class PlayerExitedPlatformRide : MonoBehaviour
{
    public delegate void PlayerLeftPlatform();
    public static event PlayerLeftPlatform playerLeftPlatform;

    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {
            // With no subscribers the event is null, so invoking it would throw.
            if (playerLeftPlatform != null)
            {
                playerLeftPlatform();
            }
        }
    }

}

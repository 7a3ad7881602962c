/*
 * Every checkWaitTime seconds it measures the distance from target1 to target2. It activates
 * toggleTarget when that distance exceeds minDistance and deactivates it otherwise. target1
 * follows the current player character: it is read from PlayerManager on enable and replaced
 * whenever playerCharacterSet fires.
 */
using UnityEngine;

public class ToggleCameraByDistance : MonoBehaviour
{
    public GameObject toggleTarget;
    public Transform target1;
    public Transform target2;
    public float minDistance;
    public float checkWaitTime;
    private float nextCheckTime;
    public float distance;

    private void OnEnable()
    {
        PlayerManager.playerCharacterSet += PlayerManager_playerCharacterSet;
        // This covers a player already set before this component subscribed.
        if (Singleton<PlayerManager>.instance_Initialised && Singleton<PlayerManager>.instance.validPlayer)
        {
            target1 = Singleton<PlayerManager>.instance.playerMovement.transform;
        }
    }

    private void OnDisable()
    {
        PlayerManager.playerCharacterSet -= PlayerManager_playerCharacterSet;
    }

    void PlayerManager_playerCharacterSet(PlayerManager.Character character, PlayerMovement_Base playerMovement)
    {
        target1 = playerMovement.transform;
    }

    // Use this for initialization
    void Start()
    {
        // The first check waits one full interval after Start.
        nextCheckTime = Time.time + checkWaitTime;
    }

    // Update is called once per frame
    void Update()
    {
        if (Time.time > nextCheckTime)
        {
            nextCheckTime = Time.time + checkWaitTime;

            // The result is stored in the public field so it can be watched in the Inspector.
            distance = Vector3.Distance (target1.position, target2.position);

            // With minDistance 10, a distance of 12 turns the target on, while exactly 10 turns it
            // off. SetActive is only called when the state actually changes.
            if (distance > minDistance)
            {
                if (!toggleTarget.activeSelf)
                {
                    toggleTarget.SetActive(true);
                }
            } else if (toggleTarget.activeSelf)
            {
                toggleTarget.SetActive(false);
            }
        }
    }
}

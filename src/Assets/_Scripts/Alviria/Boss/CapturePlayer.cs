/*
 * When a Player- or Refugee-tagged collider enters this trigger, it casts a ray from this object
 * toward that collider's position. It raises playerCaptured or refugeeCaptured for whichever tag
 * the chosen hit carries, passing itself as the captor. A different object on the ray being chosen
 * means neither event fires.
 */
using UnityEngine;

public class CapturePlayer : MonoBehaviour
{
    public bool debug;

    //track our hits
    RaycastHit[] hits;

    public delegate void PlayerCaptured(GameObject capturedBy, GameObject playerObject);
    public static event PlayerCaptured playerCaptured;

    public delegate void RefugeeCaptured(GameObject capturedBy, GameObject refugeeObject);
    public static event RefugeeCaptured refugeeCaptured;

    void OnTriggerEnter(Collider other)
    {
        // Tag comparison uses string equality on the entering collider only; the event is decided
        // by the ray hit below.
        if (other.tag == "Player" || other.tag == "Refugee")
        {
            if (debug) Debug.Log("Capturing a player or refugee", this);
            // The buffer is created once and reused on later entries. It holds 10 hits; any beyond
            // that are dropped by RaycastNonAlloc.
            if (hits == null) hits = new RaycastHit[10];
            // The direction is not normalised and no distance is passed, so the ray runs without a
            // length limit.
            int hitCount = Physics.RaycastNonAlloc(transform.position, other.transform.position - transform.position, hits);
            if (hitCount > 0)
            {
                // RaycastNonAlloc does not sort its results, so one hit among the first hitCount
                // entries is picked by FootStepManager from this object's position.
                int hitIndex = FootStepManager.IndexOfClosestRaycastHit(transform.position, hits, hitCount);
                if (hits[hitIndex].transform.tag == "Player")
                {
                    if (debug) Debug.Log("Capturing Player", this);
                    if (playerCaptured != null)
                        playerCaptured(gameObject, hits[hitIndex].transform.gameObject);
                }
                if (hits[hitIndex].transform.tag == "Refugee")
                {
                    if (debug) Debug.Log("Capturing Refugee", this);
                    if (refugeeCaptured != null)
                        refugeeCaptured(gameObject, hits[hitIndex].transform.gameObject);
                }
            }
        }
    }
}

/*
 * Trigger volume that halts the linked lighthouse-chase AI while an object tagged Player is inside
 * it, and resumes the chase when that object leaves; with no AI linked it does nothing.
 */
using UnityEngine;

public class ScumsnoutChaseStop : MonoBehaviour
{
    public Scumsnout_AI_LighthouseChase myAI;

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            if (myAI != null)
            {
                myAI.Stop();
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {
            if (myAI != null)
            {
                myAI.Resume();
            }
        }
    }
}

using System.Collections.Generic;
using UnityEngine;

public class SloughTrigger : MonoBehaviour
{
    public bool martinStart; // If true this is where Martin starts

    public List<SloughBridge> turnBridgeOn; // which bridges will this trigger spawn
    public List<SloughBridge> turnBridgeOff; // which bridges will this trigger delete
    public List<SloughBridge> toggleBridge; // which bridges will this trigger toggle

    void OnTriggerEnter(Collider other)
    {
        // Only the player's collider counts. Every entry is processed, so re-entering the same
        // trigger advances the step again.
        if (other.tag == "Player")
        {
            Singleton<SloughManager>.instance.ProcessSloughTrigger(this);
        }
    }
}

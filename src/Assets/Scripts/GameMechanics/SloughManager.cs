using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tracks progress through the Martin sequence. Starts outside Martin at step 0.
/// </summary>
public class SloughManager : Singleton<SloughManager>
{
    public int currentMartinStep;
    public bool inMartin;

    void Start()
    {
        inMartin = false;
        currentMartinStep = 0;
    }

    public void ProcessSloughTrigger(SloughTrigger trigger)
    {
        ProcessSloughTrigger(trigger.martinStart, trigger.turnBridgeOn, trigger.turnBridgeOff, trigger.toggleBridge);
    }

    public void ProcessSloughTrigger(bool martinStart, List<SloughBridge> turnBridgeOn, List<SloughBridge> turnBridgeOff, List<SloughBridge> toggleBridge)
    {
        Debug.Log("PROCESS");

        // A start trigger checks its own bridges at step 1. Each later trigger while in Martin
        // advances one step before its bridges are checked. A start while already in Martin
        // restarts at step 1.
        if (inMartin || martinStart) // Start or advance Martin
        {
            if (martinStart) // Set other needed variables 
            {
                currentMartinStep = 1;
                inMartin = true;
            }
            else
            {
                ++currentMartinStep;
            }
        }

        Debug.Log("Reveal Martin: " + inMartin);
        foreach (SloughBridge b in turnBridgeOn) // Turn on a bridge
        {
            // A failure clears inMartin at once. The remaining bridges in this and the following
            // lists then see the not-in-Martin case, so at most one failure message appears per
            // trigger.
            if (b.RevealBridge(inMartin, currentMartinStep))// If a failure occurs
            {
                inMartin = false; // Martin has failed
                Singleton<DialogBox>.instance.NewDialog("Martin: You have failed your task.");
            }
        }

        Debug.Log("Hide Martin: " + inMartin);
        // Hides are processed after reveals and before toggles. A failure in an earlier list
        // changes how these are checked.
        foreach (SloughBridge b in turnBridgeOff) // Turn off a bridge
        {
            if (b.HideBridge(inMartin, currentMartinStep))// If a failure occurs
            {
                inMartin = false; // Martin has failed
                Singleton<DialogBox>.instance.NewDialog("Martin: You have failed your task.");
            }
        }

        Debug.Log("Toggle Martin: " + inMartin);
        foreach (SloughBridge b in toggleBridge) // Toggle a bridge
        {
            if (b.ToggleBridge(inMartin, currentMartinStep))// If a failure occurs
            {
                inMartin = false; // Martin has failed
                Singleton<DialogBox>.instance.NewDialog("Martin: You have failed your task.");
            }
        }
    }
}

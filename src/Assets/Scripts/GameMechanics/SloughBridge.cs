using UnityEngine;

/// <summary>
/// A bridge tied to one step of the Martin sequence. A required step of 0 means it reacts whether
/// or not Martin is running.
/// </summary>
public class SloughBridge : MonoBehaviour
{
    public GameObject bridge;
    public int martinStepsRequiered;
    
    /// <summary>
    /// Returns true only when Martin is running and already past this bridge's step; the manager
    /// treats that as failure. Example with required step 3: step 2 does nothing, step 3 reveals,
    /// step 4 fails.
    /// </summary>
    public virtual bool RevealBridge(bool inMartin, int currentMartinStep)
    {
        bool failure = false;
        bool doTheBridgeThing = false;
        if (martinStepsRequiered == 0) // Slough not start
        {
            doTheBridgeThing = true;
        }
        else if (inMartin) // If in Martin
        {
            if (martinStepsRequiered == currentMartinStep) // In Martin and at the proper place
            {
                doTheBridgeThing = true;
            }
            else if (martinStepsRequiered < currentMartinStep) // In Martin and at the wrong place
            {
                failure = true;
            }
        }

        // A missing bridge object still lets the step check report failure.
        if (doTheBridgeThing && bridge != null) // Reveal the bridge
        {
            bridge.SetActive(true);
        }

        return failure;
    }

    /// <summary>
    /// Same step rules as RevealBridge, but deactivates the bridge.
    /// </summary>
    public virtual bool HideBridge(bool inMartin, int currentMartinStep)
    {
        bool failure = false;
        bool doTheBridgeThing = false;
        if (martinStepsRequiered == 0) // Slough not start
        {
            doTheBridgeThing = true;
        }
        else if (inMartin) // If in Martin
        {
            if (martinStepsRequiered == currentMartinStep) // In Martin and at the proper place
            {
                doTheBridgeThing = true;
            }
            else if (martinStepsRequiered < currentMartinStep) // In Martin on the wrong step
            {
                failure = true;
            }
        }

        if (doTheBridgeThing && bridge != null) // Hide the bridge
        {
            bridge.SetActive(false);
        }

        return failure;
    }

    

    /// <summary>
    /// Same step rules as RevealBridge; flips the bridge from its current active state.
    /// </summary>
    public virtual bool ToggleBridge(bool inMartin, int currentMartinStep)
    {
        bool failure = false;
        bool doTheBridgeThing = false;
        if (martinStepsRequiered == 0) // Slough not start
        {
            doTheBridgeThing = true;
        }
        else if (inMartin) // If in Martin
        {
            if (martinStepsRequiered == currentMartinStep) // In Martin and at the proper place
            {
                doTheBridgeThing = true;
            }
            else if (martinStepsRequiered < currentMartinStep) // In Martin but not at the right step
            {
                failure = true;
            }
        }

        if (doTheBridgeThing && bridge != null) // Toggle the bridge
        {
            bridge.SetActive(!bridge.activeSelf);
        }

        return failure;
    }
}

using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Drives a list of bridges as well as the inherited single one, spreading the list over several
/// frames.
/// </summary>
public class SloughBridges : SloughBridge
{
    public List<GameObject> bridges;

    public override bool RevealBridge(bool inMartin, int currentMartinStep)
    {
        // Also handles the inherited single bridge. Its result comes from the same step check as
        // below, so it is not read.
        base.RevealBridge(inMartin, currentMartinStep);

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

        if (doTheBridgeThing && bridges != null) // Reveal the bridges
        {
            // Started by name, so this string must match the coroutine method name exactly.
            StartCoroutine("RevealBridges");
        }

        return failure;
    }

    /// <summary>
    /// Yields after items 0, 20, 40 and so on. Example: 45 bridges take four frames, handling 1,
    /// then 20, then 20, then 4 items.
    /// </summary>
    IEnumerator RevealBridges()
    {
        for (int i = 0; i < bridges.Count; ++i)
        {
            bridges[i].SetActive(true);
            if (i % 20 == 0)
            {
                yield return new WaitForEndOfFrame();
            }
        }
    }

    public override bool HideBridge(bool inMartin, int currentMartinStep)
    {
        // Applies the inherited single bridge too; the step check is repeated below for the list.
        base.HideBridge(inMartin, currentMartinStep);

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
            else if (martinStepsRequiered < currentMartinStep) // In Martin but not at the right place
            {
                failure = true;
            }
        }

        if (doTheBridgeThing && bridges != null) // Hide the bridges
        {
            // Started by name; the string must match the coroutine method name.
            StartCoroutine("HideBridges");
        }

        return failure;
    }

    /// <summary>
    /// Same frame spreading as RevealBridges: one item on the first frame, then 20 per frame.
    /// </summary>
    IEnumerator HideBridges()
    {
        for (int i = 0; i < bridges.Count; ++i)
        {
            bridges[i].SetActive(false);
            if (i % 20 == 0)
            {
                yield return new WaitForEndOfFrame();
            }
        }
    }

    public override bool ToggleBridge(bool inMartin, int currentMartinStep)
    {
        // Toggles the inherited single bridge as well; its result is not read.
        base.ToggleBridge(inMartin, currentMartinStep);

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

        if (doTheBridgeThing && bridges != null) // Toggle the bridges
        {
            // Started by name; the string must match the coroutine method name.
            StartCoroutine("ToggleBridges");
        }

        return failure;
    }

    IEnumerator ToggleBridges()
    {
        for (int i = 0; i < bridges.Count; ++i)
        {
            // Each item flips from its own state, so a list with mixed states stays mixed.
            bridges[i].SetActive(!bridges[i].activeSelf);
            if (i % 20 == 0)
            {
                yield return new WaitForEndOfFrame();
            }
        }
    }
}

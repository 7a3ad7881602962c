/*
 * Slides a set of CameraOffsetter components out to offsetVector while any dialog is open, and
 * back to zero when none is. Dialogs are reported by DialogManager and DialogBox. Each source sets
 * its own flag, and UpdateOffsetting ORs the two, so the offset holds until both have stopped.
 * OffsetNow and StopOffsetting stop any running transition before starting theirs, so only one
 * coroutine writes the shared currentOffsetVector at a time. Each frame that value is pushed to
 * every offsetter.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Cinemachine;

public class ToggleCameraOffsetDuringDialog : MonoBehaviour
{
    public bool logDebug = false;

    public List<CameraOffsetter> myCameraOffsetters;

    private Vector3 currentOffsetVector;
    private bool offset;

    public float transitionTime;
    public Vector3 offsetVector;

    private Coroutine myCoroutine;
    /// <summary>
    /// This is set only when a transition finishes, so it reads false partway through sliding in.
    /// </summary>
    private bool currentlyOffset;
    private bool dialogGoing = false;
    private bool dialogBoxGoing = false;

    public void OnEnable()
    {
        DialogManager.dialogStarted += DialogStarted;
        DialogManager.dialogStopped += DialogStopped;
        DialogBox.dialogStarted += DialogBoxStarted;
        DialogBox.dialogStopped += DialogBoxStopped;
    }

    public void OnDisable()
    {
        DialogManager.dialogStarted -= DialogStarted;
        DialogManager.dialogStopped -= DialogStopped;
        DialogBox.dialogStarted -= DialogBoxStarted;
        DialogBox.dialogStopped -= DialogBoxStopped;
    }

    void DialogStarted()
    {
        dialogGoing = true;
        UpdateOffsetting();
    }

    void DialogStopped()
    {
        dialogGoing = false;
        UpdateOffsetting();
    }

    void DialogBoxStarted()
    {
        dialogBoxGoing = true;
        UpdateOffsetting();
    }

    void DialogBoxStopped()
    {
        dialogBoxGoing = false;
        UpdateOffsetting();
    }

    void UpdateOffsetting()
    {
        // Example: if DialogManager stops while DialogBox is still going, the offset stays on. It
        // leaves only when the second flag clears.
        if (dialogBoxGoing || dialogGoing)
        {
            OffsetNow();
        }
        else
        {
            StopOffsetting();
        }
    }

    public void Update()
    {
        // A debug-only toggle keyed on currentlyOffset. Pressing R mid-transition uses the state
        // from before that transition.
        if (logDebug && Input.GetKeyDown(KeyCode.R))
        {
            Debug.Log("Switch camera to Offset now: " + !currentlyOffset);
            if (currentlyOffset)
            {
                StopOffsetting();
            }
            else
            {
                OffsetNow();
            }
        }
    }

    [ContextMenu("Set On")]
    public void OffsetNow()
    {
        if (myCoroutine != null)
        {
            if (logDebug)
            {
                Debug.LogWarning("Already running a co-routine in ToggleCameraOffsetDuringDialog, stopping it before running TransitionToOffset()", this);
            }
            // Reversing mid-way has a visible effect. Stopping a slide-in and starting
            // TransitionFromOffset snaps to the full offset, because its lerp starts at
            // offsetVector. Stopping a slide-out and starting TransitionToOffset snaps to zero,
            // because that coroutine resets the vector first.
            StopCoroutine(myCoroutine);
        }
        myCoroutine = StartCoroutine(TransitionToOffset());
    }

    [ContextMenu("Set Off")]
    public void StopOffsetting()
    {
        if (myCoroutine != null)
        {
            if (logDebug)
            {
                Debug.LogWarning("Already running a co-routine in ToggleCameraOffsetDuringDialog, stopping it before running TransitionFromOffset()", this);
            }
            StopCoroutine(myCoroutine);
        }
        myCoroutine = StartCoroutine(TransitionFromOffset());
    }

    IEnumerator TransitionToOffset()
    {
        float timeLeft = transitionTime;

        //turn the offseteters on
        ToggleOffsetters(true);

        //reset the offset value
        currentOffsetVector = new Vector3();
        // Offsetters are enabled and zeroed before the first wait, so they start from no offset.
        UpdateOffsetters();

        while (timeLeft > 0f)
        {
            yield return new WaitForEndOfFrame();
            // The Max keeps timeLeft from growing.
            timeLeft -= Mathf.Max(Time.deltaTime, 0f);
            // The fraction timeLeft / transitionTime falls from 1 to 0, so the result rises from
            // zero to offsetVector. Example: with transitionTime 2, after 0.5 s timeLeft is 1.5, t
            // is 0.75 and the offset is 25% of offsetVector.
            currentOffsetVector = Vector3.Lerp(offsetVector, Vector3.zero, timeLeft / transitionTime);
            UpdateOffsetters();
        }
        // When transitionTime is 0 or less the loop never runs and the offset jumps straight to
        // full. This line also makes the final value exact.
        currentOffsetVector = offsetVector;
        UpdateOffsetters();
        currentlyOffset = true;
        myCoroutine = null;
    }

    IEnumerator TransitionFromOffset()
    {
        float timeLeft = transitionTime;

        while (timeLeft > 0f)
        {
            yield return new WaitForEndOfFrame();
            timeLeft -= Mathf.Max(Time.deltaTime, 0f);
            // Mirror of the slide-in: t falls from 1 to 0, so the offset shrinks from offsetVector
            // to zero.
            currentOffsetVector = Vector3.Lerp(Vector3.zero, offsetVector, timeLeft / transitionTime);
            UpdateOffsetters();
        }
        currentOffsetVector = Vector3.zero;
        UpdateOffsetters();

        //turn off the offseters whenever they're closed together
        //for some reason they need to be setup before they can be turned off or they look messed up when turned on again
        yield return null;
        yield return new WaitForEndOfFrame();
        // The offsetters are switched off only after a zero offset has been applied and at least
        // one further frame has passed.
        ToggleOffsetters(false);
        currentlyOffset = false;
        myCoroutine = null;
    }

    void ToggleOffsetters(bool newState)
    {
        // A null or empty list does nothing, and null entries are skipped.
        if (myCameraOffsetters != null && myCameraOffsetters.Count > 0)
        {
            for (int i = 0; i < myCameraOffsetters.Count; i++)
            {
                if (myCameraOffsetters[i] != null)
                {
                    myCameraOffsetters[i].enabled = newState;
                }
            }
        }
    }

    public void UpdateOffsetters()
    {
        if (myCameraOffsetters != null && myCameraOffsetters.Count > 0)
        {
            for (int i = 0; i < myCameraOffsetters.Count; i++)
            {
                if (myCameraOffsetters[i] != null)
                {
                    myCameraOffsetters[i].m_Offset = currentOffsetVector;
                }
            }
        }
    }
}

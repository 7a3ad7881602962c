/*
 * Waits for a cutscene timeline to start and then finish, then activates one of two lists of
 * activatables depending on whether the static skip event fired during playback. OnEnable
 * subscribes to that event, resets the skip flag, resolves the director and starts the waiting
 * coroutine. The skip handler only sets the flag, and the coroutine reads it once, after playback
 * has ended.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;

public class ActivateActivatablesAfterCutscene : MonoBehaviour
{
    public bool debug = false;
    public PlayableDirector myDirector;
    /// <summary>
    /// Set only by the skip handler, and only while the director is playing; reset to false on
    /// every enable.
    /// </summary>
    bool isSkipped;

    public List<Activatable> skippedCutsceneActivatables;
    public List<Activatable> unskippedCutsceneActivatables;

    public void OnEnable()
    {
        SkipTimelineBehaviour.skippedTimeline += SkipTimelineBehaviour_skippedTimeline;
        isSkipped = false;

        if (myDirector == null)
        {
            myDirector = GetComponent<PlayableDirector>();
        }
        // Started after the director fallback so the coroutine sees the resolved director; with no
        // director found it ends without activating anything.
        StartCoroutine(WaitForDirectorToFinish());
    }

    private void SkipTimelineBehaviour_skippedTimeline()
    {
        if(myDirector != null && myDirector.state == PlayState.Playing)
        {
            isSkipped = true;
        }
    }

    public void OnDisable()
    {
        SkipTimelineBehaviour.skippedTimeline -= SkipTimelineBehaviour_skippedTimeline;
        StopCoroutine(WaitForDirectorToFinish());
    }

    public void ActivateThem(List<Activatable> myActivatables)
    {
        if (debug) Debug.Log("ActivateActivatablesAfterCutscene activated, isSkipped = " + isSkipped.ToString(), this);

        if(myActivatables != null && myActivatables.Count > 0)
        {
            foreach (Activatable activatable in myActivatables)
            {
                if(activatable != null)
                {
                    activatable.Activate();
                }
            }
        }
    }

    IEnumerator WaitForDirectorToFinish()
    {
        if (myDirector != null)
        {
            if (debug) Debug.Log("Waiting for timeline to finish");
            // Waiting for Playing first keeps a director that has not started yet from counting as
            // already finished.
            yield return new WaitUntil(() => myDirector.state == PlayState.Playing);
            yield return new WaitWhile(() => myDirector.state == PlayState.Playing);
            if (!isSkipped)
            {
                ActivateThem(unskippedCutsceneActivatables);
            }
            else
            {
                ActivateThem(skippedCutsceneActivatables);
            }
        }
    }
}

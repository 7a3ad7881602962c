/*
 * Fades a canvas group and an audio source to zero during a timeline, either to skip ahead or at
 * the natural end. FadeImages finishes by moving the director to jumpToTime, while FadeAtEnd
 * leaves the playhead where it is. Both entry points do nothing while the game is paused or while
 * a fade is already running. The running fade is tracked in myFade, which each coroutine clears
 * when it finishes. Each fade first activates every Activatable in activateOnFade, and once faded
 * it hides the current subtitle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

public class FadeTimelineController : MonoBehaviour
{
    public CanvasGroup canvas;
    public AudioSource audioSource;
    public float fadeSeconds = 1f;
    public List<Activatable> activateOnFade;
    /// <summary>
    /// A non-null value blocks new fades; it is reset to null at the end of each coroutine,
    /// including when canvas is null.
    /// </summary>
    Coroutine myFade;

    public void FadeImages(PlayableDirector director, float jumpToTime)
    {
        if (PauseManager.instance == null || !PauseManager.instance.IsPaused())
        {
            if (myFade == null)
            {
                myFade = StartCoroutine(FadeImagesCoroutine(director, jumpToTime));
            }
        }
    }

    public void FadeAtEnd(PlayableDirector director)
    {
        if (PauseManager.instance == null || !PauseManager.instance.IsPaused())
        {
            if (myFade == null)
            {
                myFade = StartCoroutine(FadeAtEndCoroutine(director));
            }
        }
    }

    public IEnumerator FadeImagesCoroutine(PlayableDirector director, float jumpToTime)
    {
        yield return null;

        ActivateOnFade();

        if (canvas != null)
        {
            // The loop ends only when both alpha and volume are at or below zero; audioSource must
            // be assigned whenever canvas is, because only canvas is null-checked.
            while (canvas.alpha > 0 || audioSource.volume > 0)
            {
                // fadeSeconds is clamped to at least 0.1 s. With fadeSeconds 1 at 60 fps, each
                // frame removes about 0.0167, so a full fade takes about 60 frames. Unscaled time
                // keeps it moving when Time.timeScale is 0.
                canvas.alpha -= Time.unscaledDeltaTime / Mathf.Max(0.1f, fadeSeconds);
                audioSource.volume -= Time.unscaledDeltaTime / Mathf.Max(0.1f, fadeSeconds);

                yield return new WaitForEndOfFrame();
            }

            // The director jumps only after the fade completes, so the jump happens behind a fully
            // faded canvas and silent audio.
            director.time = jumpToTime;

            if (SubtitleManager.instance != null)
            {
                SubtitleManager.instance.HideSubtitle(true);
            }
        }

        myFade = null;
    }

    public IEnumerator FadeAtEndCoroutine(PlayableDirector director)
    {
        yield return null;

        ActivateOnFade();

        if (canvas != null)
        {
            // Uses the same fade as the skip path, but the playhead is not moved afterwards.
            while (canvas.alpha > 0 || audioSource.volume > 0)
            {
                canvas.alpha -= Time.unscaledDeltaTime / Mathf.Max(0.1f, fadeSeconds);
                audioSource.volume -= Time.unscaledDeltaTime / Mathf.Max(0.1f, fadeSeconds);

                yield return new WaitForEndOfFrame();
            }

            if (SubtitleManager.instance != null)
            {
                SubtitleManager.instance.HideSubtitle(true);
            }
        }

        myFade = null;
    }

    private void ActivateOnFade()
    {
        if(activateOnFade != null && activateOnFade.Count > 0)
        {
            for (int i = 0; i < activateOnFade.Count; i++)
            {
                activateOnFade[i].Activate();
            }
        }
    }
}

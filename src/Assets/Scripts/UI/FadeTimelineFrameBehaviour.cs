/*
 * Timeline behaviour that starts fades on a FadeTimelineController as the clip plays. Pressing
 * ContinueDialog once raises the static skippedTimeline event and starts a skip fade, which ends
 * by moving the director to jumpToTime. If there is no skip, an end fade starts once playback
 * reaches fadeSeconds before jumpToTime. The fading flag is reset when the graph starts and keeps
 * either path from starting a second fade.
 */
using UnityEngine.Playables;
using UnityEngine;

public class FadeTimelineFrameBehaviour : PlayableBehaviour
{
    /// <summary>
    /// Nothing in this class resets clipExecuted, so the skip input is handled at most once per
    /// behaviour instance.
    /// </summary>
    public bool clipExecuted = false;
    public float jumpToTime = 0.0f;
    public FadeTimelineController imageContainer;

    private PlayableDirector myDirector;
    private bool fading = false;

    public override void OnGraphStart(Playable playable)
    {
        base.OnGraphStart(playable);

        fading = false;
    }

    public override void ProcessFrame(Playable playable, FrameData info, object playerData)
    {
        //this gives me a reference to the director
        if (myDirector == null)
        {
            // The resolver is cast to a director once and cached; myDirector is used without a
            // null check below, so the graph must be driven by a PlayableDirector.
            myDirector = playable.GetGraph().GetResolver() as PlayableDirector;
        }

        if (!clipExecuted && KeybindsManager.instance.GetButtonDown("ContinueDialog"))
        {
            clipExecuted = true;
            if(skippedTimeline != null)
            {
                skippedTimeline();
            }

            if (fading == false)
            {
                fading = true;
                imageContainer.FadeImages(myDirector, jumpToTime);
            }
        }

        // With jumpToTime 10 and fadeSeconds 1, the end fade starts once the director time reaches
        // 9. After a skip, fading is already true, so this branch does not run.
        if (myDirector.time >= jumpToTime - imageContainer.fadeSeconds && fading == false)
        {
            fading = true;
            imageContainer.FadeAtEnd(myDirector);
        }
    }

    public override void OnGraphStop(Playable playable)
    {
        base.OnGraphStop(playable);
    }

    /// <summary>
    /// The event is static, so subscribers hear skips from every instance of this behaviour.
    /// </summary>
    public static event SkippedThisTimeline skippedTimeline;
    public delegate void SkippedThisTimeline();
}

using UnityEngine;
using UnityEngine.Playables;

/// <summary>
/// Holds the subtitle code and hide option copied in by TimelineSubtitle.
/// </summary>
public class TimelineSubtitleBehavior : PlayableBehaviour {

    public string levelSubtitle;

    public bool hideBackgroundWithSubtitle;

    /// <summary>
    /// Called when the Playable owner of the PlayableBehaviour is played.
    /// </summary>
    /// <param name="playable">The Playable that owns the current PlayableBehaviour.</param>
    /// <param name="info">A FrameData structure that contains information about the current frame context.</param>
    public override void OnBehaviourPlay(Playable playable, FrameData info)
    {
        base.OnBehaviourPlay(playable, info);

        // With no SubtitleManager in the scene, the clip shows nothing.
        if (SubtitleManager.instance != null)
        {
            SubtitleManager.instance.ShowSubtitle(levelSubtitle);
        }
    }

    /// <summary>
    /// Called when the Playable owner of the PlayableBehaviour is paused.
    /// </summary>
    /// <param name="playable">The Playable that owns the current PlayableBehaviour.</param>
    /// <param name="info">A FrameData structure that contains information about the current frame context.</param>
    public override void OnBehaviourPause(Playable playable, FrameData info)
    {
        base.OnBehaviourPause(playable, info);


        // Timeline also calls this when the clip ends, which is what hides the subtitle.
        if (SubtitleManager.instance != null)
        {
            SubtitleManager.instance.HideSubtitle(hideBackgroundWithSubtitle);
        }
    }

}

/*
 * Timeline clip asset whose playables carry a subtitle code and a hide flag into a
 * TimelineSubtitleBehavior, which shows that subtitle when the clip plays and hides it when the
 * clip pauses.
 */
using UnityEngine;
using UnityEngine.Playables;

public class TimelineSubtitle : PlayableAsset
{
    public string levelSubtitle;
    public bool hideBackgroundWithSubtitle;

    public ScriptPlayable<TimelineSubtitleBehavior> playable;

    [HideInInspector]
    public TimelineSubtitleBehavior template = new TimelineSubtitleBehavior();

    // Factory method that generates a playable based on this asset
    public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
    {
        // The playable is created with no inputs and kept in the playable field.
        playable = ScriptPlayable<TimelineSubtitleBehavior>.Create(graph, template, 0);
        playable.GetBehaviour().levelSubtitle = levelSubtitle;
        playable.GetBehaviour().hideBackgroundWithSubtitle = hideBackgroundWithSubtitle;
        return playable;

    }
}

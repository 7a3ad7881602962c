/*
 * Binds scene objects to a timeline's output tracks by index when activated. The editor validation
 * step keeps the list aligned with the director's timeline, so each slot stands for one track.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

public class SetTimelineBindingsActivatable : Activatable
{
    public PlayableDirector director;
    [SerializeField] TimelineAsset timeline;
    public List<GameObject> gameObjectsToBind;

    /// <summary>
    /// Runs in the editor when values change. It keeps the timeline field equal to the director's
    /// asset, then trims the bind list or pads it with nulls so its length matches the output track
    /// count. For example, 5 entries and 3 tracks leave 3 entries.
    /// </summary>
    private void OnValidate()
    {
        if(director != null && director.playableAsset != null)
        {
            if (timeline != (TimelineAsset)director.playableAsset)
            {
                timeline = (TimelineAsset)director.playableAsset;
            }

            if(timeline != null)
            {
                if(gameObjectsToBind == null)
                {
                    gameObjectsToBind = new List<GameObject>(timeline.outputTrackCount);

                }
                else
                {
                    if(gameObjectsToBind.Count > timeline.outputTrackCount)
                    {
                        gameObjectsToBind.RemoveRange(timeline.outputTrackCount, gameObjectsToBind.Count - timeline.outputTrackCount);
                    }
                    else
                    {
                        while (gameObjectsToBind.Count < timeline.outputTrackCount)
                        {
                            gameObjectsToBind.Add(null);
                        }
                    }
                }
            }
        }
        else
        {
            // With no director or no playable asset, the timeline and the bind list are both
            // cleared.
            timeline = null;

            if (gameObjectsToBind != null && gameObjectsToBind.Count > 0)
                gameObjectsToBind.Clear();
        }
    }

    protected override void VirtualActivate()
    {
        Debug.Log("SetTimelineBindingActivatable.VirtualActivate()", this);

        // Entry i is bound to output track i, and null entries leave that track's binding as it
        // was. For [A, null, C], A goes to track 0 and C to track 2.
        if(timeline != null)
            for (int i = 0; i < gameObjectsToBind.Count; i++)
            {
                if(gameObjectsToBind[i] != null)
                {
                    var trackAsset = timeline.GetOutputTrack(i);

                    director.SetGenericBinding(trackAsset, gameObjectsToBind[i]);

                    // After each binding the graph outputs are rebound and the graph is rebuilt,
                    // so the director picks up the new object.
                    director.RebindPlayableGraphOutputs();
                    director.RebuildGraph();

                    Debug.Log(String.Format("SetTimelineBindingActivatable has bound object {0} to timeline track {1} (idx: {2})", gameObjectsToBind[i].name, trackAsset.name, i), this);

                }
            }
    }
}

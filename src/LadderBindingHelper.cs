/*
 * Binds one arriving object to three ladder timelines (mounting, climbing and dismounting) and
 * points three ReparentTransform components at it, while the base class queues later arrivals.
 * OnValidate, which also runs on enable, caches each director's TimelineAsset and keeps a
 * per-track flag list sized to that timeline's output track count. ApplyBindings marks the
 * opposite side as busy, stops each director, binds the flagged tracks and starts ladder behaviour
 * on a Refugee_AI if there is one. RemoveBindings stops each director and clears the same tracks.
 * When this side goes idle, ActivateNext can pass control to the other side's queue.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

public class LadderBindingHelper : TimelineBindingHelper
{
    public ReparentTransform bottomReparent;
    public ReparentTransform middleReparent, topReparent;

    public PlayableDirector mountingDirector, climbingDirector, dismountingDirector;

    /// <summary>
    /// Each entry says whether the output track at the same index receives the bound object, so
    /// flags match tracks by position only.
    /// </summary>
    public List<bool> mountingTracksToBind, climbingTracksToBind, dismountingTracksToBind;

    protected TimelineAsset mountingTimeline, climbingTimeline, dismountingTimeline;

    public LadderBindingHelper oppositeSide;

    public override void OnEnable()
    {
        base.OnEnable();

        OnValidate();
    }

    public void OnValidate()
    {
        // The director's playableAsset is cast directly, so it must hold a TimelineAsset. The
        // cache is refreshed when the asset differs and cleared when the director is removed.
        if (mountingDirector != null && (mountingTimeline == null || mountingTimeline != (TimelineAsset)mountingDirector.playableAsset))
        {
            mountingTimeline = (TimelineAsset)mountingDirector.playableAsset;
        }
        else if (mountingDirector == null)
        {
            mountingTimeline = null;
        }

        if (climbingDirector != null && (climbingTimeline == null || climbingTimeline != (TimelineAsset)climbingDirector.playableAsset))
        {
            climbingTimeline = (TimelineAsset)climbingDirector.playableAsset;
        }
        else if (climbingDirector == null)
        {
            climbingTimeline = null;
        }

        if (dismountingDirector != null && (dismountingTimeline == null || dismountingTimeline != (TimelineAsset)dismountingDirector.playableAsset))
        {
            dismountingTimeline = (TimelineAsset)dismountingDirector.playableAsset;
        }
        else if (dismountingDirector == null)
        {
            dismountingTimeline = null;
        }

        if (mountingTimeline != null)
        {
            // A list is rebuilt as all false only when its length no longer matches the track
            // count. Flags set in the Inspector therefore survive while the count holds, but
            // adding a fourth track to a three-track timeline resets all three flags.
            if (mountingTracksToBind == null || mountingTracksToBind.Count != mountingTimeline.outputTrackCount)
            {
                mountingTracksToBind = GenerateBindingTrackList(mountingTimeline);
            }
        }
        else
        {
            mountingTracksToBind = null;
        }

        if (climbingTimeline != null)
        {
            if (climbingTracksToBind == null || climbingTracksToBind.Count != climbingTimeline.outputTrackCount)
            {
                climbingTracksToBind = GenerateBindingTrackList(climbingTimeline);
            }
        }
        else
        {
            climbingTracksToBind = null;
        }

        if (dismountingTimeline != null)
        {
            if (dismountingTracksToBind == null || dismountingTracksToBind.Count != dismountingTimeline.outputTrackCount)
            {
                dismountingTracksToBind = GenerateBindingTrackList(dismountingTimeline);
            }
        }
        else
        {
            dismountingTracksToBind = null;
        }
    }

    public override void ReceiveObjectForBinding(GameObject go)
    {
        // An object is accepted only when all three directors hold timelines; otherwise the call
        // is dropped and the object is not queued either.
        if (mountingTracksToBind != null && climbingTracksToBind != null && dismountingTracksToBind != null)
        {
            base.ReceiveObjectForBinding(go);
        }
    }

    protected override void ApplyBindings()
    {
        // Setting the other side's timelineInUse makes that side queue its arrivals instead of
        // binding them while this side's object uses the ladder.
        if(oppositeSide != null)
        {
            oppositeSide.timelineInUse = true;
        }

        // All three reparenters must be assigned, since they are used here without null checks.
        bottomReparent.transformToReparent = objectToBind.transform;
        middleReparent.transformToReparent = objectToBind.transform;
        topReparent.transformToReparent = objectToBind.transform;

        //mounting timeline
        mountingDirector.Stop();
        // The outputTrackCount guard skips flags beyond the timeline's current number of tracks.
        for (int i = 0; i < mountingTracksToBind.Count; i++)
        {
            if (mountingTracksToBind[i] && mountingTimeline.outputTrackCount > i)
            {
                TrackAsset theTrackAsset = mountingTimeline.GetOutputTrack(i);
                mountingDirector.SetGenericBinding(theTrackAsset, objectToBind);
            }
        }

        //climbing timeline
        climbingDirector.Stop();
        for (int i = 0; i < climbingTracksToBind.Count; i++)
        {
            if (climbingTracksToBind[i] && climbingTimeline.outputTrackCount > i)
            {
                TrackAsset theTrackAsset = climbingTimeline.GetOutputTrack(i);
                climbingDirector.SetGenericBinding(theTrackAsset, objectToBind);
            }
        }

        //dismounting timeline
        dismountingDirector.Stop();
        for (int i = 0; i < dismountingTracksToBind.Count; i++)
        {
            if (dismountingTracksToBind[i] && dismountingTimeline.outputTrackCount > i)
            {
                TrackAsset theTrackAsset = dismountingTimeline.GetOutputTrack(i);
                dismountingDirector.SetGenericBinding(theTrackAsset, objectToBind);
            }
        }

        // Objects without a Refugee_AI are still bound but get no ladder activation call.
        Refugee_AI refugeeAI = objectToBind.GetComponent<Refugee_AI>();
        if (refugeeAI != null)
        {
            refugeeAI.ExternalActivateLadder();
        }
    }

    /// <summary>
    /// This undoes the track bindings and reparent targets but leaves the opposite side's
    /// timelineInUse flag alone; ActivateNext handles that flag.
    /// </summary>
    protected override void RemoveBindings()
    {
        bottomReparent.transformToReparent = null;
        middleReparent.transformToReparent = null;
        topReparent.transformToReparent = null;

        //mounting timeline
        mountingDirector.Stop();
        for (int i = 0; i < mountingTracksToBind.Count; i++)
        {
            if (mountingTracksToBind[i] && mountingTimeline.outputTrackCount > i)
            {
                TrackAsset theTrackAsset = mountingTimeline.GetOutputTrack(i);
                mountingDirector.SetGenericBinding(theTrackAsset, null);
            }
        }

        //climbing timeline
        climbingDirector.Stop();
        for (int i = 0; i < climbingTracksToBind.Count; i++)
        {
            if (climbingTracksToBind[i] && climbingTimeline.outputTrackCount > i)
            {
                TrackAsset theTrackAsset = climbingTimeline.GetOutputTrack(i);
                climbingDirector.SetGenericBinding(theTrackAsset, null);
            }
        }

        //dismounting timeline
        dismountingDirector.Stop();
        for (int i = 0; i < dismountingTracksToBind.Count; i++)
        {
            if (dismountingTracksToBind[i] && dismountingTimeline.outputTrackCount > i)
            { 
                TrackAsset theTrackAsset = dismountingTimeline.GetOutputTrack(i);
                dismountingDirector.SetGenericBinding(theTrackAsset, null);
            }
        }
    }

    public override void ActivateNext()
    {
        base.ActivateNext();

        // After the base class moves on, if this side is now idle and the other side is still
        // marked busy, the other side's ActivateNext runs. It binds the next object queued there,
        // or clears its flag and bindings if nothing waits.
        if (!timelineInUse && oppositeSide != null && oppositeSide.timelineInUse)
        {
            oppositeSide.ActivateNext();
        }
    }
}

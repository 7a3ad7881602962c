/*
 * Binds one object at a time to a single minecart timeline and hands that object to an entry and
 * an exit ReparentTransform, while the base class queues later objects. OnValidate, which also
 * runs on enable, caches the director's TimelineAsset and rebuilds the per-track flag list when
 * the track count changes. ReceiveObjectForBinding passes objects on only once that list exists.
 * Releasing the object runs the base RemoveBindings, which is empty, so track bindings stay until
 * the next object overwrites them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

public class MinecartBindingHelper : TimelineBindingHelper
{
    public ReparentTransform enterReparenter;
    public PlayableDirector director;
    public ReparentTransform exitReparenter;

    public List<bool> tracksToBind;

    protected TimelineAsset timeline;

    public override void OnEnable()
    {
        base.OnEnable();

        OnValidate();
    }

    public void OnValidate()
    {
        if (director != null && (timeline == null || timeline != (TimelineAsset)director.playableAsset))
        {
            timeline = (TimelineAsset)director.playableAsset;
        }
        else if (director == null)
        {
            timeline = null;
        }

        if (timeline != null)
        {
            // The list is reset to all false only when its length differs from the track count, so
            // the Inspector flags survive revalidation.
            if (tracksToBind == null || tracksToBind.Count != timeline.outputTrackCount)
            {
                tracksToBind = GenerateBindingTrackList(timeline);
            }
        }
        else
        {
            tracksToBind = null;
        }
    }

    public override void ReceiveObjectForBinding(GameObject go)
    {
        if (tracksToBind != null)
        {
            base.ReceiveObjectForBinding(go);
        }
    }

    protected override void ApplyBindings()
    {
        if (enterReparenter != null)
        {
            enterReparenter.transformToReparent = objectToBind.transform;
        }
        else
        {
            // These warnings appear only in the Windows editor with showDebugs set; otherwise a
            // missing reparenter is skipped silently.
            if (showDebugs && Application.platform == RuntimePlatform.WindowsEditor)
            {
                Debug.LogWarning("missing a ReparentTransform reference for initial reparenting", this);
            }
        }

        if (exitReparenter !=  null)
        {            
            exitReparenter.transformToReparent = objectToBind.transform;
            // The exit reparenter's new parent is the object's parent at the moment of binding.
            exitReparenter.newParent = objectToBind.transform.parent;
        }
        else
        {
            if (showDebugs && Application.platform == RuntimePlatform.WindowsEditor)
            {
                Debug.LogWarning("missing a ReparentTransform reference for initial reparenting", this);
            }
        }

        // Only flagged tracks that exist in the timeline receive the object. The director and
        // timeline are used here without null checks.
        for (int i = 0; i < tracksToBind.Count; i++)
        {
            if (tracksToBind[i] && timeline.outputTrackCount > i)
            {
                TrackAsset theTrackAsset = timeline.GetOutputTrack(i);
                director.SetGenericBinding(theTrackAsset, objectToBind);
            }
        }
    }
}

/*
 * Base class that gives a timeline to one GameObject at a time and queues the rest.
 * ReceiveObjectForBinding binds at once when idle, setting objectToBind and timelineInUse and then
 * calling ApplyBindings; otherwise it appends the object to a queue without duplicates.
 * UnbindObject either releases the current object through ActivateNext or removes the object from
 * the queue. ActivateNext binds the oldest queued object, or, if none is waiting, clears the
 * state, calls RemoveBindings and raises FinishedEvent. Subclasses override the two binding hooks
 * and use the static helpers to build flag lists and bind the flagged tracks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;
using UnityEngine.Timeline;

public class TimelineBindingHelper : MonoBehaviour
{
    public bool showDebugs;

    protected GameObject objectToBind;
    protected List<GameObject> gameobjectQueue;
    /// <summary>
    /// LadderBindingHelper also sets this on its opposite side, so that side queues its arrivals.
    /// </summary>
    protected bool timelineInUse;

    public UnityEvent FinishedEvent;

    /// <summary>
    /// Holds one director, its cached timeline, the per-track flags and an optional reparenter.
    /// Validate keeps the flags sized to the timeline the same way the subclasses' OnValidate does.
    /// </summary>
    [System.Serializable]
    protected class StandardBindingSet
    {
        [ContextMenuItem("Test Timeline", "TestPlay")]
        public PlayableDirector director;
        public TimelineAsset timeline;
        public List<bool> tracksToBind;
        public ReparentTransform reparentScript;

        public void Validate()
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

        public void BindGameObject(GameObject objectToBind)
        {
            if (reparentScript != null)
            {
                reparentScript.transformToReparent = objectToBind.transform;
            }

            BindTimelineTracks(timeline, director, objectToBind, tracksToBind);
        }

        public void TestPlay()
        {
            if (director != null)
            {
                director.Play();
            }
        }
    }

    // For testing only
    [ContextMenu("Test Bindings")]
    private void TestBind()
    {
        // testBindObject is sent through the normal receive path, so it is queued if the timeline
        // is busy.
        ReceiveObjectForBinding(testBindObject);
    }
    [SerializeField]
    private GameObject testBindObject;



    /// <summary>
    /// The queue is created or emptied on every enable, so queued objects are lost across a
    /// disable, while objectToBind and timelineInUse keep their values.
    /// </summary>
    public virtual void OnEnable()
    {
        if (gameobjectQueue == null)
        {
            gameobjectQueue = new List<GameObject>();
        }
        else
        {
            gameobjectQueue.Clear();
        }
    }

    /// <summary>
    /// The busy branch uses the queue that OnEnable creates, so this method requires OnEnable to
    /// have run first.
    /// </summary>
    public virtual void ReceiveObjectForBinding(GameObject go)
    {
        if (!timelineInUse)
        {
            objectToBind = go;
            timelineInUse = true;

            ApplyBindings();
        }
        else if (!gameobjectQueue.Contains(go))
        {
            gameobjectQueue.Add(go);
        }
    }

    public virtual void UnbindObject(GameObject go)
    {
        // Only the currently bound object triggers ActivateNext; a queued object is just removed,
        // and any other object is ignored.
        if(timelineInUse && objectToBind == go)
        {
            ActivateNext();
        }
        else if (gameobjectQueue.Contains(go))
        {
            gameobjectQueue.Remove(go);
        }
    }

    protected static void BindTimelineTracks(TimelineAsset myTimeline, PlayableDirector myDirector, GameObject input, List<bool> bindingFlags)
    {
        if (myTimeline != null && myDirector != null && bindingFlags != null)
        {
            for (int i = 0; i < bindingFlags.Count; i++)
            {
                // Flags beyond the track count are skipped: flags [true, false, true] on a
                // two-track timeline bind track 0 only.
                if (bindingFlags[i] && myTimeline.outputTrackCount > i)
                {
                    TrackAsset theTrackAsset = myTimeline.GetOutputTrack(i);
                    myDirector.SetGenericBinding(theTrackAsset, input);
                }
            }
        }
    }

    protected virtual void ApplyBindings()
    {

    }
    protected virtual void RemoveBindings()
    {

    }

    /// <summary>
    /// Returns one false flag per output track, so a three-track timeline gives [false, false,
    /// false]; a null timeline gives null.
    /// </summary>
    protected static List<bool> GenerateBindingTrackList(TimelineAsset myTimeline)
    {
        if (myTimeline != null)
        {
            List<bool> result = new List<bool>();

            for (int i = 0; i < myTimeline.outputTrackCount; i++)
            {
                result.Add(false);
            }

            return result;
        }
        else
        {
            return null;
        }
    }

    public virtual void ActivateNext()
    {
        // The queue is first in, first out. With [A, B] queued, the first call binds A and leaves
        // [B], the second binds B, and the third clears the state and raises FinishedEvent.
        if (gameobjectQueue.Count > 0)
        {
            objectToBind = gameobjectQueue[0];
            gameobjectQueue.RemoveAt(0);

            timelineInUse = true;
            ApplyBindings();
        }
        else
        {
            objectToBind = null;
            timelineInUse = false;
            RemoveBindings();
        }

        // timelineInUse is false here only after the empty-queue branch, so FinishedEvent fires
        // only when no object is left.
        if (!timelineInUse)
        {
            FinishedEvent.Invoke();
        }
    }
}

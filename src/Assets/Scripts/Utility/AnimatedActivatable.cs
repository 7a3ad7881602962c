/*
 * Plays a Timeline with the interacting character bound into chosen tracks, and takes movement and
 * interaction controls away while it runs. VirtualActivate reads the Animator from
 * callerInteraction.lastCaller, can reparent that character under callerTimelineParent, binds it
 * through BindTimelineTracks and plays the director. EndInteraction gives the controls back and
 * restores the old parent; nothing in this class calls it, so it must be called from outside.
 * Editor helpers keep overrideTrackWithInput sized to the timeline's output tracks and copy the
 * first animated track's offsets between world space and this object's local space.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

public class AnimatedActivatable : Activatable
{
    [Header("Timeline Variables")]
    public PlayableDirector myDirector;
    /// <summary>
    /// Filled from the director's playable asset when left empty; the cast assumes that asset is a
    /// TimelineAsset.
    /// </summary>
    public TimelineAsset myTimeline;
    [Tooltip("Unity currently returns tracks + 1, with the first track being an invisible track. So, the track at index 1 wil be the first track in the timeline.")]
    public List<bool> overrideTrackWithInput;
    /// <summary>
    /// Position of the first animated track in this object's local space, so the track can follow
    /// the object when it is moved.
    /// </summary>
    public Vector3 offsetPosition;
    /// <summary>
    /// Difference in Euler degrees between the track's rotation and this object's rotation.
    /// </summary>
    public Vector3 offsetRotation;
    public Interactable callerInteraction;
    private Animator caller;
    private PlayerAnimation callerPA;
    private RuntimeAnimatorController callerController;
    private Rigidbody callerRB;
    private RigidbodyConstraints callerConstraints;
    private bool isSecondary;
    private bool prevRootValue;
    /// <summary>
    /// Optional parent for the caller while the timeline plays; when empty, the caller keeps its
    /// current parent.
    /// </summary>
    public Transform callerTimelineParent;
    /// <summary>
    /// Parent the caller had before activation; EndInteraction puts it back.
    /// </summary>
    private Transform callersPreviousParent;
    /// <summary>
    /// Runs in the editor when values change: fills empty references from this GameObject, then
    /// resizes the override list.
    /// </summary>
    public void OnValidate()
    {
        if (myDirector == null)
        {
            myDirector = GetComponent<PlayableDirector>();
        }
        if (myTimeline == null)
        {
            if (myDirector != null)
            {
                myTimeline = (TimelineAsset)myDirector.playableAsset;
            }
        }
        SizeTrackList();
    }
    /// <summary>
    /// At runtime the timeline is always reloaded from the director when there is one, replacing
    /// what the inspector held.
    /// </summary>
    protected void Start()
    {
        if (myDirector != null)
        {
            myTimeline = (TimelineAsset)myDirector.playableAsset;
        }
    }
    [ContextMenu("Size the override Track List")]
    private void SizeTrackList()
    {
        if (myTimeline != null)
        {
            if (debug) Debug.Log("Timeline is not null");
            if (overrideTrackWithInput == null)
            {
                if (debug) Debug.Log("list is null, making a new one");
                overrideTrackWithInput = new List<bool>(myTimeline.outputTrackCount);
            }
            else
            {
                if (debug) Debug.Log("list is not null, change size");
                int newCount = myTimeline.outputTrackCount;
                if (newCount != overrideTrackWithInput.Count)
                {
                    if (debug) Debug.Log("change list size to: " + newCount);
                    while (overrideTrackWithInput.Count < newCount)
                    {
                        overrideTrackWithInput.Add(false);
                    }
                    while (overrideTrackWithInput.Count > newCount)
                    {
                        overrideTrackWithInput.RemoveAt(overrideTrackWithInput.Count - 1);
                    }
                }
            }
        }
    }
    [ContextMenu("Get Offsets from FIRST track")]
    private void GetOffsetValue()
    {
        if (debug) Debug.Log("Get the offsets please");
        if (myTimeline != null)
        {
            if (myTimeline.outputTrackCount > 0)
            {
                if (debug) Debug.Log("Timeline isn't null and it has more than no tracks");
                // The cast assumes the track at this index is an AnimationTrack.
                AnimationTrack target = (AnimationTrack)myTimeline.GetOutputTrack(1);
                if (target != null)
                {
                    if (debug) Debug.Log("Track isn't null, and has " + target.position.ToString() + " position offset and " + target.rotation.eulerAngles.ToString() + " rotation offset");
                    offsetPosition = transform.InverseTransformPoint(target.position);
                    offsetRotation = target.eulerAngles - transform.eulerAngles;
                }
            }
        }
    }
    [ContextMenu("Set Offsets for FIRST track")]
    public void SetOffsetValue()
    {
        if (debug) Debug.Log("Set the offsets please");
        if (myTimeline != null)
        {
            if (myTimeline.outputTrackCount > 0)
            {
                if (debug) Debug.Log("Timeline isn't null and it has more than no tracks");
                AnimationTrack target = (AnimationTrack)myTimeline.GetOutputTrack(1);
                if (target != null)
                {
                    target.position = transform.TransformPoint(offsetPosition);
                    target.eulerAngles = offsetRotation + transform.eulerAngles;
                    if (debug) Debug.Log("Track isn't null, and has " + target.position.ToString() + " position offset and " + target.rotation.eulerAngles.ToString() + " rotation offset");
                }
            }
        }

    }
    /// <summary>
    /// Movement is disabled before the caller is bound and the timeline starts, and interaction is
    /// disabled after Play. Each call passes this object as owner, matching the Enable calls in
    /// EndInteraction. Without a director, only the caller and its root-motion flag are recorded.
    /// </summary>
    protected override void VirtualActivate()
    {
        // lastCaller must carry an Animator; its transform is the object that gets reparented and
        // bound below.
        caller = callerInteraction.lastCaller.GetComponent<Animator>();
        prevRootValue = caller.applyRootMotion;

        if (myDirector != null)
        {
            if (Singleton<ControlManager>.instance_Initialised)
            {
                {
                    Singleton<ControlManager>.instance.DisablePlayerControls(this, ControlManager.ControlType.Movement);
                }
            }
            callersPreviousParent = caller.transform.parent;
            callerInteraction.lastCaller.transform.parent = callerTimelineParent != null ? callerTimelineParent : callerInteraction.lastCaller.transform.parent;
            BindTimelineTracks(callerInteraction.lastCaller);
            PlayerMovement pm = caller.GetComponent<PlayerMovement>();
            if (pm != null)
            {
                // Stays set for as long as the timeline runs; EndInteraction clears it.
                pm.usingMobilitySpot = true;
            }
            myDirector.Play();
            if (Singleton<ControlManager>.instance_Initialised)
            {
                {
                    Singleton<ControlManager>.instance.DisablePlayerControls(this, ControlManager.ControlType.Interaction);
                }
            }
        }
    }
    /// <summary>
    /// Movement comes back first, then the mobility flag and parent are restored, then interaction
    /// comes back. Controls are re-enabled even when no caller was recorded.
    /// </summary>
    public void EndInteraction()
    {
        if (Singleton<ControlManager>.instance_Initialised)
        {
            {
                Singleton<ControlManager>.instance.EnablePlayerControls(this, ControlManager.ControlType.Movement);
            }
        }
        if (caller != null)
        {
            PlayerMovement pm = caller.GetComponent<PlayerMovement>();
            if (pm != null)
            {
                pm.usingMobilitySpot = false;
            }
            Collider col = caller.GetComponent<Collider>();
            caller.transform.parent = callersPreviousParent;
        }
        if (Singleton<ControlManager>.instance_Initialised)
        {
            {
                Singleton<ControlManager>.instance.EnablePlayerControls(this, ControlManager.ControlType.Interaction);
            }
        }
    }
    /// <summary>
    /// Binds input to every output track whose flag is true; the count check skips flags with no
    /// matching track. Example: flags [false, true] bind input to output track 1 only.
    /// </summary>
    public void BindTimelineTracks(GameObject input)
    {
        if (debug) Debug.Log("Binding Timeline Tracks !");
        if (myTimeline == null)
        {
            myTimeline = (TimelineAsset)myDirector.playableAsset;
        }
        for (int i = 0; i < overrideTrackWithInput.Count; i++)
        {
            if (overrideTrackWithInput[i] && myTimeline.outputTrackCount > i)
            {
                TrackAsset myTrack = myTimeline.GetOutputTrack(i);
                myDirector.SetGenericBinding(myTrack, input);
            }
        }
    }
}

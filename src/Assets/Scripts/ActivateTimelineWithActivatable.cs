/*
 * Plays a timeline on interaction, binding the interacting object into it and keeping track of
 * that object until the timeline calls back. Interacted_Generic stores the caller's Animator,
 * reparents the caller, binds tracks through a helper or per-track flags, sets the mobility flag
 * and plays. It also disables the player's controls when the caller is the player.
 * ActivateMyActivatables then runs the base activation for the stored caller, and EndInteraction
 * restores controls, parent and movement flag and clears the caller, so both depend on
 * Interacted_Generic having run first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

public class ActivateTimelineWithActivatable : ActivateActivatable
{
    [Header("Timeline Variables")]
    public PlayableDirector myDirector;
    /// <summary>
    /// Start overwrites this with the director's playable asset whenever a director is set.
    /// </summary>
    public TimelineAsset myTimeline;

    [Tooltip("Unity currently returns tracks + 1, with the first track being an invisible track. So, the track at index 1 wil be the first track in the timeline.")]
    public List<bool> overrideTrackWithInput;
    public Vector3 offsetPosition;
    public Vector3 offsetRotation;
    public RelayAnimationEvents myRelayAnimationEvents;

    /// <summary>
    /// The interacting object's Animator, set from the interaction until EndInteraction clears it;
    /// ActivateMyActivatables treats null as no interaction in progress.
    /// </summary>
    Animator caller;
    PlayerAnimation callerPA;
    RuntimeAnimatorController callerController;
    Rigidbody callerRB;
    RigidbodyConstraints callerConstraints;
    bool prevRootValue;
    public bool isSecondary { get; protected set; }
    public TimelineBindingHelper myBindingHelper;
    public Transform callerTimelineParent;
    Transform callersPreviousParent;

    public void OnValidate()
    {
        if(myDirector == null)
        {
            myDirector = GetComponent<PlayableDirector>();
        }

        if(myTimeline == null && myDirector != null)
        {
            myTimeline = (TimelineAsset)myDirector.playableAsset;
        }

        SizeTrackList();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if(myRelayAnimationEvents != null)
        {
            myRelayAnimationEvents.myActivateAnimatedActivatable = this;
        }
    }

    protected override void Start()
    {
        base.Start();
        if(myDirector != null)
        {
            myTimeline = (TimelineAsset)myDirector.playableAsset;
        }
    }

    [ContextMenu("Size the override Track List")]
    protected void SizeTrackList()
    {
        if (myTimeline != null)
        {
            if (debug) Debug.Log("Timeline is not null", this);
            if (overrideTrackWithInput == null)
            {
                if (debug) Debug.Log("list is null, making a new one", this);
                overrideTrackWithInput = new List<bool>(myTimeline.outputTrackCount);
            }
            else
            {
                if (debug) Debug.Log("list is not null, change size", this);
                int trackCount = myTimeline.outputTrackCount;

                if(trackCount != overrideTrackWithInput.Count)
                {
                    if (debug) Debug.Log("change list size to: " + trackCount.ToString(),this);
                    while(overrideTrackWithInput.Count < trackCount)
                    {
                        overrideTrackWithInput.Add(false);
                    }

                    while(overrideTrackWithInput.Count > trackCount)
                    {
                        overrideTrackWithInput.RemoveAt(overrideTrackWithInput.Count - 1);
                    }
                }
            }
        }
        else
        {
            Debug.LogError("Timeline IS null",this);
        }
    }
    protected override void Interacted_Generic(GameObject callerObject, bool secondaryInteract)
    {
        //Gathering components referenced in method body.
        caller = callerObject.GetComponent<Animator>();
        prevRootValue = caller.applyRootMotion;

        isSecondary = secondaryInteract;

        if (myDirector != null)
        {
            Debug.Log("Reparenting " + caller + " in Interacted_Generic()");
            callersPreviousParent = caller.transform.parent;
            // Without a timeline parent the parent stays the same, but the previous parent is
            // stored either way for EndInteraction.
            callerObject.transform.parent = callerTimelineParent != null ? callerTimelineParent : callerObject.transform.parent;
            
            BindTimelineTracks(callerObject.gameObject);
            PlayerMovement pm = caller.GetComponent<PlayerMovement>();
            if(pm != null)
            {
                pm.usingMobilitySpot = true;
            }
            myDirector.Play();
            if(Singleton<ControlManager>.instance_Initialised && 
               Singleton<PlayerManager>.instance_Initialised &&
               Singleton<PlayerManager>.instance.player == callerObject)
            {
                // Only the player's controls are disabled, and only when both singletons are
                // initialised.
                Singleton<ControlManager>.instance.DisablePlayerControls(this, new ControlManager.ControlType[] { ControlManager.ControlType.Interaction, ControlManager.ControlType.Movement, ControlManager.ControlType.Mobility, ControlManager.ControlType.Tools } );
            }
        }
    }

    public void ActivateMyActivatables()
    {
        if(debug) Debug.Log("ActivateTimelineWithActivatable.ActivateMyActivatables()");
        if(caller != null)
        {
            // Runs the parent class's activation for the stored caller; when no interaction is
            // active, nothing happens.
            base.Interacted_Generic(caller.gameObject, isSecondary);
        }
    }

    public void EndInteraction()
    {
        if(debug) Debug.Log("ActivateTimelineWithActivatable.EndInteraction()");
        if(Singleton<ControlManager>.instance_Initialised)
        {
            Singleton<ControlManager>.instance.EnablePlayerControls(this, new ControlManager.ControlType[1]);
        }

        if(caller != null)
        {
            PlayerMovement pm = caller.GetComponent<PlayerMovement>();
            if(pm != null)
            {
                pm.usingMobilitySpot = false;
            }
            Collider col = caller.GetComponent<Collider>();
            // Runs this component's own trigger-exit handling with the caller's collider, as if
            // the caller had left the volume.
            OnTriggerExit(col);
            caller.transform.parent = callersPreviousParent;
        
            caller = null;
        }

        if(Singleton<ControlManager>.instance_Initialised)
        {
            Singleton<ControlManager>.instance.EnablePlayerControls(this, ControlManager.ControlType.Interaction, ControlManager.ControlType.Mobility, ControlManager.ControlType.Tools);
        }
    }

    public void BindTimelineTracks(GameObject input)
    {
        if(debug) Debug.Log("Binding Timeline Tracks !");
        if (myTimeline == null)
        {
            myTimeline = (TimelineAsset)myDirector.playableAsset;
        }

        // A binding helper replaces the per-track flags entirely; the return skips the loop below.
        if(myBindingHelper != null)
        {
            myBindingHelper.ReceiveObjectForBinding(input);
            return;
        }

        for (int i = 0; i < overrideTrackWithInput.Count; i++)
        {
            // The count check skips flags past the timeline's tracks, for example in a list left
            // longer than the track count after the asset changed.
            if (overrideTrackWithInput[i] && myTimeline.outputTrackCount > i)
            {
                TrackAsset track = myTimeline.GetOutputTrack(i);
                myDirector.SetGenericBinding(track, input);
            }
        }
    }
}

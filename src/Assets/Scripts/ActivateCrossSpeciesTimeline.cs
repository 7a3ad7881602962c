/*
 * Extends the timeline interaction so that the caller's race picks which director and timeline
 * play. The race comes from the Player tag or the caller's Base_AI, and it is matched against
 * paired lists of directors and races before the base class binds tracks and plays.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;

public class ActivateCrossSpeciesTimeline : ActivateTimelineWithActivatable
{
    public AIEnum.AIRace currentRace;
    public List<PlayableDirector> myTimelines;
    public List<AIEnum.AIRace> timelineSpecies;


    protected override void Interacted_Generic(GameObject callerObject, bool secondaryInteract)
    {
        DetermineRace(callerObject);
        ChooseTimeline(currentRace);

        base.Interacted_Generic(callerObject, secondaryInteract);
    }

    [ContextMenu("Test Race Dtermination")]
    void TestRace()
    {
        DetermineRace(lastCaller);
    }

    /// <summary>
    /// The Player tag takes priority over any Base_AI; a caller with neither leaves the race at
    /// none.
    /// </summary>
    protected virtual void DetermineRace(GameObject targetObject)
    {
        currentRace = AIEnum.AIRace.none;

        if(targetObject.tag == "Player")
        {
            currentRace = AIEnum.AIRace.Mouse;
            return;
        }

        Base_AI tempBase = targetObject.GetComponent<Base_AI>();
        if(tempBase != null)
        {
            currentRace = tempBase.aIRace;
        }
    }

    [ContextMenu("Test Timeline Assignment")]
    void testTimelineAssignment()
    {
        ChooseTimeline(currentRace);
    }

    protected virtual void ChooseTimeline(AIEnum.AIRace targetRace)
    {
        PlayableDirector newDirector = null;

        // Entries are paired by index across the two lists. With several matches the last one
        // wins, and directors beyond the length of the race list are never chosen.
        for (int i = 0; i < myTimelines.Count; i++) {
            if(timelineSpecies.Count > i && timelineSpecies[i] == targetRace)
            {
                newDirector = myTimelines[i];
            }
        }

        if(newDirector != null)
        {
            myDirector = newDirector;
            myTimeline = (UnityEngine.Timeline.TimelineAsset) myDirector.playableAsset;
            // Resizes the per-track override flags to the output track count of the newly chosen
            // timeline.
            SizeTrackList();
        }
        else
        {
            // With no match, the previously assigned director and timeline stay in place, and the
            // base class plays those.
            Debug.LogWarning("Did not have a timeline to match the species of " + targetRace,this);
        }
    }
}

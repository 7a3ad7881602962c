/*
 * Represents a jam pickup driven by a timeline. Start registers the jam with its count and shows
 * it either collected or uncollected by setting the timeline's time. Activation plays the
 * timeline, and JamCollected records the collection and shows a popup.
 */
using UnityEngine;
using UnityEngine.Playables;

public class PickupJam : Activatable
{
    public int jamID;
    public int jamCount = 100;

    public Collider myInteractionCollider;
    public PlayableDirector myTimelineDirector;

    void Start()
    {
        // Registers before the collected check, so the progression manager knows this ID and count
        // first.
        ProgressionManager.instance.RegisterJam(jamID, jamCount);

        if (ProgressionManager.instance.IsJamCollected(jamID))
        {
            Debug.Log(string.Format("Jam already collected. ID: {0}", jamID), this);
            // Jumping to the end of the timeline shows the collected state and disables the
            // collider so the jam cannot be interacted with again.
            myTimelineDirector.time = myTimelineDirector.playableAsset.duration;

            myInteractionCollider.enabled = false;
        }
        else
        {
            Debug.Log(string.Format("Jam not already collected. ID: {0}", jamID), this);
            myTimelineDirector.time = 0;
            myInteractionCollider.enabled = true;
        }

        Debug.Log("Evaluating timeline.", this);
        // Evaluate applies the chosen time at once without playing the timeline.
        myTimelineDirector.Evaluate();
    }

    protected override void VirtualActivate()
    {
        if (debug)
        {
            Debug.Log("PickupJam.VirtualActivate()", this);
        }
        // Plays from the timeline's current time, which is 0 for an uncollected jam.
        myTimelineDirector.Play();
    }

    /// <summary>
    /// Records the jam by ID and shows a popup with the count; for example, a jamCount of 100 shows
    /// "Collected 100 jam."
    /// </summary>
    public void JamCollected()
    {
        ProgressionManager.instance.JamCollected(jamID);
        JournalManager.instance.NewPopupText("Collected " + jamCount + " jam.");
    }
}

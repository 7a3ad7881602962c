/*
 * Starts and stops a transition timeline together with its GameObject, and reports where the
 * transport lands.
 */
using UnityEngine;
using UnityEngine.Playables;

public class OwlTransportActivatable : Activatable
{
    public Transform destinationLocation;
    public PlayableDirector transitionTimeline;
    public GameObject transitionGameObject;
    public Transform newDefaultEntryPoint;
    public Transform newDefaultExitPoint;

    /// <summary>
    /// Returns the destination's position, or this object's own position when no destination is
    /// assigned.
    /// </summary>
    public Vector3 GetDestinationLocation()
    {
        if (destinationLocation != null)
        {
            return destinationLocation.position;
        }
        return transform.position;
    }

    protected override void VirtualActivate()
    {   
        Debug.Log("<color=pink>Initiate transport</color>", this);
        base.VirtualActivate();

        // transitionGameObject is used only when a timeline is assigned, and it has no null check
        // of its own, so the two fields have to be set together.
        if (transitionTimeline != null)
        {
            transitionTimeline.Play();
            transitionGameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Reverses activation by stopping the timeline and hiding the transition object, under the
    /// same timeline check.
    /// </summary>
    public void Deactivate()
    {
        if (transitionTimeline != null)
        {
            transitionTimeline.Stop();
            transitionGameObject.SetActive(false);
        }
    }
}

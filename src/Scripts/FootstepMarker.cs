/*
 * A timed marker that registers with FootStepManager on Start and counts its lifetime down each
 * frame. When the time runs out it unregisters and destroys its GameObject.
 */
using UnityEngine;

public class FootstepMarker : MonoBehaviour
{
    public bool ratMarker;

    public float markerLifetime;
    public float currentMarkerLifetime;

    /// <summary>
    /// Seconds elapsed since Start: a markerLifetime of 5 with 3 left gives 2.
    /// </summary>
    public float aliveTime
    {
        get { return markerLifetime - currentMarkerLifetime; }
    }

    void Start()
    {
        currentMarkerLifetime = markerLifetime;
        Singleton<FootStepManager>.instance.AddFootstepMarker(this);
    }

    void Update()
    {
        // A lifetime of zero or less removes the marker on its first Update.
        if(currentMarkerLifetime > 0)
        {
            currentMarkerLifetime -= Time.deltaTime;
        }
        else
        {
            Singleton<FootStepManager>.instance.RemoveFootstepMarker(this);
            Destroy(gameObject);
        }
    }
}

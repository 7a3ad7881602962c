/*
 * A particle effect that an interaction switches on for lifetime seconds. Interacted_Generic tells
 * the caller's CharacterMaybe to leave scent and enables emission, storing the stop time in timer.
 * Update switches emission off once Time.time passes that time, and Start switches it off so the
 * effect begins idle.
 */
using UnityEngine;

public class LeaveScentPoint : Interactable
{
    [Space(10)]
    public ParticleSystem scentParticleSystem;
    public float lifetime; // The duration of the particle system
    /// <summary>
    /// Absolute Time.time at which emission stops, or Mathf.Infinity while idle. For example,
    /// interacting at t=10 with lifetime 5 stops emission at t=15.
    /// </summary>
    float timer; // The time that the particles should stop

    
    protected override void Start()
    {
        base.Start();

        DisableScent();
    }

    void Update()
    {
        if (Time.time > timer)
        {
            DisableScent();
        }
    }

    protected override void Interacted_Generic(GameObject callerObject, bool secondaryInteract)
    {
        if (debug) { Debug.Log("LeaveScentPoint.Interact()", this); }

        CharacterMaybe characterMaybe = callerObject.GetComponent<CharacterMaybe>();
        if (characterMaybe != null)
        {
            characterMaybe.LeaveScent();
        }

        EnableScent();
    }

    #region Scent Functions

    void EnableScent()
    {
        if (debug) { Debug.Log("LeaveScentPoint.EnableScent()", this); }

        if (scentParticleSystem != null)
        {
            ParticleSystem.EmissionModule emission = scentParticleSystem.emission;
            emission.enabled = true;

            timer = Time.time + lifetime;
        }
    }

    public void DisableScent()
    {
        if (debug) { Debug.Log("LeaveScentPoint.DisableScent()", this); }

        if (scentParticleSystem != null)
        {
            ParticleSystem.EmissionModule emission = scentParticleSystem.emission;
            emission.enabled = false;

            timer = Mathf.Infinity;
        }
    }

    #endregion
}

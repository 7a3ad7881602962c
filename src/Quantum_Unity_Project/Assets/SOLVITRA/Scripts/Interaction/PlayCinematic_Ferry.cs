/*
 * Extends the cinematic with a ferry crank. The crank's MatchRotation is switched on while the
 * timeline plays. When the timeline ends, the player animator's named bool is cleared and
 * MatchRotation is switched off before the base end handling restores controls and positions.
 * ResetCrank eases the crank's local X angle back toward zero over a given time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayCinematic_Ferry : PlayCinematic
{
    [Header("Crank Info")]
    public string animationValue;
    public MatchRotation crankMatchRotation;
    public Transform crankRotatingTransform;
    public float crankResetTime;

    protected override void VirtualActivate()
    {
        if (debug)
        {
            Debug.Log("PlayCinematic_Ferry.Interacted_Generic()", this);
        }

        base.VirtualActivate();
    }
    protected override void CinematicStarted()
    {
        if (debug)
        {
            Debug.Log("PlayCinematic_Ferry.CinematicStarted()");
        }

        //Turn on match rotation;
        if (crankMatchRotation != null)
        {
            crankMatchRotation.enabled = true;
        }
    }

    protected override void CinematicEnded()
    {
        if (debug)
        {
            Debug.Log("PlayCinematic_Ferry.CinematicEnded()");
        }

        // Update Animation Info
        if (playerAnimator != null)
        {
            playerAnimator.SetBool(animationValue, false);
        }

        //Turn off match rotation;
        if (crankMatchRotation != null)
        {
            crankMatchRotation.enabled = false;
        }

        // Called last, so controls return and the completion event fires only after the crank and
        // animator are reset.
        base.CinematicEnded();
    }

    IEnumerator ResetCrank(float time)
    {
        float timer = 0.0f;
        float lerp = 0.0f;
        float startRotation = crankRotatingTransform.localEulerAngles.x;

        // Mathf.DeltaAngle(350, 0) is 10, so a crank at 350 degrees keeps turning; the loop also
        // ends once timer reaches time.
        while (timer < time && Mathf.DeltaAngle(crankRotatingTransform.localEulerAngles.x, 0.0f) > 0.1f)
        {
            timer = Mathf.Min(timer + Time.deltaTime, time);
            // Runs from 0 to 1; with time 2 and 0.5 seconds elapsed it is 0.25, and LerpAngle
            // takes the shorter way round.
            lerp = timer / time;
            crankRotatingTransform.localEulerAngles = new Vector3(
                Mathf.LerpAngle(startRotation, 0.0f, lerp),
                0.0f,
                0.0f);

            yield return new WaitForEndOfFrame();
        }

        // Snaps exactly to zero whether the loop ended on time or on tolerance.
        crankRotatingTransform.localRotation = Quaternion.identity;
    }
}

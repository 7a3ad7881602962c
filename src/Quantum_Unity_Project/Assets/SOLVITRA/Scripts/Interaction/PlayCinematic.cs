/*
 * Runs a timeline cutscene on activation unless a saved game is being continued. Player movement,
 * interaction and mobility controls are disabled, the screen fades, and the director plays to
 * completion. Control then returns, the player and refugee agents are moved to their end spots,
 * and the static cinematicCompleted event fires. CinematicStarted and CinematicEnded are virtual
 * hooks that subclasses extend around the playback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class PlayCinematic : Activatable
{
    public delegate void CinematicCompleted();
    /// <summary>
    /// Static, so a listener hears the completion of every PlayCinematic instance rather than one
    /// particular cutscene.
    /// </summary>
    public static event CinematicCompleted cinematicCompleted;

    [Header("Cinematic Info")]
    public UnityEngine.Playables.PlayableDirector myDirector;

    [Header("Player Info")]
    public Animator playerAnimator;
    public Transform playerEndSpot;

    [Header("Refugee Info")]
    public List<NavMeshAgent> refugeeNavMeshAgents;
    public List<Transform> refugeeEndSpots;

    protected override void VirtualActivate()
    {
        if (!Singleton<SaveManager>.instance.continueGame)
        {
            if (debug)
            {
                Debug.Log("PlayCinematic.VirtualActivate()", this);
            }

            Singleton<ControlManager>.instance.DisablePlayerControls(this, new ControlManager.ControlType[] { ControlManager.ControlType.Movement, ControlManager.ControlType.Interaction, ControlManager.ControlType.Mobility });
            StartCoroutine(StartCinematic());
        }
    }

    IEnumerator StartCinematic()
    {
        if (debug)
        {
            Debug.Log("PlayCinematic.StartCinematic(" + delay + ")", this);
        }

        ScreenFade.TransitionFade(0.5f, 0.5f);
        yield return new WaitForSeconds(0.5f);

        if (myDirector != null)
        {
            CinematicStarted();
            myDirector.Play();
            // Waiting for Playing first stops the WaitWhile below from finishing at once if the
            // director has not yet reached the Playing state on the frame Play was called.
            yield return new WaitUntil(() => myDirector.state == UnityEngine.Playables.PlayState.Playing);
            yield return new WaitWhile(() => myDirector.state == UnityEngine.Playables.PlayState.Playing);
            CinematicEnded();
        }
        else
        {
            // With no director, the controls disabled in VirtualActivate are restored straight
            // away, so the player is not left locked out.
            Singleton<ControlManager>.instance.EnablePlayerControls(this, new ControlManager.ControlType[] { ControlManager.ControlType.Movement, ControlManager.ControlType.Interaction, ControlManager.ControlType.Mobility });
        }
    }

    protected virtual void CinematicStarted()
    {
        if (debug)
        {
            Debug.Log("PlayCinematic.CinematicStarted()");
        }
    }

    protected virtual void CinematicEnded()
    {
        if (debug)
        {
            Debug.Log("PlayCinematic.CinematicEnded()");
        }

        // Return Control to player
        Singleton<ControlManager>.instance.EnablePlayerControls(this, new ControlManager.ControlType[] { ControlManager.ControlType.Movement, ControlManager.ControlType.Interaction, ControlManager.ControlType.Mobility });

        // Set Player position
        if (playerAnimator != null && playerEndSpot != null)
        {
            playerAnimator.transform.position = playerEndSpot.position;
        }

        // Set Refugee Positions
        for (int i = 0; i < refugeeNavMeshAgents.Count; i++)
        {
            if (refugeeNavMeshAgents[i] != null && i < refugeeEndSpots.Count && refugeeEndSpots[i] != null)
            {
                refugeeNavMeshAgents[i].Warp(refugeeEndSpots[i].position);
                // Warp moves the agent without pathing, and setting the destination to the same
                // point keeps it from walking on toward any earlier target.
                refugeeNavMeshAgents[i].destination = refugeeEndSpots[i].position;
            }
        }

        if (cinematicCompleted != null)
        {
            cinematicCompleted.Invoke();
        }
    }
}

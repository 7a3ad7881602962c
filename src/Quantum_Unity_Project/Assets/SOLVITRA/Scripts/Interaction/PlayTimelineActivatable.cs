/*
 * Applies one chosen command (play, pause, resume or stop) to a PlayableDirector on activation.
 */
using UnityEngine;
using UnityEngine.Playables;

public class PlayTimelineActivatable : Activatable
{
    public enum PlayableAction { Play, Pause, Resume, Stop }

    public PlayableDirector myDirector;
    public PlayableAction action;

    protected override void VirtualActivate()
    {
        base.VirtualActivate();

        // Skipped while this object is inactive in the hierarchy or no director is set, so an
        // inactive trigger never drives the director.
        if (myDirector != null && gameObject.activeInHierarchy)
        {
            switch (action)
            {
                case PlayableAction.Play:
                    myDirector.Play();
                    break;
                case PlayableAction.Pause:
                    myDirector.Pause();
                    break;
                case PlayableAction.Resume:
                    myDirector.Resume();
                    break;
                case PlayableAction.Stop:
                    myDirector.Stop();
                    break;
            }
        }
    }
}

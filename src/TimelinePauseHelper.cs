/*
 * Pauses the assigned director when PauseManager raises a pause and resumes it on unpause. It
 * resumes only a director this component paused itself, so one that was already stopped or paused
 * stays that way.
 */
using UnityEngine;
using UnityEngine.Playables;

public class TimelinePauseHelper : MonoBehaviour
{
    public PlayableDirector myDirector;

    [SerializeField]
    [ShowOnly]
    private bool pausedTimeline;

    /// <summary>
    /// Reset runs when the component is added or reset in the editor, and fills the director from
    /// the same GameObject if none is assigned.
    /// </summary>
    void Reset()
    {
        if (myDirector == null)
        {
            myDirector = gameObject.GetComponent<PlayableDirector>();
        }
    }

    void OnEnable()
    {
        PauseManager.pauseEvent += PauseManager_pauseEvent;
    }

    void OnDisable()
    {
        PauseManager.pauseEvent -= PauseManager_pauseEvent;
    }

    private void PauseManager_pauseEvent(bool paused)
    {
        if (myDirector != null)
        {
            if (paused)
            { 
                // Only a director that is playing is paused, and the flag records that this
                // component paused it.
                if (myDirector.state == PlayState.Playing)
                {
                    pausedTimeline = true;
                    myDirector.Pause();
                }
            }
            else
            {
                // Without the flag set by this component, unpausing leaves the director alone.
                if (pausedTimeline)
                {
                    myDirector.Play();
                    pausedTimeline = false;
                }
            }
        }
    }
}

/*
 * Jumps a playable director to a fixed time in seconds when activated; nothing else about playback
 * changes, and nothing happens without a director.
 */
using UnityEngine;
using UnityEngine.Playables;

public class SetTimelineTimeActivatable : Activatable
{


    [SerializeField] PlayableDirector playableDirector;
    [Tooltip("Time is in seconds; 1.5 is One and a half seconds")]
    [SerializeField] float time;

    protected override void VirtualActivate()
    {
        base.VirtualActivate();

        if(playableDirector != null)
        {
            playableDirector.time = time;
        }
    }
}

/*
 * When activated, plays a timeline on the assigned PlayableDirector, preferring the explicitly
 * chosen asset; in the editor, an empty asset slot is filled from the director's current playable.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

public class ActivatableCutscene : Activatable {
    public PlayableDirector mycutsceneDirector;
    public TimelineAsset myCutsceneToPlay;
    private void OnValidate()
    {
        if (mycutsceneDirector != null && myCutsceneToPlay == null)
        {
            myCutsceneToPlay = (TimelineAsset)mycutsceneDirector.playableAsset;
        }
    }
    protected override void VirtualActivate() {
        base.VirtualActivate();
        if (mycutsceneDirector != null)
        {
            // With no chosen asset, the director plays whatever playable it already holds.
            if (myCutsceneToPlay != null)
            {
                mycutsceneDirector.Play(myCutsceneToPlay);
            }
            else
            {
                mycutsceneDirector.Play();
            }
        }
    }
}

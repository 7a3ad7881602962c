/*
 * While amSyncing is set, each LateUpdate samples the Animation component's clip at the
 * PlayableDirector's progress, measured as time divided by duration, so the clip follows the
 * timeline. The progress can be mirrored. FinishSyncing stops syncing and snaps the clip to a
 * final fraction, by default the end, or the start when mirrored.
 */
using UnityEngine;
using UnityEngine.Playables;

public class CrankAnimationSyncer : MonoBehaviour
{
    public PlayableDirector myDirector;
    public Animation myAnimation;

    public bool invertAnimationDirection;
    public bool amSyncing;

    public void StartSyncing()
    {
        amSyncing = true;
    }
    private void SyncAnimationComponent(float sampleTime)
    {
        if (myAnimation != null && myAnimation.clip != null)
        {
            if (invertAnimationDirection)
                sampleTime = 1f - sampleTime;
            // Example: director time 1 of 4 gives 0.25; when inverted that becomes 0.75, and with
            // a 2-second clip the pose is sampled at 1.5 s.
            myAnimation.clip.SampleAnimation(this.myAnimation.gameObject, sampleTime * myAnimation.clip.length);
        }
    }

    public void FinishSyncing()
    {
        this.FinishSyncing(1.0f);
    }

    public void FinishSyncing(float finalTime)
    {
        this.amSyncing = false;
        this.SyncAnimationComponent(finalTime);
    }

    // Update is called once per frame
    public void LateUpdate()
    {
        if (this.amSyncing && this.myDirector != null)
        {
            // The director time is a double and is converted to float for sampling; nothing is
            // sampled while amSyncing is false or no director is assigned.
            this.SyncAnimationComponent((float)(this.myDirector.time / this.myDirector.duration));
        }
    }

    public void ToggleInvertAnimationDirection()
    {
        this.invertAnimationDirection = !this.invertAnimationDirection;
    }
}

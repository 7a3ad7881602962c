/*
 * Steps a crank through a list of stages, plays a timeline for each transition and keeps a
 * slingshot target in step with the current stage. currentStageIndex is the stage being moved to,
 * and previousStageIndex is the stage whose timelines get played; each move sets them equal again.
 * A reset blocks player controls until the reset timeline stops.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;

public class MultistateCrankController : MonoBehaviour
{
    /// <summary>
    /// The timelines of one stage, each optional. They play when this stage is left forward, left
    /// backward, or reset back to stage 0.
    /// </summary>
    [Serializable]
    public class TimelineGroup
    {
        public PlayableDirector nextTimeline;
        public PlayableDirector previousTimeline;
        public PlayableDirector resetTimeline;
    }

    public List<TimelineGroup> stages;
    public int startingLoadPositionIndex;

    [ShowOnly]
    public int previousStageIndex;
    [ShowOnly]
    public int currentStageIndex;

    public ActivateTimelineWithActivatable myATWA;
    public SlingshotTarget shootableTarget;
    public Transform shootableTargetRootTransform;

    void Start()
    {
        if (stages == null)
        {
            stages = new List<TimelineGroup>();
        }

        // Clamps the starting index to the last stage: a starting index of 5 with 3 stages starts
        // at 2.
        currentStageIndex = Mathf.Min(startingLoadPositionIndex, stages.Count - 1);
        previousStageIndex = currentStageIndex;
        SetTargetEnabled();
    }

    public void ChangePosition()
    {
        NextPosition();
    }

    private void NextPosition()
    {
        // Wraps past the last stage to 0, so with 3 stages the order is 0, 1, 2, 0. The timeline
        // that plays belongs to the stage being left.
        currentStageIndex = (currentStageIndex + 1) % stages.Count;
        if (stages[previousStageIndex] != null && stages[previousStageIndex].nextTimeline != null)
        {
            stages[previousStageIndex].nextTimeline.Play();
        }
        previousStageIndex = currentStageIndex;

        SetTargetEnabled();
    }

    private void PreviousPosition()
    {
        currentStageIndex = Mathf.Max(currentStageIndex - 1,0);
        // Plays only when the index actually dropped, so nothing plays at stage 0.
        if (currentStageIndex < previousStageIndex)
        {
            if (stages[previousStageIndex] != null && stages[previousStageIndex].previousTimeline != null)
            {
                stages[previousStageIndex].previousTimeline.Play();
            }
            previousStageIndex = currentStageIndex;
        }
        SetTargetEnabled();
    }

    public void ResetPosition()
    {
        currentStageIndex = 0;
        // Nothing is played or blocked when the crank is already at stage 0.
        if(previousStageIndex > 0)
        {
            if (stages[previousStageIndex] != null && stages[previousStageIndex].resetTimeline != null)
            {
                // Controls stay disabled until ResetTimeline_stopped runs on the director's
                // stopped event.
                Singleton<ControlManager>.instance.DisableAllPlayerControls(this);
                stages[previousStageIndex].resetTimeline.stopped += ResetTimeline_stopped;
                stages[previousStageIndex].resetTimeline.Play();
            }
            previousStageIndex = 0;
        }
        SetTargetEnabled();
    }

    private void ResetTimeline_stopped(PlayableDirector obj)
    {
        Singleton<ControlManager>.instance.EnableAllPlayerControls(this);
        // Unsubscribes so the handler runs once per reset, and later stops of the same director
        // don't enable controls again.
        obj.stopped -= ResetTimeline_stopped;
    }

    public void SetTargetEnabled()
    {
        if (shootableTarget != null)
        {
            shootableTarget.enabled = currentStageIndex > 0;
            if (shootableTargetRootTransform != null)
            {
                // Away from stage 0 the target is enabled and raised by 0.35 units; at stage 0 it
                // is disabled and sits at its origin.
                shootableTargetRootTransform.localPosition = currentStageIndex > 0 ? new Vector3(0, .35f, 0) : Vector3.zero;
            }
        }
    }

}

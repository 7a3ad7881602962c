/*
 * Drives a PlayableDirector by hand from button presses. StartButtonMash switches the director to
 * Manual update and keeps its previous update mode and its current time, which becomes the lower
 * limit for rewinding. Update samples the named button every timeBetweenChecks seconds and moves a
 * raw level toward 1 after presses or toward -1 otherwise; a smoothed copy of that level then
 * advances or rewinds the timeline. Reaching endMashTime ends with success, which restores the
 * update mode, plays on and activates successActivatable; a checkpoint reset ends the mash without
 * success.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Events;

public class TimelineButtonMash : MonoBehaviour
{
    public string buttonName;

    public float timeBetweenChecks = 0.1f;

    public float activationGainPerPressedCheck = 0.2f;
    public float activationLostPerUnpressedCheck = 0.1f;

    [ShowOnly]
    public PlayableDirector currentDirector;

    [ShowOnly]
    public DirectorUpdateMode prevUpdateMode;

    [ShowOnly]
    public double minTimelineTime;

    public float nextCheckTime;

    public bool buttonPressedSinceLastCheck;
    public float rawActivationLevel;
    public float smoothedActivationLevel;

    public float endMashTime;

    public Activatable successActivatable;

    //to enhance the feel of button mashing
    public Interactable dummyInteractable;

    private void OnEnable()
    {
        SaveManager.checkPointResetStarted += SaveManager_checkPointResetStarted;
    }

    private void OnDisable()
    {
        SaveManager.checkPointResetStarted -= SaveManager_checkPointResetStarted;
    }

    private void SaveManager_checkPointResetStarted()
    {
        EndButtonMash(false);
    }

    // Update is called once per frame
    void Update()
    {
        //update raw activation level
        if(currentDirector != null)
        {
            // Presses are read every frame and latched until the next check, so a press on a frame
            // with no check still counts.
            if (Singleton<KeybindsManager>.instance.GetButtonDown(buttonName))
            {
                buttonPressedSinceLastCheck = true;
            }


            if(nextCheckTime < Time.time)
            {
                if (buttonPressedSinceLastCheck)
                {
                    // With the defaults (gain 0.2, loss 0.1, a check every 0.1 s), steady mashing
                    // lifts the raw level from 0 to 1 in five checks, about 0.5 s. Stopping brings
                    // it from 1 to -1 over twenty checks, about 2 s.
                    rawActivationLevel = Mathf.MoveTowards(rawActivationLevel, 1, activationGainPerPressedCheck);
                }
                else
                {
                    rawActivationLevel = Mathf.MoveTowards(rawActivationLevel, -1, activationLostPerUnpressedCheck);
                }

                nextCheckTime = Time.time + timeBetweenChecks;
                buttonPressedSinceLastCheck = false;
            }

            // The smoothed level follows the raw one at up to one unit per second and acts as
            // playback speed, from -1 to 1 timeline seconds per real second.
            smoothedActivationLevel = Mathf.MoveTowards(smoothedActivationLevel, rawActivationLevel, Time.deltaTime);

            // When a rewind would come within one frame's time of the start point, the time clamps
            // to minTimelineTime and both levels reset to 0, so idling at the start builds up no
            // backward speed.
            if (smoothedActivationLevel < 0 && currentDirector.time - Time.deltaTime < minTimelineTime)
            {
                currentDirector.time = minTimelineTime;
                rawActivationLevel = 0;
                smoothedActivationLevel = 0;
            }
            else
            { 
                currentDirector.time += smoothedActivationLevel * Time.deltaTime;
            }

            // In Manual mode the director does not update by itself, so Evaluate is what applies
            // the new time each frame.
            currentDirector.Evaluate();

            if(currentDirector.time >= endMashTime)
            {
                EndButtonMash(true);
            }
        }
    }

    public void StartButtonMash(PlayableDirector newDirector)
    {
        // A mash that is already running ends without success first, which restores its director's
        // previous update mode.
        if(currentDirector != null)
        {
            EndButtonMash(false);
        }

        currentDirector = newDirector;
        prevUpdateMode = currentDirector.timeUpdateMode;
        currentDirector.timeUpdateMode = DirectorUpdateMode.Manual;
        // minTimelineTime keeps the timeline from being rewound before the point where the mash
        // began.
        minTimelineTime = currentDirector.time;

        if(dummyInteractable != null)
        {
            Singleton<WorldspaceIconManager>.instance.EnterInteractMashRange(dummyInteractable);
        }
    }

    public void EndButtonMash(bool success)
    {
        // These resets run even when no director is active, so ending an idle mash is harmless.
        minTimelineTime = 0;
        rawActivationLevel = 0;
        smoothedActivationLevel = 0;
        buttonPressedSinceLastCheck = false;

        if(currentDirector != null)
        {
            currentDirector.timeUpdateMode = prevUpdateMode;

            if (success)
            {
                // On success, playback resumes from the time reached, under the restored update
                // mode.
                currentDirector.Play();
                if (successActivatable != null)
                {
                    successActivatable.Activate();
                }
            }

            currentDirector = null;
        }

        if (dummyInteractable != null)
        {
            Singleton<WorldspaceIconManager>.instance.LeaveInteractMashRange(dummyInteractable);
        }
    }
}

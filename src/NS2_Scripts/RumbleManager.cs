/*
 * Singleton that queues rumble requests and makes the highest-priority one active. It drives the
 * current gamepad's motors from that request and ages every request by unscaled time, so rumble
 * still times out while the game's timescale is zero. When the queue becomes empty, all haptics
 * are stopped. Callers keep the returned RumbleEvent if they want to end it early with
 * RemoveRumbleEvent.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

public class RumbleManager : Singleton<RumbleManager>
{
    private bool rumblePaused = false;
    private RumbleEvent activeRumbleEvent;
    private List<RumbleEvent> rumbleEvents;
    private int currentPriority = 0;

    private void OnEnable()
    {
        if(rumbleEvents == null)
        {
            rumbleEvents = new List<RumbleEvent>();
        }
    }

    private void Update()
    {
        if(rumbleEvents != null)
        {
            // Motor speeds are only sent when the active event changes, not every frame. Timers
            // run after activation, so an event with a duration of 0 still rumbles for one frame.
            if (SetActiveRumbleEvent())
            {
                ActivateRumble();
            }
            UpdateTimers();
        }
    }

    public void PauseHaptics()
    {
        // The flag makes repeated pause or resume calls harmless. StopHaptics clears it.
        if (!rumblePaused)
        {
            InputSystem.PauseHaptics();
            rumblePaused = true;
        }
    }

    public void ResumeHaptics()
    {
        if (rumblePaused)
        {
            InputSystem.ResumeHaptics();
            rumblePaused = false;
        }
    }

    public void StopHaptics() // stops haptics/rumbling on active gamepad and clears list/resets priority
    {
        // Zeroes the motors before the system-wide reset.
        Gamepad.current?.SetMotorSpeeds(0.0f, 0.0f);
        InputSystem.ResetHaptics();
        rumbleEvents?.Clear();
        rumblePaused = false;
        currentPriority = 0;
    }

    public RumbleEvent AddRumbleEvent(float lowFreq, float highFreq, float duration) // overload with default priority
    {
        return AddRumbleEvent(lowFreq, highFreq, duration, 1); 
    }

    public RumbleEvent AddRumbleEvent(float lowFreq, float highFreq, float duration, int priority)
    {
        // Requests are dropped unless a controller is in use, and callers then get null.
        // Frequencies are clamped to 0..1, but the duration is left as given.
        if (KeybindsManager.instance.isController)
        {
            RumbleEvent newRumble = new RumbleEvent(Mathf.Clamp01(lowFreq), Mathf.Clamp01(highFreq), duration, priority);
            rumbleEvents.Add(newRumble);

            return newRumble;
        }

        return null;
    }

    public void RemoveRumbleEvent(RumbleEvent eventToRemove)
    {
        if (rumbleEvents.Contains(eventToRemove))
        {
            // Clearing the active event lets the next Update pick a replacement and send its motor
            // speeds.
            if(eventToRemove == activeRumbleEvent)
            {
                activeRumbleEvent = null;
            }

            rumbleEvents.Remove(eventToRemove);

            if (rumbleEvents.Count == 0) // if there are no more rumble events, stop rumble haptics/etc
            {
                StopHaptics();
            }
        }
    }

    /// <summary>
    /// Returns true only when the active event changes. An event replaces the current one only with
    /// a strictly higher priority, so ties keep the earlier one. Example: with priorities 1, 3, 3
    /// and nothing active, index 0 is taken first and then replaced by index 1; index 2 does not
    /// win.
    /// </summary>
    private bool SetActiveRumbleEvent() // gets the highest priority rumble event 
    {
        bool activeSet = false;

        for(int i = 0; i < rumbleEvents.Count; i++)
        {
            if(activeRumbleEvent == null)
            {
                activeRumbleEvent = rumbleEvents[i];
                activeSet = true;
            }
            else if(rumbleEvents[i] != activeRumbleEvent)
            {
                if (rumbleEvents[i].priority > activeRumbleEvent.priority)
                {
                    activeRumbleEvent = rumbleEvents[i];
                    activeSet = true;
                }
            }
        }

        return activeSet;
    }

    private void ActivateRumble()
    {
        Gamepad.current?.SetMotorSpeeds(activeRumbleEvent.lowFreq, activeRumbleEvent.highFreq);
    }

    private void UpdateTimers()
    {
        // Walks backward so that removing an entry doesn't skip the next one.
        for (int i = rumbleEvents.Count - 1; i >= 0; i--)
        {
            rumbleEvents[i].rumbleTimeActive += Time.unscaledDeltaTime;
            if (rumbleEvents[i].rumbleTimeActive > rumbleEvents[i].rumbleDuration)
            {
                if(rumbleEvents[i] == activeRumbleEvent)
                {
                    activeRumbleEvent = null;
                }

                rumbleEvents.Remove(rumbleEvents[i]);
            }
        }

        // Runs every frame in which the list is empty, not only when the last event expires.
        if(rumbleEvents.Count == 0) // if there are no more rumble events, need to stop rumble haptics/etc
        {
            StopHaptics();
        }
    }

    public class RumbleEvent
    {
        public float lowFreq;
        public float highFreq;
        public float rumbleDuration;
        /// <summary>
        /// Starts at 0. The event is removed once this exceeds rumbleDuration.
        /// </summary>
        public float rumbleTimeActive; // track how long rumble has been active to stop remove + stop after duration
        public int priority; // the highest priority event is active

        public RumbleEvent(float lowFreq, float highFreq, float rumbleDuration, int priority)
        {
            this.lowFreq = lowFreq;
            this.highFreq = highFreq;
            this.rumbleDuration = rumbleDuration;
            this.priority = priority;
        }
    }
}

/*
 * Runs myActivatables on a randomized repeating timer. Activation starts the timer; Update counts
 * it down by frame time, fires the list each time it runs out, then picks a new delay between
 * minTime and maxTime. runActivates holds the remaining number of fires, and a negative value
 * means no limit. Activating while the timer runs follows timerInterruptionBehavior, and
 * StartTimer, StopTimer and ResumeTimer can also drive the state directly.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActivateOnTimer : Activatable 
{
    public enum TimerInterruptionBehavior
    {
        Ignore,
        Stop,
        Restart
    }

    public List<Activatable> myActivatables;
    [Tooltip("How many times to activate the list after being activated.  Values below zero represent an infinite number of times.")]
    public int numTimesToActivate = -1;
    [Tooltip("What to do if activated while the timer is already running.")]
    public TimerInterruptionBehavior timerInterruptionBehavior;
    public float minTime;
    public float maxTime;
    [Header("Current Run Info")]
    [SerializeField][ShowOnly]
    private bool m_timerRunning;
    public bool timerRunning { get { return m_timerRunning; } protected set { m_timerRunning = value; } }
    [SerializeField] [ShowOnly]
    private int m_runActivates;
    public int runActivates { get { return m_runActivates; } protected set { m_runActivates = value; } }
    [SerializeField][ShowOnly]
    private float m_timeToNextActivation;
    public float timeToNextActivation { get { return m_timeToNextActivation; } protected set { m_timeToNextActivation = value; } }

    void Update()
    {
        // The countdown moves only while the remaining time is positive, so the time zeroed by
        // StopTimer leaves Update idle.
        if (timerRunning && timeToNextActivation > 0)
        {
            timeToNextActivation -= Time.deltaTime;

            if (timeToNextActivation <= 0)
            {
                if (debug)
                {
                    Debug.Log("ActivateOnTimer activating list.", this);
                }
                foreach (Activatable act in myActivatables)
                {
                    if (act != null)
                    {
                        act.Activate();
                    }
                }

                // A negative count is never decremented and never reaches zero, so the list
                // repeats forever. With numTimesToActivate at 2, the list fires twice as the count
                // goes from 2 to 1 to 0. With 0, it fires once and stops.
                if(runActivates > 0)
                {
                    runActivates--;
                }
                
                if(runActivates == 0)
                {
                    timerRunning = false;
                    
                } else
                {
                    timeToNextActivation = Random.Range(minTime, maxTime);
                }
                
            }
        }
    }

    protected override void VirtualActivate()
    {
        if (debug)
        {
            Debug.Log("ActivateOnTimer.VirtualActivate()", this);
        }

        if (timerRunning)
        {
            switch (timerInterruptionBehavior)
            { 
                // Any unlisted value is treated like Ignore.
                default:
                    return;
                case TimerInterruptionBehavior.Ignore:
                    return;
                case TimerInterruptionBehavior.Stop:
                    StopTimer();
                    return;
                case TimerInterruptionBehavior.Restart:
                    StartTimer();
                    return;
            }
        }

        StartTimer();
    }


    public void StartTimer()
    {
        timerRunning = true;
        // Random.Range with floats can return either bound; minTime 2 and maxTime 5 give a delay
        // of 2 to 5 seconds.
        timeToNextActivation = Random.Range(minTime, maxTime);
        runActivates = numTimesToActivate; 
    }

    public void StopTimer()
    {
        timerRunning = false;
        timeToNextActivation = 0;
        runActivates = 0;
    }

    public void ResumeTimer(float remainingTimeToNextActivation, int remainingRunActivates)
    {
        // Sets the state exactly as given, without picking a random delay or reading
        // numTimesToActivate.
        timerRunning = true;
        timeToNextActivation = remainingTimeToNextActivation;
        runActivates = remainingRunActivates;
    }

}

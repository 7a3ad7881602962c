/*
 * Keeps a list of timed camera shake requests and applies the highest-priority one to the noise
 * modules of every registered player virtual camera. Each Update first picks the active event and,
 * only when it changed, writes its amplitude and frequency gains to the modules. It then advances
 * all timers in unscaled time and drops expired events. When the last event expires, shaking stops
 * and the gains return to zero. Cameras must be registered for any shake to show, and pausing
 * zeroes the gains while the events keep ageing.
 */
using System;
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;

public class CameraShakeManager : Singleton<CameraShakeManager> {

    /// <summary>
    /// Set while paused; ResumeCameraShaking only reapplies gains when this is set.
    /// </summary>
    bool cameraShakePaused;
    [SerializeField]
    CameraShakeEvent activeCameraShakeEvent = null;
    [SerializeField]
    List<CameraShakeEvent> cameraShakeEvents;

    [SerializeField]
    readonly List<CinemachineBasicMultiChannelPerlin> playerCameraNoiseModules = new List<CinemachineBasicMultiChannelPerlin>(); 
    
    /// <summary>
    /// One shake request; cameraShakeTimeActive starts at 0 and counts up until it passes
    /// cameraShakeDuration.
    /// </summary>
    [Serializable]
    public class CameraShakeEvent
    {
        public float amplitude;
        public float frequency;
        public float cameraShakeDuration;
        public float cameraShakeTimeActive;
        public int priority;

        public CameraShakeEvent(float amplitude, float frequency, float cameraShakeDuration, int priority)
        {
            this.amplitude = amplitude;
            this.frequency = frequency;
            this.cameraShakeDuration = cameraShakeDuration;
            this.priority = priority;
        }
    }

    protected CameraShakeManager()
    {
    }

    protected override void Awake()
    {
        base.Awake();

        if (cameraShakeEvents == null)
        {
            cameraShakeEvents = new List<CameraShakeEvent>();
        }
    }

    void Update ()
    {
        if(cameraShakeEvents != null)
        {
            // Gains are written only when a different event becomes active, not on every frame.
            if (SetActiveCameraShakeEvent())
            {
                ActivateCameraShake();
            }

            UpdateTimers();
        }
    }

    public void PauseCameraShaking()
    {
        if(!cameraShakePaused)
        {
            DeactivateCameraShake();
            cameraShakePaused = true;
        }
    }

    public void ResumeCameraShaking()
    {
        if(cameraShakePaused)
        {
            // Restores the gains of the event that was active when shaking paused, if it has not
            // expired in the meantime.
            if (activeCameraShakeEvent != null)
            {
                ActivateCameraShake();
            }
            cameraShakePaused = false;
        }
    }

    public void StopCameraShaking()
    {
        // Clears every pending request, zeroes the gains and lifts any pause.
        activeCameraShakeEvent = null;

        cameraShakeEvents?.Clear();

        DeactivateCameraShake();

        cameraShakePaused = false;
    }

    public void AddCameraShakeEvent(float amplitude, float frequency, float duration)
    {
        // Requests made without a priority get priority 1.
        AddCameraShakeEvent(amplitude, frequency, duration, 1);
    }

    public void AddCameraShakeEvent(float amplitude, float frequency, float duration, int priority)
    {
        cameraShakeEvents.Add(new CameraShakeEvent(amplitude, frequency, duration, priority));
    }

    private bool SetActiveCameraShakeEvent()
    {
        cameraShakeEvents.RemoveAll(item => item == null);

        bool setNewActiveCameraEvent = false;

        // Picks the highest priority, and ties keep the earlier choice. Example: with none active
        // and priorities [1, 3, 2], index 0 becomes active, 3 beats 1, and 2 does not beat 3, so
        // the priority 3 event is used and true is returned.
        for (int i = 0; i < cameraShakeEvents.Count; ++i)
        {
            if (activeCameraShakeEvent == null)
            {
                activeCameraShakeEvent = cameraShakeEvents[i];
                setNewActiveCameraEvent = true;
            }
            else if (cameraShakeEvents[i] != activeCameraShakeEvent && cameraShakeEvents[i].priority > activeCameraShakeEvent.priority)
            {
                activeCameraShakeEvent = cameraShakeEvents[i];
                setNewActiveCameraEvent = true;
            }
        }

        return setNewActiveCameraEvent;
    }

    void ActivateCameraShake()
    {
        foreach (CinemachineBasicMultiChannelPerlin module in playerCameraNoiseModules)
        {
            module.m_AmplitudeGain = activeCameraShakeEvent.amplitude;
            module.m_FrequencyGain = activeCameraShakeEvent.frequency;
        }
    }

    void DeactivateCameraShake()
    {
        foreach(CinemachineBasicMultiChannelPerlin module in playerCameraNoiseModules)
        {
            module.m_AmplitudeGain = 0f;
            module.m_FrequencyGain = 0f;
        }
    }

    void UpdateTimers()
    {
        // Walking backwards lets entries be removed without skipping the one after them.
        for (int i = cameraShakeEvents.Count - 1; i >= 0; --i)
        {
            // Unscaled time keeps shakes expiring even when Time.timeScale is 0.
            cameraShakeEvents[i].cameraShakeTimeActive += Time.unscaledDeltaTime;

            if (cameraShakeEvents[i].cameraShakeTimeActive > cameraShakeEvents[i].cameraShakeDuration)
            {
                // Dropping the active event lets the next Update choose the best remaining one and
                // apply its gains.
                if (cameraShakeEvents[i] == activeCameraShakeEvent)
                {
                    activeCameraShakeEvent = null;
                }

                cameraShakeEvents.Remove(cameraShakeEvents[i]);

                // When the last event expires, StopCameraShaking zeroes the gains. Otherwise they
                // keep the expired event's values until the next Update selects another event.
                if(cameraShakeEvents.Count == 0)
                {
                    StopCameraShaking();
                }
            }
        }
    }

    public void RegisterPlayerCamera(CinemachineVirtualCamera newCamera)
    {
        if(newCamera != null && playerCameraNoiseModules != null)
        {
            // Cameras without a Perlin noise component are ignored, and each module is added only
            // once.
            CinemachineBasicMultiChannelPerlin newModule = newCamera.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();
            if(newModule != null)
            {
                if(!playerCameraNoiseModules.Contains(newModule))
                {
                    playerCameraNoiseModules.Add(newModule);
                }
            }
        }
    }

    public void DeregisterPlayerCamera(CinemachineVirtualCamera oldCamera)
    {
        if (oldCamera != null && playerCameraNoiseModules != null)
        {
            CinemachineBasicMultiChannelPerlin oldModule = oldCamera.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();
            if (oldModule != null)
            {
                if (playerCameraNoiseModules.Contains(oldModule))
                {
                    playerCameraNoiseModules.Remove(oldModule);
                }
            }
        }
    }

    /// <summary>
    /// Logs each registered noise module, or NULL for an entry that compares equal to null.
    /// </summary>
    [ContextMenu("Debug Noise Modules")]
    public void DebugNoiseModules()
    {
        foreach (CinemachineBasicMultiChannelPerlin module in playerCameraNoiseModules)
        {
            Debug.Log("Noise Module: " + (module != null ? module.name : "NULL"), module);
        }
    }
}

/*
 * Reports Unity lifecycle callbacks of the object it sits on, configured per callback in the
 * Inspector. Each of the six callbacks checks its own flag field: the LogDebug bit writes the
 * callback name to the console with this component as context, and the Pause bit calls Debug.Break
 * to pause the Editor.
 */
using System;
using UnityEngine;

public class DebugMonoBehaviourEvents : MonoBehaviour
{
    /// <summary>
    /// Values combine as bits: 3 sets both, so the callback logs first and then pauses; 0, the
    /// default for every field, does neither.
    /// </summary>
    [Flags]
    public enum DebugTypes
    {
        LogDebug = 1 << 0,
        Pause = 1 << 1
    }
    public DebugTypes enableDebugType = 0x0;
    public DebugTypes disableDebugType = 0x0;
    public DebugTypes awakeDebugType = 0x0;
    public DebugTypes startDebugType = 0x0;
    public DebugTypes updateDebugType = 0x0;
    public DebugTypes destroyDebugType = 0x0;

    void OnEnable()
    {
        if ((enableDebugType & DebugTypes.LogDebug) != 0)
        {
            Debug.Log("Enable", this);
        }
        if ((enableDebugType & DebugTypes.Pause) != 0)
        {
            Debug.Break();
        }
    }
    void OnDisable()
    {
        if ((disableDebugType & DebugTypes.LogDebug) != 0)
        {
            Debug.Log("Disable", this);
        }
        if ((disableDebugType & DebugTypes.Pause) != 0)
        {
            Debug.Break();
        }
    }
    void Awake()
    {
        if ((awakeDebugType & DebugTypes.LogDebug) != 0)
        {
            Debug.Log("Awake", this);
        }
        if ((awakeDebugType & DebugTypes.Pause) != 0)
        {
            Debug.Break();
        }
    }
    void Start()
    {
        if ((startDebugType & DebugTypes.LogDebug) != 0)
        {
            Debug.Log("Start", this);
        }
        if ((startDebugType & DebugTypes.Pause) != 0)
        {
            Debug.Break();
        }
    }
    void Update()
    {
        // Flags set on updateDebugType act on every frame while the component is enabled, so the
        // Pause bit halts again each time play resumes.
        if ((updateDebugType & DebugTypes.LogDebug) != 0)
        {
            Debug.Log("Update", this);
        }
        if ((updateDebugType & DebugTypes.Pause) != 0)
        {
            Debug.Break();
        }
    }
    void OnDestroy()
    {
        if ((destroyDebugType & DebugTypes.LogDebug) != 0)
        {
            Debug.Log("Destroy", this);
        }
        if ((destroyDebugType & DebugTypes.Pause) != 0)
        {
            Debug.Break();
        }
    }
}

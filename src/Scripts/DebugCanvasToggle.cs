/*
 * Registers this object with DebugMode while it is enabled, and lets DebugMode switch the attached
 * Canvas on or off through NewRenderState.
 */
using UnityEngine;

public class DebugCanvasToggle : MonoBehaviour
{
    public Canvas myCanvas;

    public void OnEnable()
    {
        if (Singleton<DebugMode>.instance_Initialised)
        {
            Singleton<DebugMode>.instance.RegisterGUICanvas(this, false);
        }
        // Falls back to a Canvas on the same object when none is assigned.
        if(myCanvas == null)
        {
            myCanvas = GetComponent<Canvas>();
        }
    }

    public void OnDisable()
    {
        if (Singleton<DebugMode>.instance_Initialised && Singleton<DebugMode>.instance != null)
        {
            Singleton<DebugMode>.instance.RegisterGUICanvas(this, true);
        }
    }
    public void NewRenderState(bool newState)
    {
        Debug.Log("<color=yellow>change state to: " + newState + "</color>", this);
        // With no Canvas found, the state change is only logged.
        if (myCanvas != null)
        {
            myCanvas.enabled = newState;
        }
    }
}

/*
 * While enabled, hooks one static LevelManager event, level start or level complete, and tries the
 * activatables when it fires. The same field decides subscribing and unsubscribing, so it should
 * stay fixed while enabled.
 */
using UnityEngine;

public class LevelEventActivator : Activator
{
    public enum ActivateEvent { LevelStart, LevelComplete }
	
    public ActivateEvent activateEvent;
	
    private void OnEnable()
    {
        if(debug) Debug.Log("LevelEventActivator.OnEnable()", this);
        if (activateEvent == ActivateEvent.LevelStart)
        {
            LevelManager.levelStartEvent += LevelEventTriggered;
        }
        if(activateEvent == ActivateEvent.LevelComplete)
        {
            LevelManager.levelCompleteEvent += LevelEventTriggered;
        }
    }

    private void OnDisable()
    {
        if (debug) Debug.Log("LevelEventActivator.OnDisable()", this);
        if (activateEvent == ActivateEvent.LevelStart)
        {
            LevelManager.levelStartEvent -= LevelEventTriggered;
        }
        if (activateEvent == ActivateEvent.LevelComplete)
        {
            LevelManager.levelCompleteEvent -= LevelEventTriggered;
        }
    }

    /// <summary>
    /// Shared by both events, so this handler cannot tell which one called it.
    /// </summary>
    void LevelEventTriggered()
    {
        TryActivateActivatables();
    }
}

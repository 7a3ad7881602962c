/*
 * Tries the activatables at one lifecycle point chosen by activateEvent: enable, disable or Start.
 */
using UnityEngine;

public class MonoBehaviourEventActivator : Activator
{
    public enum ActivateEvent { OnEnable, OnDisable, OnStart }
    public ActivateEvent activateEvent;

    private void OnEnable()
    {
        if(debug) Debug.Log("ActivateActivatableOnMonoBehaviourEvent.OnEnable()", this);
        // OnEnable runs before Start and again after each re-enable, so this option can fire
        // repeatedly within numActivates, while OnStart fires at most once per instance.
        if (activateEvent == ActivateEvent.OnEnable)
        {
            TryActivateActivatables();
        }
    }

    private void OnDisable()
    {
        if (debug) Debug.Log("ActivateActivatableOnMonoBehaviourEvent.OnDisable()", this);
        if (activateEvent == ActivateEvent.OnDisable)
        {
            TryActivateActivatables();
        }
    }

    private void Start()
    {
        if (debug) Debug.Log("ActivateActivatableOnMonoBehaviourEvent.Start()", this);
        if (activateEvent == ActivateEvent.OnStart)
        {
            TryActivateActivatables();
        }
    }
}

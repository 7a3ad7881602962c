/*
 * Invokes myUnityEvent on each activation, running whatever listeners it holds.
 */
using UnityEngine;
using UnityEngine.Events;

public class UnityEventActivatable : Activatable
{
    public UnityEvent myUnityEvent;

    protected override void VirtualActivate()
    {
        myUnityEvent.Invoke();
    }
}

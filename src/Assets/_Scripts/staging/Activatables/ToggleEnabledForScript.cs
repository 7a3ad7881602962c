/*
 * Flips the enabled state of a behaviour, a collider and a navmesh agent on activation. Each one
 * is optional and toggled on its own, so they can end up in different states.
 */
using UnityEngine;
using UnityEngine.AI;

public class ToggleEnabledForScript : Activatable
{
    public MonoBehaviour script;
    public Collider toggleCollider;
    public NavMeshAgent agent;

    protected override void VirtualActivate()
    {
        base.VirtualActivate();

        if (script != null)
        {
            script.enabled = !script.enabled;
        }

        if(toggleCollider != null)
        {
            toggleCollider.enabled = !toggleCollider.enabled;
        }

        if(agent != null)
        {
            agent.enabled = !agent.enabled;
        }
    }
}

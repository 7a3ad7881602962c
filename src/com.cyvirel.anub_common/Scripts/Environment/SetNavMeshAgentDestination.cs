/*
 * On activation, sends the assigned NavMeshAgent toward newDestination, a world-space position,
 * and does nothing if no agent is set.
 */
using UnityEngine;
using UnityEngine.AI;

public class SetNavMeshAgentDestination : Activatable
{
    public Vector3 newDestination;
    public NavMeshAgent navMeshAgent;

    protected override void VirtualActivate()
    {
        if ( debug )
        	Debug.Log ("SetNavMeshAgentDestination.Activate()", this);

        if ( navMeshAgent != null)
        {
            navMeshAgent.destination = newDestination;
        }
    }
}

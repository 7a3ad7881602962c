/*
 * On activation, warps a NavMesh agent to a target transform's position, optionally matching its
 * yaw, then activates onFinishActivatables.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class WarpNavMeshAgent : Activatable
{
    public NavMeshAgent myNavMeshAgent;
    [SerializeReference]
    public NavmeshAgentContainer container;

    public Transform newPositionTransform;

    public bool matchRotation;

    public List<Activatable> onFinishActivatables;

    protected override void VirtualActivate()
    {
        if(debug)
            Debug.Log("WarpNavMeshAgent.VirtualActivate()", this);

        if(null == myNavMeshAgent && null != container)
        {
            // The agent taken from the container is kept in myNavMeshAgent, so later activations
            // reuse it.
            myNavMeshAgent = container.agent;
        }

        if(null != myNavMeshAgent && null != newPositionTransform)
        {
            Refugee_AI refAi = myNavMeshAgent.GetComponent<Refugee_AI>();
            if(null != refAi)
            {
                // A Refugee_AI is forced off any NavMesh link before the warp.
                refAi.ExternalForceOffNavMeshLink();
            }

            myNavMeshAgent.Warp(newPositionTransform.position);

            if(matchRotation)
                myNavMeshAgent.transform.eulerAngles = new Vector3(0, newPositionTransform.rotation.eulerAngles.y, 0);

            if(debug)
                Debug.Log(
                    $"WarpNavMeshAgent has moved {myNavMeshAgent.name} to the location of {newPositionTransform.name} (coords:{ myNavMeshAgent.transform.position})"
                    + $"\nMatched Rotation: {matchRotation}", 
                    this);
        }

        // These fire even when no agent or target was available and no warp happened.
        foreach(Activatable activatable in onFinishActivatables)
        {
            activatable.Activate();
        }
    }
}

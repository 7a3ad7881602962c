using UnityEngine;
using UnityEngine.AI;

// A shared reference to one AI's NavMeshAgent: registered while the AI is enabled, so activatables can warp it.
[CreateAssetMenu(fileName = "NavmeshAgentContainer", menuName = "AI/Navmesh Agent Container")]
public class NavmeshAgentContainer : ScriptableObject
{
    public NavMeshAgent agent;

    public void Register(NavMeshAgent newAgent)
    {
        agent = newAgent;
    }

    public void Unregister(NavMeshAgent oldAgent)
    {
        if (agent == oldAgent)
        {
            agent = null;
        }
    }
}

/*
 * Activated on a node to send allies toward it. Each ally in the player's group whose current node
 * has a usable edge to this node gets it as nextNode, and moves on the next ExecuteTurn.
 */
using UnityEngine;

public class PantryAssignNode : Activatable
{
    public PantryNode myNode;
    public PantryGameManager gameManager;
    protected override void VirtualActivate()
    {
        if (myNode != null && myNode.myTarget != null && Singleton<PlayerAIGroupManager>.instance != null)
        {
            for (int i = 0; i < gameManager.allies.Count; i++)
            {
                if (Singleton<PlayerAIGroupManager>.instance.amInGroup(gameManager.allies[i].ally) && IsAccessible(gameManager.allies[i]))
                {
                    Debug.Log("Setting node for " + gameManager.allies[i].ally);
                    gameManager.allies[i].nextNode = myNode;
                }
            }
        }
    }

    /// <summary>
    /// Only direct neighbours qualify: it finds the edge from the ally's node to myNode, refuses
    /// mole-only edges for non-moles, then refuses blocked edges.
    /// </summary>
    bool IsAccessible(PantryGameManager.AllyUnit ally)
    {
        PantryNode.PantryEdge edge = null;

        for (int i = 0; i < ally.currentNode.neighbors.Count; i++)
        {
            if (ally.currentNode.neighbors[i].neighbor == myNode)
            {
                edge = ally.currentNode.neighbors[i];
                break;
            }
        }

        Debug.Log("IsAccessible() edge != null" + (edge != null));
        Debug.Log("IsAccessible() (!edge.moleOnly || ally.mole)" + (edge != null && (!edge.moleOnly || ally.mole)));
        Debug.Log("IsAccessible() !edge.blocked" + (edge != null && !edge.blocked));

        if (edge != null && (!edge.moleOnly || ally.mole))
        {
            return !edge.blocked;
        }

        return false;
    }
}

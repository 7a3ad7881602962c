/*
 * When activated, sets the blocked flag of each listed edge, changing which moves the pantry path
 * search allows.
 */
using System.Collections.Generic;

public class ActivatableSetPantryEdgeStatus : Activatable
{
    [System.Serializable]
    public class EdgeSettings
    {
        public PantryNode node;
        public int edgeIndex;
        public bool blocked;
    }
    public List<EdgeSettings> edgesToUpdate;

    protected override void VirtualActivate()
    {
        for (int i = 0; i < edgesToUpdate.Count; i++)
        {
            // edgeIndex indexes this node's own neighbors list; the edge stored on the other node
            // is not touched.
            edgesToUpdate[i].node.neighbors[edgesToUpdate[i].edgeIndex].blocked = edgesToUpdate[i].blocked;
        }
    }
}

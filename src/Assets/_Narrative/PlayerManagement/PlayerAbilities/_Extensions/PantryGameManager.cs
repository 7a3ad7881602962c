/*
 * Runs a turn-based pantry puzzle on a node graph. ExecuteTurn moves the enemies first, each by
 * its behaviour: a fixed patrol loop, a breadth-first path to an investigated node, or a path back
 * to the first patrol node before patrolling again. Allies then step to any nextNode assigned
 * since the last turn. They update the nodes' ally lists and get new targets through one shared
 * GiveAITargets component created in Start.
 */
using System.Collections.Generic;
using UnityEngine;

public class PantryGameManager : MonoBehaviour
{
    [System.Serializable]
    public class EnemyUnit
    {
        public Rat_AI enemy;
        public enum EnemyBehavior { Patrolling, Investigating, Returning };
        public EnemyBehavior behavior;
        public PantryNode currentNode;
        public PantryNode nextNode;
        public PantryNode targetNode;
        public List<PantryNode> patrolNodes;
        public int patrolIndex;
        /// <summary>
        /// Nodes from currentNode to targetNode, walked by pathIndex; null means it must be
        /// rebuilt.
        /// </summary>
        List<PantryNode> path;
        int pathIndex;

        /// <summary>
        /// Breadth-first search from currentNode over unblocked edges, with edgeTo holding the node
        /// each one was first reached from, indexed by position in graph.nodes. It stops when
        /// targetNode is reached or after 21 waves. It then walks edgeTo back from the target for
        /// at most 11 nodes and reverses the list, so the path starts at currentNode. If the target
        /// was never reached, the path holds only the target.
        /// </summary>
        public void FindPath(PantryGrid graph)
        {
            path = new List<PantryNode>();

            PantryNode[] edgeTo = new PantryNode[graph.nodes.Count];
            List<PantryNode> front = new List<PantryNode>();
            List<PantryNode> newFront = new List<PantryNode>();
            front.Add(currentNode);

            bool pathFound = false;
            PantryNode current;
            int iterations = 0;
            while (!pathFound)
            {
                newFront.Clear();
                for (int i = 0; i < front.Count; i++)
                {
                    for (int j = 0; j < front[i].neighbors.Count; j++)
                    {
                        current = front[i].neighbors[j].neighbor;
                        if (edgeTo[graph.nodes.IndexOf(current)] == null && !front[i].neighbors[j].blocked)
                        {
                            edgeTo[graph.nodes.IndexOf(current)] = front[i];
                            newFront.Add(current);
                            if (current == targetNode)
                            {
                                pathFound = true;
                                break;
                            }
                        }
                    }
                    if (pathFound) break;
                }
                front = new List<PantryNode>(newFront);
                iterations++;
                if (iterations > 20) pathFound = true;
            }

            pathFound = false;
            iterations = 0;
            current = targetNode;
            while (!pathFound && current != null)
            {
                path.Add(current);
                // Checked before stepping back, because the start node can itself get an edgeTo
                // entry when a neighbour leads back to it.
                if (current == currentNode) pathFound = true;
                current = edgeTo[graph.nodes.IndexOf(current)];
                iterations++;
                if (iterations > 10) pathFound = true;
            }

            path.Reverse();
        }

        /// <summary>
        /// The path begins with currentNode, so the first call after a fresh path keeps the enemy
        /// where it is; once the path runs out, nextNode stays unchanged.
        /// </summary>
        public void FollowPath()
        {
            if (pathIndex < path.Count)
            {
                nextNode = path[pathIndex];
                pathIndex++;
            }
            enemy.ReplaceTargetsWith(nextNode.myTarget);
            currentNode = nextNode;
        }

        /// <summary>
        /// Cycles the patrol list: with 3 nodes, patrolIndex goes 0, 1, 2, 0.
        /// </summary>
        public void EnemyPatrol()
        {
            enemy.ReplaceTargetsWith(patrolNodes[patrolIndex].myTarget);
            currentNode = patrolNodes[patrolIndex];
            patrolIndex = (patrolIndex + 1) % patrolNodes.Count;
        }

        /// <summary>
        /// Re-plans when there is no path or targetNode has changed since it was built. Reaching
        /// the target switches to Returning toward patrolNodes[0].
        /// </summary>
        public void EnemyInvestigate(PantryGrid graph)
        {
            if (path == null || path[path.Count - 1] != targetNode)
            {
                FindPath(graph);
                pathIndex = 0;
            }

            FollowPath();

            if (nextNode == targetNode)
            {
                nextNode = null;
                targetNode = patrolNodes[0];
                patrolIndex = 0;
                pathIndex = 0;
                behavior = EnemyBehavior.Returning;
                path = null;
            }
        }

        /// <summary>
        /// Plans once per return; on arrival it resumes patrolling with nextNode set to
        /// patrolNodes[1], so at least two patrol nodes are needed.
        /// </summary>
        public void EnemyReturn(PantryGrid graph)
        {
            if (targetNode == null) targetNode = patrolNodes[0];

            if (path == null) FindPath(graph);

            FollowPath();

            if (nextNode == targetNode)
            {
                nextNode = patrolNodes[1];
                patrolIndex = 0;
                pathIndex = 0;
                behavior = EnemyBehavior.Patrolling;
                path = null;
            }
        }
    }

    [System.Serializable]
    public class AllyUnit
    {
        public Refugee_AI ally;
        public bool mole;
        public PantryNode currentNode;
        public PantryNode nextNode;
    }

    public PantryGrid graph;
    public List<EnemyUnit> enemies;
    public List<AllyUnit> allies;

    GiveAITargets giveTargets;

    public void ExecuteTurn()
    {
        for (int i = 0; i < enemies.Count; i++)
        {
            if (enemies[i].behavior == EnemyUnit.EnemyBehavior.Patrolling)
            {
                enemies[i].EnemyPatrol();
            }
            else if (enemies[i].behavior == EnemyUnit.EnemyBehavior.Investigating)
            {
                enemies[i].EnemyInvestigate(graph);
            }
            else
            {
                enemies[i].EnemyReturn(graph);
            }
        }

        for (int i = 0; i < allies.Count; i++)
        {
            if (allies[i].nextNode != null)
            {
                // The ally's current node must be set, since the ally is removed from that node's
                // list before moving.
                allies[i].currentNode.alliesPresent.Remove(allies[i].ally);
                allies[i].currentNode = allies[i].nextNode;
                allies[i].nextNode = null;
                allies[i].currentNode.alliesPresent.Add(allies[i].ally);

                giveTargets.myAI = allies[i].ally;
                giveTargets.newTargets.Clear();
                giveTargets.newTargets.Add(allies[i].currentNode.myTarget);
                giveTargets.removeCurrentTargets = true;
                giveTargets.Activate();
            }
        }
    }

    /// <summary>
    /// ExecuteTurn reuses this component, so Start must run before the first turn.
    /// </summary>
    public void Start()
    {
        giveTargets = gameObject.AddComponent<GiveAITargets>();
        giveTargets.newTargets = new List<AITarget>();
    }
}

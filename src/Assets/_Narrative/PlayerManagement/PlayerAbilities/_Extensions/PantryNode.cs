/*
 * Graph node: outgoing edges that can be mole-only or blocked, the target units move to, and the
 * allies standing here.
 */
using System.Collections.Generic;
using UnityEngine;

public class PantryNode : MonoBehaviour
{
    [System.Serializable]
    public class PantryEdge
    {
        public PantryNode neighbor;
        public bool moleOnly;
        public bool blocked;
    }
    public List<PantryEdge> neighbors;
    public AITarget myTarget;
    public List<Refugee_AI> alliesPresent;
}

/*
 * Holds the graph's nodes; a node's list position is its slot in the path search arrays.
 */
using System.Collections.Generic;
using UnityEngine;

public class PantryGrid : MonoBehaviour
{
    public List<PantryNode> nodes;
}

/*
 * Inspector-editable entry that maps one creature and shape pair to a stone prefab.
 */
using UnityEngine;

[System.Serializable]
public class StoneCreatureShapePrefabCorrelation
{
    public StonePuzzleManager.StoneCreatureType creatureType;
    public StonePuzzleManager.StoneShapeType shapeType;
    public GameObject creatureShapePrefab;
}

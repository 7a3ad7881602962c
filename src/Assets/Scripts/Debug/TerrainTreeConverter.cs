/*
 * Caches the assigned terrain's TerrainData in myTerrainData on each inspector change, and offers
 * a Convert Now context-menu entry.
 */
using UnityEngine;

public class TerrainTreeConverter : MonoBehaviour
{
    public Terrain terrainToConvert;
    public TerrainData myTerrainData;

    private TreePrototype[] myTrees;
    
    public void OnValidate()
    {
        if(terrainToConvert != null)
        {
            myTerrainData = terrainToConvert.terrainData;
        }
    }

    [ContextMenu("Convert Now")]
    private void Convert()
    {
        
    }
}

/*
 * Reads a terrain's texture weights once, then maps a world point onto the alphamap grid and
 * returns the index of the layer weighted highest there. The constructor caches the sizes and
 * weights, so each lookup is one conversion and one scan over the layers.
 */
using UnityEngine;

// Finds which terrain texture is strongest under a world point, from the terrain's alphamaps.
public class TerrainDetector
{
    private Terrain terrain;
    private TerrainData terrainData;
    private int alphamapWidth;
    private int alphamapHeight;
    private float[,,] splatmapData;
    private int numTextures;

    public TerrainDetector(Terrain targetTerrain)
    {
        terrain = targetTerrain;
        terrainData = terrain.terrainData;
        alphamapWidth = terrainData.alphamapWidth;
        alphamapHeight = terrainData.alphamapHeight;
        // This is a snapshot, so weights painted after construction are not seen until a new
        // detector is made.
        splatmapData = terrainData.GetAlphamaps(0, 0, alphamapWidth, alphamapHeight);
        numTextures = splatmapData.GetLength(2);
    }

    private Vector3 ConvertToSplatMapCoordinate(Vector3 worldPosition)
    {
        Vector3 splatPosition = new Vector3();
        Vector3 terrainPosition = terrain.transform.position;
        // The fraction across the terrain is scaled by the map size: a point 25 units into a
        // 100-unit terrain with a 512 map gives 128.
        splatPosition.x = ((worldPosition.x - terrainPosition.x) / terrainData.size.x) * alphamapWidth;
        splatPosition.z = ((worldPosition.z - terrainPosition.z) / terrainData.size.z) * alphamapHeight;
        return splatPosition;
    }

    public int GetActiveTerrainTextureIdx(Vector3 position)
    {
        Vector3 terrainCoord = ConvertToSplatMapCoordinate(position);
        int x = Mathf.Clamp((int)terrainCoord.x, 0, alphamapWidth - 1);
        int z = Mathf.Clamp((int)terrainCoord.z, 0, alphamapHeight - 1);
        int activeTerrainIndex = 0;
        float largestOpacity = 0f;

        for (int i = 0; i < numTextures; i++)
        {
            // The strict comparison keeps the lower index on ties, and a cell whose weights are
            // all zero yields 0.
            if (largestOpacity < splatmapData[z, x, i])
            {
                activeTerrainIndex = i;
                largestOpacity = splatmapData[z, x, i];
            }
        }
        return activeTerrainIndex;
    }
}

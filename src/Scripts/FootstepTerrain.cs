/*
 * Holds a default terrain; if none is assigned in the Inspector, Start logs an error and falls
 * back to Terrain.activeTerrain.
 */
using UnityEngine;

public class FootstepTerrain : MonoBehaviour
{
    public Terrain defaultTerrain;

    void Start()
    {
        if (defaultTerrain == null)
        {
            Debug.LogError("No default terrain set.  Using the Unity one, but it might be wrong.", this);
            defaultTerrain = Terrain.activeTerrain;
        }
    }
}

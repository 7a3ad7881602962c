/*
 * Every timeBetweenChecks seconds, switches decal mesh renderers on or off by distance, keeping
 * only the nearest few within range. Checks stay off in one named scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Linq;

public class ActivateByDistance : MonoBehaviour
{
    public bool debug;
    public PlayerMovement player;
    public float timeBetweenChecks;
    public int maxScentEmitters;
    public int maxDecals;
    public float maxRange;

    /// <summary>
    /// Pairs a renderer with its last measured distance, which is the value CheckDistances sorts
    /// on.
    /// </summary>
    [System.Serializable]
    protected class DecalDist
    {
        public float distance;
        public MeshRenderer meshRenderer;
    }

    List<DecalDist> decals;

    private float nextCheckTime;
    private bool runChecks;

    private void OnEnable()
    {
        // In that scene, runChecks stays false, so Update never runs a check and the list is never
        // created.
        runChecks = SceneManager.GetActiveScene().name != "Dev_Level_3_LighthouseChase_Combined";
        if (runChecks)
        {
            // A next check time of zero makes the first check run on the first Update.
            nextCheckTime = 0.0f;
            decals = new List<DecalDist>();
        }
    }

    void Update()
    {
        //resort  distances of decals
        if (runChecks && Time.time >= nextCheckTime)
        {
            CheckDistances();
            nextCheckTime = Time.time + timeBetweenChecks;
        }
    }

    /// <summary>
    /// Sorts the decals nearest first, so an index below maxDecals means the decal is among the
    /// closest. For example, with maxDecals 3, maxRange 10 and distances 2, 5, 8, 9, the first
    /// three are enabled and 9 is disabled even though it is in range. Any decal beyond maxRange is
    /// disabled whatever its index.
    /// </summary>
    void CheckDistances()
    {
        //sort list
        decals = decals.OrderBy(o => o.distance).ToList();

        //iterate through list
        for(int i = 0; i < decals.Count; i++)
        {
            //if inside of range 
            if(i < maxDecals && decals[i].distance <= maxRange)
            {
                if (debug)
                {
                    Debug.Log("Turning on decal at distance: " + decals[i].distance);
                }
                //turn on renderer 
                if(decals[i].meshRenderer != null)
                {
                    decals[i].meshRenderer.enabled = true;
                }
            }
            else
            {
                //if outside of range
                if (debug) 
                {
                    Debug.Log("Turning off decal at distance: " + decals[i].distance); 
                }
                //turn off renderer
                if (decals[i].meshRenderer != null)
                {
                    decals[i].meshRenderer.enabled = false;
                }
            }
        }
        // Clearing debug limits logging to a single pass; it must be set again to log another.
        debug = false;
    }
}

/*
 * Makes a refugee pick a hiding-spot pool at random from the registered pools it can reach by
 * path. Any noise it hears within range drops its target and behaviours and restarts its decision
 * making.
 */
using UnityEngine;
using System.Collections.Generic;

public class Refugee_HideSeek_AI : Refugee_AI
{
    protected override bool ChooseClosestInRangeHidePool ()
    {
        float closest = Mathf.Infinity;
        float currentDistance = 0;

        List<AIHidingSpotPool> eligibleHidingSpots = new List<AIHidingSpotPool>();

        foreach (AIHidingSpotPool pool in Singleton<AITargetManager>.instance.aiHidingSpotPools)
        {
            if (pool != null)
            {
                // closest stays at Mathf.Infinity throughout, so every non-null pool whose path
                // length is finite becomes eligible.
                currentDistance = PathLength(pool.transform.position);
                if (closest > currentDistance)
                {
                    eligibleHidingSpots.Add(pool);
                }
            }
        }

        if (eligibleHidingSpots.Count > 0)
        {
            currentHidingSpotPool = eligibleHidingSpots[Random.Range(0, eligibleHidingSpots.Count)];
            return true;
        }

        return false;
    }

    protected override void NoiseManager_noiseMadeAt (Vector3 position, float volume, NoiseManager.NoiseType type)
    {
        if (debug)
            Debug.Log("Base_Sense_AI.NoiseManager_noiseMadeAt(" + position + ", " + volume + ")", this);
        // A noise is heard when it is within volume times hearingModifier, e.g. volume 5 with
        // modifier 2 reaches 10 units; the noise type is not checked here.
        if (Vector3.Distance(transform.position, position) <= volume * hearingModifier)
        {
            RemoveCurrentTarget();
            ClearBehaviours();

            ResetAI();
        }
    }
}

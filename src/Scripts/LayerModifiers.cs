/*
 * Converts named NavMesh areas into bit masks and reports how speed and sound should scale for an
 * agent standing on those areas. The serialized lists are parallel: entry i of speedModifier and
 * soundModifier belongs to layers[i], so they must be at least as long as layers. Start must run
 * before the getters give anything other than 1.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class LayerModifiers : Singleton<LayerModifiers>
{
    [SerializeField]
    private List<string> layers;
    /// <summary>
    /// Built in Start, one bit per name in layers, in the same order.
    /// </summary>
    private List<int> masks;
    [SerializeField]
    private List<float> speedModifier;
    [SerializeField]
    private List<float> soundModifier;
    [SerializeField]
    private List<float> trackVisibilityModifier;

    void Start()
    {
        masks = new List<int>();

        if (layers == null) layers = new List<string>();

        //create int masks based on layer names
        for (int i = 0; i < layers.Count; i++)
        {
            // The area index becomes a single bit; for example, area index 3 gives 1 << 3 = 8,
            // which matches how NavMeshHit.mask reports areas.
            masks.Add(1 << NavMesh.GetAreaFromName(layers[i]));
        }
    }

    public float GetSpeedModifier(NavMeshAgent theAgent)
    {
        if (masks == null || layers == null) return 1f;

        float movementModifier = 1f;
        NavMeshHit hit;

        // The -1 area mask samples across all areas; the modifiers apply only when sampling
        // covered the full 1-unit distance, leaving hit.mask as the area at that point.
        if (theAgent.isOnNavMesh && !theAgent.SamplePathPosition(-1, 1f, out hit))
        {
            for (int i = 0; i < masks.Count; i++)
            {
                if (((hit.mask & masks[i]) != 0))
                {
                    // Modifiers add to a base of 1, so one matching area with -0.25 gives 0.75,
                    // and overlapping matches stack.
                    movementModifier += speedModifier[i];
                }
            }
        }

        return movementModifier;
    }

    public float GetSoundModifier(NavMeshAgent theAgent)
    {
        float soundMod = 1f;
        NavMeshHit hit;

        if (theAgent.isOnNavMesh && !theAgent.SamplePathPosition(-1, 1f, out hit))
        {
            for (int i = 0; i < masks.Count; i++)
            {
                if (((hit.mask & masks[i]) != 0))
                {
                    soundMod += soundModifier[i];
                }
            }
        }

        return soundMod;
    }
}

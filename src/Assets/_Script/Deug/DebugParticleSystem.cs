/*
 * Hides a particle system's renderer at Start and lets SetDebugMode show or hide it, finding the
 * renderer on this GameObject when unassigned.
 */
using UnityEngine;

public class DebugParticleSystem : MonoBehaviour
{
    public ParticleSystemRenderer myPSRenderer = null;

    void Start()
    {
        SetDebugMode(false);
    }

    public void SetDebugMode(bool active)
    {
        if (myPSRenderer == null)
        {
            myPSRenderer = GetComponent(typeof(ParticleSystemRenderer)) as ParticleSystemRenderer;
        }
        if (myPSRenderer != null)
        {
            myPSRenderer.enabled = active;
        }
    }
}

/*
 * Emits one particle per frame at this object's position from the assigned ParticleSystem, or a
 * sibling one, with lifetime 1 and the configured seed; the emission rate therefore follows the
 * frame rate.
 */
using UnityEngine;

public class ScentParticleTest : MonoBehaviour
{
    public ParticleSystem particleSystem;
    public int randomSeed;

    private ParticleSystem.EmitParams baseParams;

    private void Start()
    {
        if (particleSystem == null)
        {
            particleSystem = GetComponent<ParticleSystem>();
        }
    }
    
    private void Update()
    {
        if(particleSystem != null)
        {
            baseParams.ResetStartLifetime();
            baseParams.position = transform.position;
            baseParams.applyShapeToPosition = true;
            baseParams.startLifetime = 1;
            baseParams.randomSeed = (uint)randomSeed;
            particleSystem.Emit(baseParams, 1);
        }
    }
}

/*
 * On activation, runs the base activation and then stops the assigned particle system.
 */
using UnityEngine;

public class ParticleEffectStop : Activatable
{
    public ParticleSystem particleSystemToStop;
    

    protected override void VirtualActivate()
    {
        base.VirtualActivate();

            particleSystemToStop.Stop();
    }
}

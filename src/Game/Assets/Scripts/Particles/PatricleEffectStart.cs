/*
 * On activation, runs the base activation and then plays the assigned particle system.
 */
using UnityEngine;

public class PatricleEffectStart : Activatable
{
    public ParticleSystem particleSystemToStart;
    

    protected override void VirtualActivate()
    {
        base.VirtualActivate();
        
            particleSystemToStart.Play();
    }
}

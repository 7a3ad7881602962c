/*
 * On activation, emits a noise of the configured type and volume at this object's position, but
 * only once the noise manager is initialised.
 */
using UnityEngine;

public class MakeNoiseActivatable : Activatable
{
    public NoiseManager.NoiseType noiseType;
    public float noiseVolume;

    protected override void VirtualActivate()
    {
        if (NoiseManager.instance_Initialised)
        {
            NoiseManager.instance.MakeNoiseAt(transform.position, noiseVolume, noiseType);
        }
    }
}

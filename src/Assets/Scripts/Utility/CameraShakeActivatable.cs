/*
 * Each activation queues a camera shake on the shared shake manager, using the inspector's
 * amplitude, frequency and duration.
 */
using UnityEngine;

using Cinemachine;

public class CameraShakeActivatable : Activatable
{
    public float amplitude;
    public float frequency;
    public float shakeDuration;

    protected override void VirtualActivate()
    {
        if (debug) Debug.Log("CameraShakeActivatable.VirtualActivate()", this);

        Singleton<CameraShakeManager>.instance.AddCameraShakeEvent(amplitude, frequency, shakeDuration);
    }
}

/*
 * When activated, logs the Cinemachine brain's active virtual camera as an error, passing itself
 * as the log context.
 */
using Cinemachine;
using UnityEngine;

public class LogCurrentLiveCamera : Activatable
{

    public CinemachineBrain myBrain;

    protected override void VirtualActivate()
    {
        Debug.LogError(string.Format("Current live camera: {0}", myBrain.ActiveVirtualCamera),this);
    }
}

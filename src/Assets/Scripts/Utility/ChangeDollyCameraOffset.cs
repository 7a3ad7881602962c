/*
 * Sets the path offset of the tracked-dolly body on each listed virtual camera to newOffset when
 * activated.
 */
using System.Collections.Generic;
using UnityEngine;

using Cinemachine;

public class ChangeDollyCameraOffset : Activatable
{
    public List<CinemachineVirtualCamera> cameraDollys;
    private List<CinemachineTrackedDolly> trackedDolly;

    public Vector3 newOffset;

    /// <summary>
    /// Caches the dolly components once. A camera without a tracked-dolly body adds null, which
    /// VirtualActivate skips. A null camera list leaves the cache null, so activation then does
    /// nothing.
    /// </summary>
    public void Start()
    {
        if (cameraDollys != null)
        {
            trackedDolly = new List<CinemachineTrackedDolly>();
            for (int i = 0; i < cameraDollys.Count; i++)
            {
                if (cameraDollys[i] != null)
                {
                    trackedDolly.Add(cameraDollys[i].GetCinemachineComponent<CinemachineTrackedDolly>());
                }
            }
        }
    }

    protected override void VirtualActivate()
    {
        base.VirtualActivate();

        if (trackedDolly != null)
        {
            for (int i = 0; i < trackedDolly.Count; i++)
            {
                if (trackedDolly[i] != null)
                {
                    trackedDolly[i].m_PathOffset = newOffset;
                }
            }
        }
    }
}

/*
 * Moves a set of dolly cameras and dolly carts onto a new path when activated. Each camera's
 * tracked-dolly component is looked up once, in Start, and cached.
 */
using System.Collections.Generic;
using UnityEngine;
using Cinemachine;

public class SwitchDollyTrack : Activatable
{

    public List<CinemachineVirtualCamera> cameraDollys;
    private List<CinemachineTrackedDolly> trackedDollys;

    public List<CinemachineDollyCart> carts;

    public CinemachinePathBase newPath;

    public void Start()
    {
        if(cameraDollys != null)
        {
            // Cameras added to the list after Start are not picked up. A camera without a
            // tracked-dolly body gives a null entry, which activation skips.
            trackedDollys = new List<CinemachineTrackedDolly>();

            for (int i = 0; i < cameraDollys.Count; i++)
            {
                if (cameraDollys[i] != null)
                {
                    trackedDollys.Add(cameraDollys[i].GetCinemachineComponent<CinemachineTrackedDolly>());
                }
            }
        }
    }

    protected override void VirtualActivate()
    {
        base.VirtualActivate();

        // Stays null when no camera list was set, in which case activation only updates the carts.
        if(trackedDollys != null)
        {
            for (int i = 0; i < trackedDollys.Count; i++)
            {
                if (trackedDollys[i] != null)
                {
                    trackedDollys[i].m_Path = newPath;
                }
            }
        }

        if(carts != null)
        {
            for (int i = 0; i < carts.Count; i++)
            {
                if (carts[i] != null)
                {
                    carts[i].m_Path = newPath;
                }
            }
        }
    }
}

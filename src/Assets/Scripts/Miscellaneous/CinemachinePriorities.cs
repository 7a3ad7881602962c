/*
 * Runs in the editor. Ticking findCameras gathers every virtual camera Unity has loaded, inactive
 * ones included, into a list sorted from highest to lowest priority, then clears the tick.
 */
using System.Collections.Generic;
using UnityEngine;
using Cinemachine;
using System.Linq;

[ExecuteInEditMode]
public class CinemachinePriorities : MonoBehaviour
{
    public bool findCameras;
    public List<CinemachineVirtualCameraBase> cameras;
    List<CinemachineVirtualCameraBase> m_cameras;

    private void Update()
    {
        if (findCameras)
        {
            cameras = new List<CinemachineVirtualCameraBase>();
            m_cameras = new List<CinemachineVirtualCameraBase>();

            m_cameras = Resources.FindObjectsOfTypeAll<CinemachineVirtualCameraBase>().ToList();
            for (int i = 0; i < m_cameras.Count; i++)
            {
                // Cameras parented under a FreeLook camera are skipped, so only its parent camera
                // is listed.
                if(m_cameras[i].transform.parent == null || m_cameras[i].transform.parent.GetComponent<CinemachineFreeLook>() == null)
                    cameras.Add(m_cameras[i]);
            }

            cameras = cameras.OrderByDescending(o => o.Priority).ToList();

            findCameras = false;
        }
    }
}

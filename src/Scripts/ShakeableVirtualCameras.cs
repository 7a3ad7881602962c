/*
 * Adds the listed Cinemachine virtual cameras to the camera shake manager while this component is
 * enabled and removes them when it is disabled.
 */
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;

public class ShakeableVirtualCameras : MonoBehaviour
{
    public List<CinemachineVirtualCamera> myVirtualCameras;
     private void OnEnable()
     {
          // If the shake manager is not initialised at the moment of enable or disable, nothing is
          // registered or removed.
          if(CameraShakeManager.instance_Initialised && myVirtualCameras != null)
          {
               foreach(CinemachineVirtualCamera camera in myVirtualCameras)
               {
                    CameraShakeManager.instance.RegisterPlayerCamera(camera);
               }
          }
     }

     private void OnDisable()
     {
          if(CameraShakeManager.instance_Initialised && myVirtualCameras != null)
          {
               foreach(CinemachineVirtualCamera camera in myVirtualCameras)
               {
                    CameraShakeManager.instance.DeregisterPlayerCamera(camera);
               }
          }
     }
}

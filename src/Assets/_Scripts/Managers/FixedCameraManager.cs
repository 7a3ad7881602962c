/*
 * Eases one active camera toward the pose and field of view of the fixed camera a trigger last
 * requested. ActivateCamera only records the target; Update moves activeCamera toward it each
 * frame and snaps it into place once close.
 */
using UnityEngine;

public class FixedCameraManager : Singleton<FixedCameraManager>
{
    public float cameraSwitchSpeed = 1.0f;

    //! Public Members
    public Camera activeCamera;
    public Camera[] cameras;
    public Transform targetTransform;
    public float targetFieldOfView;
    //! Initalization
    void Start()
    {
        FixedCamera[] fixedCameras = FindObjectsOfType<FixedCamera>();

        cameras = new Camera[fixedCameras.Length];
        for (int i = 0; i < fixedCameras.Length; i++)
        {
            cameras[i] = fixedCameras[i].myCamera;
        }
    }

    void Update()
    {
        if (targetTransform != null && activeCamera != null)
        {      
            // Each frame closes the fraction Time.deltaTime * cameraSwitchSpeed of the remaining
            // gap, so 0.02 s at speed 1 closes 2% and motion slows near the end; a fraction of 1
            // or more is clamped and jumps straight there.
            activeCamera.transform.position = Vector3.Lerp(activeCamera.transform.position, targetTransform.position, Time.deltaTime * cameraSwitchSpeed);
            activeCamera.transform.rotation = Quaternion.Lerp(activeCamera.transform.rotation, targetTransform.rotation, Time.deltaTime * cameraSwitchSpeed);
            activeCamera.fieldOfView = Mathf.Lerp(activeCamera.fieldOfView, targetFieldOfView, Time.deltaTime * cameraSwitchSpeed);

            if (Vector3.Distance(activeCamera.transform.position, targetTransform.position) < 0.1f && Quaternion.Angle(activeCamera.transform.rotation, targetTransform.rotation) < 0.1f)
            {
                activeCamera.transform.position = targetTransform.position;
                activeCamera.transform.rotation = targetTransform.rotation;
                activeCamera.fieldOfView = targetFieldOfView;
                // Clearing the target ends the easing, so Update does nothing until ActivateCamera
                // is called again.
                targetTransform = null;
            }
        }
    }

    public void ActivateCamera(Camera theCamera)
    {
        if (theCamera != null)
        {
            targetTransform = theCamera.transform;
            targetFieldOfView = theCamera.fieldOfView;
        }
    }
}

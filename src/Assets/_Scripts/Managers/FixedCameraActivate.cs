/*
 * A Player-tagged collider entering this trigger sends the active camera toward activateCamera.
 */
using UnityEngine;

public class FixedCameraActivate : MonoBehaviour {

    //! Public Members
    public Camera activateCamera;

    //! Trigger Functions
	void OnTriggerEnter ( Collider other )
	{
		if (other.tag == "Player")
        {
            FixedCameraManager.instance.ActivateCamera(activateCamera);
        }
	}
}

/*
 * Holds the view steady during a checkpoint reset. When the reset starts, a Cinemachine virtual
 * camera is moved to the main camera's position and rotation and enabled; when the reset ends, it
 * is disabled again. Both handlers are subscribed to static SaveManager events only while this
 * component is enabled.
 */
using Cinemachine;
using UnityEngine;

public class DeathCamera : MonoBehaviour {
    public Camera mainCamera;
    public CinemachineVirtualCamera deathCamera;

    void OnEnable() {
        SaveManager.checkPointResetStarted += SaveManager_checkPointResetStarted;
        SaveManager.checkPointReset += SaveManager_checkPointReset;

        if (deathCamera == null) {
            deathCamera = GetComponent(typeof(CinemachineVirtualCamera)) as CinemachineVirtualCamera;
        }

        if (deathCamera != null) {
            deathCamera.enabled = false;
        }
    }

    void OnDisable() {
        // The events are static, so without this removal they would keep calling this object after
        // it is disabled or destroyed.
        SaveManager.checkPointResetStarted -= SaveManager_checkPointResetStarted;
        SaveManager.checkPointReset -= SaveManager_checkPointReset;
    }

    void SaveManager_checkPointResetStarted() {
        if (mainCamera == null) {
            mainCamera = Camera.main;
        }

        if (deathCamera == null) {
            deathCamera = GetComponent(typeof(CinemachineVirtualCamera)) as CinemachineVirtualCamera;
        }

        if (mainCamera != null && deathCamera != null) {
            deathCamera.transform.position = mainCamera.transform.position;
            deathCamera.transform.rotation = mainCamera.transform.rotation;
            deathCamera.enabled = true;
        }
    }

    void SaveManager_checkPointReset() {
        deathCamera.enabled = false;
    }
}

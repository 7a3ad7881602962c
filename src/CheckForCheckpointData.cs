/*
 * Keeps a button interactable only while the SaveManager reports checkpoint data. Start disables
 * it, and each active-scene change re-evaluates it in both directions.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CheckForCheckpointData : MonoBehaviour {
    public Button myButton;

    void Start() {
        myButton.interactable = false;
    }

    void OnEnable() {
        SceneManager.activeSceneChanged += SceneLoaded;

        if (Singleton<SaveManager>.instance.HasCheckpointData() == false) {
            myButton.interactable = false;
        }
    }

    void OnDisable() {
        SceneManager.activeSceneChanged -= SceneLoaded;
    }

    void SceneLoaded(UnityEngine.SceneManagement.Scene theScene, UnityEngine.SceneManagement.Scene theNewScene) {
        if (Singleton<SaveManager>.instance.HasCheckpointData()) {
            myButton.interactable = true;
        } else {
            myButton.interactable = false;
        }
    }

    void Update() {
        // Update only ever turns the button on, so checkpoint data that appears later enables it
        // within a frame; turning it off happens only in Start, OnEnable and the scene-change
        // handler.
        if (Singleton<SaveManager>.instance.HasCheckpointData() == true && myButton.interactable == false) {
            myButton.interactable = true;
        }
    }
}

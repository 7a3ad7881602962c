/*
 * Drives a menu button that continues from the last checkpoint. Start enables the button and its
 * image's raycast target only when checkpoint data exists and, when specificLevelCheck is set,
 * only when that data is for the named scene. Otherwise it disables both and moves selection to
 * alternateSelectable if the button held it. ContinueSave sets the SaveManager's continue flag and
 * loads either the checkpoint scene or the starting scene.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ContinueFromSave : MonoBehaviour {
    public Image myImage;
    public Button myButton;
    public LoadScene loader;
    public Selectable alternateSelectable;
    public string specificLevelCheck;

    void Start() {
        if (myButton != null && myImage != null) {
            if (Singleton<SaveManager>.instance.HasCheckpointData() == true) {
                if (specificLevelCheck != "") {
                    if (Singleton<SaveManager>.instance.HasCheckpointDataForScene(specificLevelCheck) == true) {
                        myImage.raycastTarget = true;
                        myButton.interactable = true;
                    } else {
                        myImage.raycastTarget = false;
                        myButton.interactable = false;
                        // Selection is moved off the disabled button so navigation does not rest
                        // on a control that cannot be used.
                        if (EventSystem.current.currentSelectedGameObject == myButton.gameObject &&
                            alternateSelectable != null) {
                            alternateSelectable.Select();
                        }
                    }
                } else {
                    myImage.raycastTarget = true;
                    myButton.interactable = true;
                }
            } else {
                myImage.raycastTarget = false;
                myButton.interactable = false;

                if (EventSystem.current.currentSelectedGameObject == myButton.gameObject &&
                    alternateSelectable != null) {
                    alternateSelectable.Select();
                }
            }
        }
    }

    public void ContinueSave() {
        string lastScene = Singleton<SaveManager>.instance.CheckpointScene();

        Debug.Log("Continue From Save: " + lastScene);

        // An empty checkpoint scene name falls back to a fresh start at the starting scene with
        // continueGame off.
        if (lastScene != "") {
            Singleton<SaveManager>.instance.continueGame = true;
            loader.levelName = lastScene;
            loader.LoadMyScene();
        } else {
            Singleton<SaveManager>.instance.continueGame = false;
            loader.levelName = Singleton<SaveManager>.instance.startingScene;
            loader.LoadMyScene();
        }
    }
}

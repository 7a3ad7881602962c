/*
 * Enables the button only when the save manager holds a non-empty last in-game scene name,
 * pointing the loader at that scene; otherwise disables it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ContinueButton: MonoBehaviour {
	public Button myButton;
	public LoadScene myLoader;

	void Start () {
		if (!string.IsNullOrEmpty(GameSaveManager.instance.lastInGameScene)) {
			Debug.Log("LOAD SCENE: (" + GameSaveManager.instance.lastInGameScene + ")");
			myLoader.levelName = GameSaveManager.instance.lastInGameScene;
			myButton.interactable = true;
			return;
		}
		myButton.interactable = false;
	}
}

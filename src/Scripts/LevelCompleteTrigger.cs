/*
 * Tells LevelManager the level is complete when a Player-tagged collider enters, or when
 * ActivateMe is called.
 */
using UnityEngine;

public class LevelCompleteTrigger: MonoBehaviour {
	private void OnTriggerEnter (Collider other) {
		if (other.tag == "Player") {
			ActivateMe();
		}
	}

	public void ActivateMe () {
		LevelManager.instance.LevelComplete();
	}
}

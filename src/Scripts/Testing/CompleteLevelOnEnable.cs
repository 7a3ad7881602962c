/*
 * Calls LevelManager's level completion every time this component becomes enabled.
 */
using UnityEngine;

public class CompleteLevelOnEnable: MonoBehaviour {
	private void OnEnable () {
		LevelManager.instance.LevelComplete();
	}
}

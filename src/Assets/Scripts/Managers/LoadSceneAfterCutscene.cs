/*
 * Waits for the assigned director to start playing and then to stop, then asks LevelManager for
 * the next scene; it does nothing without a director and does not use the inherited levelName.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.Playables;

public class LoadSceneAfterCutscene : LoadScene {
	public PlayableDirector myDirector;

	void Start () {
		StartCoroutine(WaitForDirectorToFinish());
	}

	IEnumerator WaitForDirectorToFinish () {
		if (myDirector != null) {
			// If the director never reaches Playing, this wait never ends and no scene loads.
			yield return new WaitUntil(() => myDirector.state == PlayState.Playing);
			yield return new WaitWhile(() => myDirector.state == PlayState.Playing);

			Singleton<LevelManager>.instance.LoadNextScene();
		}
	}
}

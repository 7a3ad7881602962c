/*
 * Only starts loading when StartLoading is called, either by an event or by the one-shot test
 * flag. StartLoading stores the scene on LevelManager, shows the slider and runs the inherited
 * load coroutine. Fade reports only record the end of the first fade and release activation.
 * Update moves the slider and starts the fade to black only while loading and when both the slider
 * and the operation exist.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadSceneAsyncFromExternalPrompt : LoadSceneAsync {

	bool loading;

	public bool test;

	public override void HandleshoutStatus (bool faded) {
		if (!previousFadeEnded && !faded) {
			previousFadeEnded = true;
		}

		if (faded && endFade) {
			async.allowSceneActivation = true;
		}
	}
	
	public override void Start () {
		if (null != loadingSlider) {
			loadingSlider.value = 0.0f;
		}

		endFade = false;
		previousFadeEnded = false;

		loading = false;
	}

	// Update is called once per frame
	public override void Update () {
		// test clears itself, so setting it in the inspector starts one load of the scene named
		// here.
		if (test) {
			test = false;
			StartLoading("Introduction");
		}


		// actual async loading operation
		if (loading && null != loadingSlider && null != async) {
			loadingSlider.normalizedValue = async.progress;
			
			if (async.progress >= 0.9f && false == endFade && previousFadeEnded) {
				endFade = true;
				ScreenFade.TransitionFade(1f, 1f, Color.black);
				Debug.Log("Get to the next scene!");
			}
		}
	}


	// called by event
	public void StartLoading () {
		// Reloads whatever scene LevelManager already holds.
		StartLoading(Singleton<LevelManager>.instance.SceneToLoad);
	}

	// called by event
	public void StartLoading (string sceneToLoad) {
		Singleton<LevelManager>.instance.SceneToLoad = sceneToLoad;

		if (null != loadingSlider) {
			loadingSlider.gameObject.SetActive (true);
		}

		loading = true;
		StartCoroutine ("load");
	}
}

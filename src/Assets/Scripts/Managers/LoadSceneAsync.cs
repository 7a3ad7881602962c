/*
 * Runs a loading screen. The first ScreenFade report of not faded starts the load coroutine. That
 * coroutine takes LevelManager.SceneToLoad and either asks LevelManager to load an asset bundle or
 * starts an async scene load with activation held back. When the bundle-loaded event arrives, the
 * first scene in the bundle is loaded the same way. Update moves the slider, and at 0.9 progress
 * it starts a fade to black. When ScreenFade then reports faded, the held scene is allowed to
 * activate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.IO;

public class LoadSceneAsync : MonoBehaviour {
	public float loadingPercent;
	public Slider loadingSlider;

	protected bool endFade;
	public bool p_endFade { get { return endFade; } }

	protected bool previousFadeEnded;


	protected bool loadingAssetBundle;
	protected bool assetBundleLoaded;
	protected bool secondLoad;
	public float loadPercent;

	protected AsyncOperation async;

	protected AssetBundleCreateRequest asyncBundle;
	AssetBundle myLoadedAssetBundle;

	bool loading;

	public virtual void OnEnable() {
		ScreenFade.shoutStatus += HandleshoutStatus;
		LevelManager.levelAssetBundleLoaded += LevelAssetBundleLoaded;
		LevelManager.assetBundleLoadingPercent += AssetBundleLoadingPercent;
	}

	public virtual void HandleshoutStatus (bool faded) {
		// previousFadeEnded and loading make sure the load starts only once, on the first
		// not-faded report.
		if (false == previousFadeEnded && false == faded && false == loading) {
			previousFadeEnded = true;

			Debug.Log("ScreenfadePercent before load: " + ScreenFade.FadeColor);
			StartCoroutine("load");
		}

		// endFade is set only by Update once loading reaches 0.9, so this faded report comes from
		// that fade to black and releases the scene held back in load.
		if (faded && endFade) {
			async.allowSceneActivation = true;
		}
	}

	public virtual void OnDisable() {
		ScreenFade.shoutStatus -= HandleshoutStatus;
		LevelManager.levelAssetBundleLoaded -= LevelAssetBundleLoaded;
		LevelManager.assetBundleLoadingPercent -= AssetBundleLoadingPercent;
	}

	private void LevelAssetBundleLoaded () {
		loadingAssetBundle = false;
		// Both phase flags are cleared, so Update then shows the scene load's progress on the
		// slider at full scale with no offset.
		assetBundleLoaded = false;

		// now load scene async
		string sceneToLoadFromAssetBundle = Path.GetFileNameWithoutExtension(Singleton<LevelManager>.instance.loadedBundle.GetAllScenePaths()[0]);

		async = SceneManager.LoadSceneAsync(sceneToLoadFromAssetBundle);

		async.allowSceneActivation = false;
	}

	private void AssetBundleLoadingPercent (float percetange) {
		loadPercent = percetange;
		// Converts a 0–1 fraction to a percent; Update overwrites loadingPercent with the raw
		// async.progress whenever an async operation exists.
		loadingPercent = loadPercent * 100.0f;
	}
	
	public virtual void Start () {
		if (null != loadingSlider) {
			loadingSlider.value = 0.0f;
		}

		endFade = false;
		previousFadeEnded = false;

		loadingAssetBundle = false;
		assetBundleLoaded = false;
		secondLoad = false;
	}

	public virtual void Update () {
		if (null != async) {
			loadingPercent = async.progress;

			float sliderValueScale = 1.0f;
			float sliderAddedValue = 0;

			// correct for the two parts
			if (loadingAssetBundle) {
				sliderValueScale = 0.5f;
			}

			if (assetBundleLoaded) {
				sliderAddedValue = 0.5f;
			}

			if (null != loadingSlider) {
				loadingSlider.normalizedValue = (async.progress * sliderValueScale) + sliderAddedValue;
			}

			// Unity holds progress at 0.9 while allowSceneActivation is false, so reaching 0.9
			// means the scene is ready and only needs activating. previousFadeEnded keeps the fade
			// from starting before the first fade has finished.
			if (async.progress >= 0.9f && false == endFade && previousFadeEnded) {
				endFade = true;
				ScreenFade.TransitionFade(1f, 1f, Color.black);
				Debug.Log("Get to the next scene!");
			}
		}
	}

	public virtual IEnumerator load () {
		loading = true;
		Debug.LogWarning("ASYNC LOAD STARTED - DO NOT EXIT PLAY MODE UNTIL SCENE LOADS... UNITY WILL CRASH");

		yield return new WaitForEndOfFrame();

		string sceneToLoad = Singleton<LevelManager>.instance.SceneToLoad;
		// An empty SceneToLoad falls back to a fixed menu scene.
		if ("" == sceneToLoad) {
			sceneToLoad = "Gatehouse Menu4";
		}

		// The asset-bundle route is taken once: the flag on LevelManager is cleared, and
		// secondLoad forces the normal route on any later run.
		if (Singleton<LevelManager>.instance.assetBundleScene == true && false == secondLoad) {
			Singleton<LevelManager>.instance.assetBundleScene = false;

			loadingAssetBundle = true;
			Debug.Log("LOAD ASSET BUNDLE");

			Singleton<LevelManager>.instance.LoadLevelAssetBundle(sceneToLoad);
		}
		else {
			Debug.Log("LOAD NORMAL LEVEL");

			secondLoad = true;
			async = SceneManager.LoadSceneAsync(sceneToLoad);

			async.allowSceneActivation = false;
		}

		// In the asset-bundle branch async is still null here, so this yield only waits a frame;
		// the scene load starts later in LevelAssetBundleLoaded.
		yield return async;

	}

}

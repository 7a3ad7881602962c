/*
 * A loading-screen driver that works like LoadSceneAsync but stands alone and can fade to black
 * with its own overlay image. The first not-faded report from ScreenFade starts Load, which either
 * asks LevelManager to load an asset bundle or starts an async scene load with activation held
 * back. At 0.9 progress Update fades blackOverlay in with HideScreen, or uses a ScreenFade
 * transition when there is no overlay. Activation is released only when ScreenFade later reports
 * faded while endFade is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.IO;

public class LoadSceneAsyncLoadingScreen : MonoBehaviour {
	public float loadingPercent;
	public Slider loadingSlider;
	public Image blackOverlay;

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
		// The flags make sure Load starts only once, on the first report that the screen is not
		// faded.
		if (false == previousFadeEnded && false == faded && false == loading) {
			previousFadeEnded = true;

			StartCoroutine(Load());
		}

		// async can only be non-null here once Update has set endFade, because endFade requires an
		// operation in progress.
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
		assetBundleLoaded = false;

		// now load scene async
		string sceneToLoadFromAssetBundle = Path.GetFileNameWithoutExtension(Singleton<LevelManager>.instance.loadedBundle.GetAllScenePaths()[0]);

		async = SceneManager.LoadSceneAsync(sceneToLoadFromAssetBundle);

		async.allowSceneActivation = false;
	}

	private void AssetBundleLoadingPercent (float percetange) {
		loadPercent = percetange;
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

			// 0.9 is where Unity stops progress while activation is held, so the load has finished
			// everything except activation.
			if (async.progress >= 0.9f && false == endFade && previousFadeEnded) {
				endFade = true;
				if (null != blackOverlay) {
					// The overlay fades in over one second.
					StartCoroutine(HideScreen(1));
				}
				else {
					ScreenFade.TransitionFade(1f, 1f, Color.black);
				}
			}
		}
	}

	/// <summary>
	/// Makes the overlay transparent and active, then raises alpha by 0.05/timeToHide every 0.05
	/// seconds, so the fade takes about timeToHide seconds. With 1, alpha goes 0, 0.05 … 0.95 over
	/// 20 steps and is then set to exactly 1. A timeToHide of 0 makes the step infinite, so the
	/// loop runs once at alpha 0 and then jumps to full black.
	/// </summary>
	public IEnumerator HideScreen (float timeToHide) {
		Debug.Log("LoadSceneAsyncLoadingScreen.HideScreen()");
		yield return null;

		Color alphaColor = new Color (0, 0, 0, 0);
		blackOverlay.color = alphaColor;
		blackOverlay.gameObject.SetActive (true);

		for (float alpha = 0; alpha < 1.0f; alpha += (0.05f / timeToHide)) {
			alphaColor.a = alpha;
			blackOverlay.color = alphaColor;
			yield return new WaitForSeconds(.05f);
		}
		alphaColor.a = 1.0f;
		blackOverlay.color = alphaColor;

		
		// Control passes to ScreenFade, whose later faded report releases the held scene in
		// HandleshoutStatus.
		ScreenFade.TransitionFade(0f, 1f, Color.black);
	}

	public virtual IEnumerator Load () {
		loading = true;

		yield return new WaitForEndOfFrame();

		string sceneToLoad = Singleton<LevelManager>.instance.SceneToLoad;
		// An empty SceneToLoad falls back to a fixed menu scene.
		if ("" == sceneToLoad) {
			sceneToLoad = "Gatehouse Menu4";
		}

		// The asset-bundle route runs once; clearing the flag on LevelManager and setting
		// secondLoad force the normal route later.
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

		// After the asset-bundle branch async is still null, so this only waits a frame;
		// LevelAssetBundleLoaded starts the real scene load.
		yield return async;

	}

}

/*
 * After one frame, loads managersSceneName additively, so the splash scene stays loaded, and waits
 * for it to finish. It then waits mainMenuLoadDelay seconds and loads mainMenuSceneName through
 * ScreenFade. When assetBundleScene is set, it first copies that flag onto LevelManager, where the
 * async loaders read it to choose the asset-bundle route.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class RunSplashOperations : MonoBehaviour {
    public string managersSceneName;
    public float mainMenuLoadDelay;
    public string mainMenuSceneName;
    public bool assetBundleScene;

    protected AsyncOperation async;

    // Use this for initialization
    private void Start () {
        StartCoroutine(Run());
    }

    private IEnumerator Run () {
        yield return null;

        async = SceneManager.LoadSceneAsync(managersSceneName, LoadSceneMode.Additive);

        yield return async;

        yield return new WaitForSeconds(mainMenuLoadDelay);

        if (false == assetBundleScene) {
            ScreenFade.LoadLevel(mainMenuSceneName);
        }
        else {
            Singleton<LevelManager>.instance.assetBundleScene = assetBundleScene;
            ScreenFade.LoadLevel(mainMenuSceneName);
        }
    }
}

/*
 * Once delay seconds have passed since Start, asks ScreenFade to load levelName, and does so only
 * once; LoadMyScene loads it immediately through SceneManager.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ForceLoadSceneAfterDelay: MonoBehaviour {
	public float delay;
	private float timeToLoad;
	public string levelName;
	private bool loading;

	public void LoadMyScene () {
		SceneManager.LoadScene(levelName);	
	}

	void Start () {
		loading = false;
		timeToLoad = delay + Time.time;
	}

	void Update () {
		if (!loading && timeToLoad <= Time.time) {
			loading = true;
			ScreenFade.LoadForcedLevel(levelName);
		}
	}
}

/*
 * Once delay seconds have passed since Start, loads levelName through ScreenFade's forced or
 * normal path, and the loading flag makes this happen once; LoadMyScene instead loads at once,
 * without ScreenFade.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadSceneAfterDelay : MonoBehaviour {

	public float delay;
	private float timeToLoad;
	public string levelName;
	public bool force;
	private bool loading;


	public void LoadMyScene () {
		SceneManager.LoadScene (levelName);
	}

	// Use this for initialization
	void Start () {
		loading = false;
		timeToLoad = delay+Time.time;
	}

	void Update() {
		if (!loading) {
			if(timeToLoad <= Time.time) {
				loading = true;
				if (force) {
					ScreenFade.LoadForcedLevel(levelName);
				}
				else {
					ScreenFade.LoadLevel(levelName);
				}
			}
		}
	}
}

/*
 * Optionally disables player controls, shuts down the world-space icons when that manager exists,
 * then loads levelName through ScreenFade.
 */
using UnityEngine;

public class LoadScene : MonoBehaviour {

	public string levelName;
	public bool lockControlsOnStart;

	public void LoadMyScene () {
		if (lockControlsOnStart) {
			Singleton<ControlManager>.instance.DisableAllPlayerControls();
		}

		// turn off all icons
		if (Singleton<WorldspaceIconManager>.instance_Initialised) {
			Singleton<WorldspaceIconManager>.instance.ShutDownEverything();
		}

		ScreenFade.LoadLevel (levelName);
	}
}

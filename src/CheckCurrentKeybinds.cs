/*
 * Resets keybinds to defaults when the stored keybinds version is missing or differs from the
 * running application version, then stores the current version so the reset happens once per
 * version.
 */
using UnityEngine;

public class CheckCurrentKeybinds : MonoBehaviour {
    public void VerifyKeybinds() {
        bool resetBinds = false;
        if (PlayerPrefs.HasKey("KeybindsVersion") == false) {
            resetBinds = true;
        } else {
            if (PlayerPrefs.GetString("KeybindsVersion").CompareTo(Application.version) != 0) {
                resetBinds = true;
            }
        }
        if (resetBinds) {
            Singleton<KeybindsManager>.instance.ResetKeybinds();
        }
        PlayerPrefs.SetString("KeybindsVersion", Application.version);
    }
}

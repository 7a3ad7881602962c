/*
 * UI button that starts an interactive rebind of one named key through KeybindsManager and shows
 * that key's current text. Rebind blanks the label, shows a cover and stops navigation events. The
 * next PlayerInput.onControlsChanged that arrives while rebinding is treated as the end: it hides
 * the cover, selects this button again and brings navigation back after a delay. The label is also
 * refreshed on enable once the manager is initialized, and whenever settings are saved.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class RebindKeyButton : MonoBehaviour
{
    public Text myLabel = null;
    public string keyName = "";
    public bool primaryKeybind = false;
    public Panel rebindCover = null;
    /// <summary>
    /// Set by Rebind and cleared by the next controls change; only while it is set does a controls
    /// change restore the cover and navigation.
    /// </summary>
    protected bool rebinding = false;

    private void OnEnable()
    {
        Singleton<KeybindsManager>.instance.playerInput.onControlsChanged += PlayerInput_onControlsChanged;
        SettingsManager.settingsSaved += SettingsManager_settingsSaved;
        // The label is skipped until the manager has built its tables.
        if (Singleton<KeybindsManager>.instance.initialized)
        {
            UpdateLabel();
        }
    }

    private void SettingsManager_settingsSaved()
    {
        UpdateLabel();
    }

    private void OnDisable()
    {
        // Checks that the manager instance still exists before removing the handler from its
        // PlayerInput.
        if(Singleton<KeybindsManager>.instance != null)
        {
            Singleton<KeybindsManager>.instance.playerInput.onControlsChanged -= PlayerInput_onControlsChanged;
        }
        SettingsManager.settingsSaved -= SettingsManager_settingsSaved;
    }

    public virtual void Rebind()
    {
        rebinding = true;
        if (rebindCover != null)
        {
            rebindCover.Show();
        }
        if (myLabel != null)
        {
            myLabel.text = "";
        }
        //close the event system until we are done with rebinding
        EventSystem eventSystem = FindObjectOfType(typeof(EventSystem)) as EventSystem;
        if (eventSystem != null)
        {
            // Navigation stays off until the delayed coroutine turns it back on.
            eventSystem.sendNavigationEvents = false;
            eventSystem.SetSelectedGameObject(null);
        }
        // keyName is either a movement name or a key of the manager's button table.
        Singleton<KeybindsManager>.instance.RebindKey(keyName);
    }

    void PlayerInput_onControlsChanged(PlayerInput obj)
    {
        if (rebinding)
        {
            rebinding = false;
            if (rebindCover != null)
            {
                rebindCover.Hide();
            }

            EventSystem eventSystem = FindObjectOfType(typeof(EventSystem)) as EventSystem;
            if (eventSystem != null)
            {
                //delay here to avoid an input being missed between the keypush and when the control presses again
                StartCoroutine(ReenableEventSystemNavigationEvents(eventSystem, 0.5f));
                // Selection returns to this button at once, while navigation only resumes after
                // the half-second delay.
                eventSystem.SetSelectedGameObject(this.gameObject);
            }
        }
        UpdateLabel();
    }

    private void UpdateLabel()
    {
        if (myLabel != null)
        {
            // On a controller scheme the text from GetActionText carries the scheme name in front
            // before it is passed to ControlLookupManager.
            myLabel.text = Singleton<ControlLookupManager>.instance.SmartDisplayShortNameFromInputSystem(Singleton<KeybindsManager>.instance.GetActionText(keyName));
        }
    }

    IEnumerator ReenableEventSystemNavigationEvents(EventSystem eventSystem, float delay)
    {
        // WaitForSecondsRealtime ignores Time.timeScale, so the delay still ends while the game is
        // paused.
        yield return new WaitForSecondsRealtime(delay);
        eventSystem.sendNavigationEvents = true;
    }
}

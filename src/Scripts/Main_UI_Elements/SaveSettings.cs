/*
 * Button handlers for an options page: reset broadcasts SetToDefault to this object and its
 * children and then saves, while load and save forward to SettingsManager only once it is
 * initialized.
 */
using UnityEngine;

public class SaveSettings : MonoBehaviour
{
    public void ResetPageToDefault()
    {
        //reset the page back to the coded default
        gameObject.BroadcastMessage("SetToDefault");

        //then save
        SaveCurrentSettings();
    }

    public void LoadPrevious()
    {
        if (SettingsManager.instance != null && SettingsManager.instance.initialized)
        {
            SettingsManager.instance.LoadSettings();
        }
    }

    public void SaveCurrentSettings()
    {
        if (SettingsManager.instance != null && SettingsManager.instance.initialized)
        {
            SettingsManager.instance.SaveSettings();
        }
    }
}

/*
 * Handles a settings-menu button that restores one category of settings to its defaults, or all of
 * them, with keybinds reset through the keybinds manager. After the chosen reset, the settings are
 * saved.
 */
using UnityEngine;

public class ResetDefaultsButton : MonoBehaviour
{
    public enum SettingsCategory { All, Graphics, Sound, Controls, Keybinds }

    /// <summary>
    /// The category is set per button in the Inspector, so one script serves every reset button.
    /// </summary>
    public SettingsCategory mySettingsCategory;


    public void UseMe()
    {
        switch (mySettingsCategory)
        {
            case SettingsCategory.All:
                Singleton<SettingsManager>.instance.DefaultSettings();
                break;
            case SettingsCategory.Controls:
                Singleton<SettingsManager>.instance.DefaultControlsSettings();
                break;
            case SettingsCategory.Graphics:
                Singleton<SettingsManager>.instance.DefaultGraphicsSettings();
                break;
            case SettingsCategory.Sound:
                Singleton<SettingsManager>.instance.DefaultSoundSettings();
                break;
            case SettingsCategory.Keybinds:
                Singleton<KeybindsManager>.instance.ResetKeybinds();
                break;
            // Reached only for a value outside the five named categories, such as an integer cast
            // to the enum.
            default:
                Debug.LogWarning("Unknown Settings Category", this);
                break;
        }
        // Runs after every branch, including the unknown-category warning, so settings are saved
        // even when nothing was reset.
        Singleton<SettingsManager>.instance.SaveSettings();
    }
}

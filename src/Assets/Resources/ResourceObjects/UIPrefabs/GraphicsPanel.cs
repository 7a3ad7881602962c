/*
 * Gathers the resolution, quality, frame-rate, full-screen and v-sync controls and, on apply,
 * writes their values into the settings manager and Unity's live screen and quality state. Start
 * checks that all five controls are linked, and without them ApplyGraphicsSettings only logs an
 * error. The resolution comes from the full-screen or windowed list per the toggle, and the frame
 * cap is met through either the v-sync interval or a target frame rate.
 */
using UnityEngine;
using UnityEngine.UI;

public class GraphicsPanel : MonoBehaviour
{
    public ResolutionDropdown resDD;
    public QualityDropdown qualDD;
    public Slider fpsSlider;
    public FullScreenToggle fsToggle;
    public VSyncToggle vsToggle;

    public bool graphicsPanelValid;

    void Start()
    {
        // Stays true only if every link is set; the checks stop at the first missing one.
        graphicsPanelValid = true;
        if (resDD == null)
        {
            graphicsPanelValid = false;
            return;
        }

        if (qualDD == null)
        {
            graphicsPanelValid = false;
            return;
        }

        if (fpsSlider == null)
        {
            graphicsPanelValid = false;
            return;
        }

        if (fsToggle == null)
        {
            graphicsPanelValid = false;
            return;
        }

        if (vsToggle == null)
        {
            graphicsPanelValid = false;
        }
    }

    public void ApplyGraphicsSettings()
    {
        if (graphicsPanelValid)
        {
            ResolutionInfo myRes;
            if (fsToggle.myToggle.isOn)
            {
                // Min clamps the index to the list's last entry, so value 5 with three entries
                // reads entry 2; the list must not be empty.
                myRes = resDD.myResolutions[Mathf.Min(resDD.dropdownMenu.value, resDD.myResolutions.Count - 1)];
            }
            else
            {
                myRes = resDD.myWindowedResolutions[Mathf.Min(resDD.dropdownMenu.value, resDD.myWindowedResolutions.Count - 1)];
            }



            int height = myRes.height;
            int width = myRes.width;
            Singleton<SettingsManager>.instance.ChangeSetting(SettingsManager.SettingType.DisplayResolutionVerticle, height);
            Singleton<SettingsManager>.instance.ChangeSetting(SettingsManager.SettingType.DisplayResolutionHorizontal, width);

            int fpsSliderVal = (int)fpsSlider.value;
            int fps = -1;
            // Slider 0 gives 30, 1 gives 60, anything else -1 for no cap.
            if (fpsSliderVal == 0)
            {
                fps = 30;
            }
            else if (fpsSliderVal == 1)
            {
                fps = 60;
            }
            Singleton<SettingsManager>.instance.ChangeSetting(SettingsManager.SettingType.MaxFPS, fps);

            if (fsToggle.myToggle.isOn)
            {
                Singleton<SettingsManager>.instance.ChangeSetting(SettingsManager.SettingType.FullScreen, 1);
            }
            else
            {
                Singleton<SettingsManager>.instance.ChangeSetting(SettingsManager.SettingType.FullScreen, 0);
            }
            Screen.SetResolution(width, height, fsToggle.myToggle.isOn);

            if (vsToggle.myToggle.isOn)
            {
                QualitySettings.vSyncCount = 1;
            }
            else
            {
                QualitySettings.vSyncCount = 0;
            }
            // The saved value is the 0 or 1 chosen above, recorded before the 30 fps case raises
            // the live interval to 2.
            Singleton<SettingsManager>.instance.ChangeSetting(SettingsManager.SettingType.VerticleSync, QualitySettings.vSyncCount);

            int currentQuality = QualitySettings.GetQualityLevel();
            if (QualitySettings.vSyncCount != 0)
            {
                if (fps == 30)
                {
                    // With v-sync on, a cap of 30 waits two vertical blanks per frame, giving 30
                    // fps on a 60 Hz display.
                    QualitySettings.vSyncCount = 2;
                }
                else
                {
                    QualitySettings.vSyncCount = 1;
                }
            }
            else
            {
                // The target frame rate is set only with v-sync off; -1 here leaves Unity at its
                // platform default.
                Application.targetFrameRate = fps;
            }
            Singleton<SettingsManager>.instance.ChangeSetting(SettingsManager.SettingType.QualitySetting, qualDD.dropdownMenu.value);
            QualitySettings.SetQualityLevel(qualDD.dropdownMenu.value);

            Singleton<SettingsManager>.instance.SaveSettings();
        }
        else
        {
            Debug.LogError("GRAPHICS PANEL SETUP INVALID CHECK ALL CONTROLS ARE LINKED!");
        }
    }
}

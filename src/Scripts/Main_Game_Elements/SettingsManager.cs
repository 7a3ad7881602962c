/*
 * Keeps game options as integers keyed by SettingType, stores them as attributes of one XML
 * element in PlayerPrefs, and pushes volume and speaker-mode values into an AudioMixer and Unity's
 * audio configuration. Loading first installs coded defaults synchronously, then a coroutine
 * overwrites them from the saved XML one setting per frame; saving likewise writes one attribute
 * per frame, and a single coroutine handle lets only one save or load run at a time. Individual
 * changes go through ChangeSetting, which clamps, updates the mixer and raises settingChanged,
 * while loads and resets assign values directly and announce themselves through their own static
 * events.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.InputSystem;
using DarkTonic.MasterAudio;

public class SettingsManager : Singleton<SettingsManager>
{
    /// <summary>
    /// Members are grouped by topic, but their numbers are not in that order (SoundMode is 21,
    /// QualitySetting 22, and 18 is unused); the saved XML uses member names, not numbers, as
    /// attribute keys, so renaming a member leaves its saved value unread and the default stays.
    /// </summary>
    public enum SettingType
    {
        MasterVolume = 0,
        MusicVolume = 1,
        SoundEffectVolume = 2,
        DialogVolume = 3,
        ShowSubtitles = 4,
        SoundMode = 21,

        DisplayResolutionHorizontal = 5,
        DisplayResolutionVerticle = 6,
        MaxFPS = 7,
        PostProcessingEnabled = 8,
        VerticleSync = 9,
        AmbientOcclusionEnabled = 10,
        ColorGrating = 11,
        GodRaysEnabled = 12,
        FullScreen = 13,
        QualitySetting = 22,

        MouseXSensitivity = 14,
        MouseYSensitivity = 15,
        InvertMouseY = 16,
        InvertMouseX = 17,
        ControlTooltips = 19,
        ControlTooltipsUseSecondaryKeybinds = 20,
        ControllerScheme = 23,
    }

    /// <summary>
    /// Raised by ChangeSetting after the clamped value is stored; not raised for values applied by
    /// a load or for defaults rebuilt after a clear.
    /// </summary>
    public delegate void SettingChanged(SettingType type, int value);
    public static event SettingChanged settingChanged;

    /// <summary>
    /// These events are static, so listeners can subscribe without a reference to the instance; the
    /// Saving and Loading events fire at the start of their coroutines and Saved and Loaded at the
    /// end.
    /// </summary>
    public delegate void SettingsSaving();
    public static event SettingsSaving settingsSaving;

    public delegate void SettingsSaved();
    public static event SettingsSaved settingsSaved;

    public delegate void SettingsLoading();
    public static event SettingsLoading settingsLoading;

    /// <summary>
    /// success is false when PlayerPrefs holds no saved settings, in which case the defaults
    /// installed by LoadSettings remain.
    /// </summary>
    public delegate void SettingsLoaded(bool success);
    public static event SettingsLoaded settingsLoaded;

    public delegate void SettingsReset();
    public static event SettingsReset settingsReset;

    public bool debug = false;
    /// <summary>
    /// Set in Start as soon as LoadSettings returns, so it means defaults are in place and a load
    /// has begun; saved values may still be arriving over the following frames.
    /// </summary>
    public bool initialized = false;

    public AudioMixer myAudioMixer;
    /// <summary>
    /// Evaluated at a volume value divided by 100, so over 0..1; for example a volume of 50 is
    /// evaluated at 0.5 and the result is written to the mixer parameter.
    /// </summary>
    public AnimationCurve audioVolumeCurve;

    /// <summary>
    /// Inputs for the Debug Set Setting context menu, which passes them to ChangeSetting from the
    /// Inspector.
    /// </summary>
    [Header("Debug Values")]
    public SettingType debugSettingType;
    public int debugSettingValue;

    /// <summary>
    /// One table entry; ChangeSetting keeps value within minValue..maxValue, but values parsed by
    /// LoadSettingsCoroutine are assigned directly without that clamp.
    /// </summary>
    [System.Serializable]
    private class Setting
    {
        public SettingType type;
        public int value;
        public int minValue;
        public int maxValue = 100;

        public Setting(SettingType type, int value, int minValue, int maxValue)
        {
            this.type = type;
            this.value = value;
            this.minValue = minValue;
            this.maxValue = maxValue;
        }
    }

    #region Private Variables
    /// <summary>
    /// Created in Start or lazily by any accessor; the save and load coroutines enumerate its Keys
    /// across several frames, so entries must not be added or removed while one is running, or the
    /// enumeration throws.
    /// </summary>
    private Dictionary<SettingType, Setting> currentSettings;
    /// <summary>
    /// Non-null while a save or load coroutine runs; SaveSettings and LoadSettings ignore calls
    /// while it is set, so a request is dropped rather than queued, and each coroutine clears it as
    /// its last step.
    /// </summary>
    private Coroutine savingAndLoadingCoroutine;
    #endregion

    protected SettingsManager()
    {
    }

    /// <summary>
    /// The dictionary must exist before LoadSettings, because DefaultSettings calls Clear on it.
    /// </summary>
    private void Start()
    {
        currentSettings = new Dictionary<SettingType, Setting>();
        LoadSettings();

        initialized = true;
    }

    /// <summary>
    /// Returns the resulting setting from a given SettingType
    /// </summary>
    /// <returns>Returns an int value of the setting or -1 if settings havenot been configured.</returns>
    public int GetSetting(SettingType type)
    {
        // Lazy path for callers that run before Start: LoadSettings installs defaults
        // synchronously, so the lookup below finds them even though saved values come later.
        if( currentSettings == null)
        {
            currentSettings = new Dictionary<SettingType, Setting>();
            LoadSettings();
        }

        if (currentSettings.ContainsKey(type))
        {
            return currentSettings[type].value;
        }

        // -1 is returned for a type not in the table; MaxFPS's range of -1..120 also allows -1 as
        // a stored value.
        return -1;
    }

    /// <summary>
    /// Returns the resulting setting from a given SettingType as a percentage in between it's min and max values.
    /// </summary>
    /// <returns>Returns a float between 0 and 1 of the setting in relation to its min and max value (or a -1 in the event the setting doesn't exist).</returns>
    public float GetSettingAsPercentage(SettingType type)
    {
        if (currentSettings == null)
        {
            currentSettings = new Dictionary<SettingType, Setting>();
            LoadSettings();
        }

        if (currentSettings.ContainsKey(type))
        {
            // The cast applies to the numerator, so the division is done in float; for example
            // MaxFPS 60 over -1..120 gives (60 + 1) / 121 ≈ 0.504, and MasterVolume 100 over
            // 0..100 gives 1.
            return (float)(currentSettings[type].value - currentSettings[type].minValue) / (currentSettings[type].maxValue - currentSettings[type].minValue);
        }

        return -1;
    }

    /// <summary>
    /// Returns the resulting setting from a given SettingType as bool.
    /// </summary>
    /// <returns>Any value larger than 0 is true, any value 0 or less is false.</returns>
    public bool GetSettingAsBool(SettingType type)
    {
        if (currentSettings == null)
        {
            currentSettings = new Dictionary<SettingType, Setting>();
            LoadSettings();
        }

        if (currentSettings.ContainsKey(type))
        {
            // Only values above 0 are true, so a MaxFPS of -1 or 0 reads false; an unknown type
            // also yields false instead of a sentinel.
            return currentSettings[type].value > 0;
        }

        return false;
    }

    /// <summary>
    /// Handles the settings value updates and any events that happen from the update
    /// </summary>
    /// <returns>Returns a boolean representing if the setting type is valid or not</returns>
    public bool ChangeSetting(SettingType type, int newValue)
    {
        if (debug) Debug.Log("SettingsManager.ChangeSetting(" + type.ToString() + ", " + newValue + ")");

        if (currentSettings == null)
        {
            currentSettings = new Dictionary<SettingType, Setting>();
            LoadSettings();
        }

        if(currentSettings.ContainsKey(type))
        {
            // Clamps before storing; for example MouseXSensitivity 0 becomes 1 and ShowSubtitles
            // 100 becomes 1.
            currentSettings[type].value = Mathf.Clamp(newValue, currentSettings[type].minValue, currentSettings[type].maxValue);

            // The four volume types are mapped through audioVolumeCurve onto their exposed mixer
            // parameters; for example MusicVolume 80 evaluates the curve at 0.8 and writes the
            // result to volume_Music. Other types change no audio here.
            if(myAudioMixer != null)
            {
                switch (type)
                {
                    case SettingType.MasterVolume:
                        myAudioMixer.SetFloat("volume_Master", (audioVolumeCurve.Evaluate(newValue / 100f)));
                        break;
                    case SettingType.MusicVolume:
                        myAudioMixer.SetFloat("volume_Music", (audioVolumeCurve.Evaluate(newValue / 100f)));
                        break;
                    case SettingType.SoundEffectVolume:
                        myAudioMixer.SetFloat("volume_SFX", (audioVolumeCurve.Evaluate(newValue / 100f)));
                        break;
                    case SettingType.DialogVolume:
                        myAudioMixer.SetFloat("volume_Dialog", (audioVolumeCurve.Evaluate(newValue / 100f)));
                        break;
                    default:
                        break;
                }
            }

            // Listeners receive the stored, clamped value.
            if(settingChanged != null) settingChanged(currentSettings[type].type, currentSettings[type].value);

            return true;
        }

        // Types not in the table are left unchanged and raise no event.
        return false;
    }

    /// <summary>
    /// Handles the settings value updates and any events that happen from the update
    /// </summary>
    /// <returns>Returns a boolean representing if the setting type is valid or not</returns>
    public bool ChangeSetting(SettingType type, bool newValue)
    {
        // true maps to 1 and false to 0, which GetSettingAsBool reads back as true and false.
        return ChangeSetting(type, (newValue ? 1 : 0));
    }

    /// <summary>
    /// Inserts only when the type is absent and reports whether it did; the Default* methods use a
    /// false result to fall back to ChangeSetting, which resets the existing entry but keeps its
    /// original min and max.
    /// </summary>
    private bool AddSetting(SettingType type, int value, int minValue, int maxValue)
    {
        if (currentSettings == null)
        {
            currentSettings = new Dictionary<SettingType, Setting>();
            LoadSettings();
        }

        if (!currentSettings.ContainsKey(type))
        {
            currentSettings.Add(type, new Setting(type, value, minValue, maxValue));

            return true;
        }

        return false;
    }

    /// <summary>
    /// Starts only when no save or load is running; the data reaches PlayerPrefs one frame per
    /// setting later, not before this returns.
    /// </summary>
    [ContextMenu("Save Settings")]
    public void SaveSettings()
    {
        if (debug) Debug.Log("SettingsManager.SaveSettings()");

        if (savingAndLoadingCoroutine == null)
            savingAndLoadingCoroutine = StartCoroutine(SaveSettingsCoroutine());
    }
    IEnumerator SaveSettingsCoroutine()
    {
        if(settingsSaving != null)
            settingsSaving();

        // DEBUG
        if (debug)
            Debug.Log("Saving settings");

        // Produces a single Settings element with one attribute per setting, named after the enum
        // member, such as MasterVolume="100".
        XmlDocument xmlDoc = new XmlDocument();
        XmlElement settingsNode = xmlDoc.CreateElement("Settings");
        xmlDoc.AppendChild(settingsNode);

        foreach (var setting in currentSettings.Keys)
        {
            settingsNode.SetAttribute(setting.ToString(), currentSettings[setting].value.ToString());
            // Waits for the end of the frame after each attribute, so the save spans one frame per
            // setting.
            yield return new WaitForEndOfFrame();
        }

        StringWriter stringWriter = new StringWriter();
        xmlDoc.Save(stringWriter);

        // The whole XML text goes under the single PlayerPrefs key Settings, and Save flushes it
        // to storage.
        PlayerPrefs.SetString("Settings", stringWriter.ToString());
        PlayerPrefs.Save();

        if(settingsSaved != null)
            settingsSaved();

        //Debug
        if (debug)
            Debug.Log("Saved settings:\n" + stringWriter);

        savingAndLoadingCoroutine = null;
    }

    /// <summary>
    /// Resets the table to coded defaults before reading, so any setting missing from the saved
    /// XML, or the absence of saved data, leaves its default; changes made through ChangeSetting
    /// but not saved are discarded. Does nothing while a save or load is running.
    /// </summary>
    [ContextMenu("Load Settings")]
    public void LoadSettings()
    {
        if (debug) Debug.Log("SettingsManager.LoadSettings()");

        if (savingAndLoadingCoroutine == null)
        {
            DefaultSettings();

            // Called before the coroutine starts, so bindings are loaded before the override
            // removal in LoadSettingsCoroutine.
            if(KeybindsManager.instance != null) KeybindsManager.instance.LoadBindings();

            savingAndLoadingCoroutine = StartCoroutine(LoadSettingsCoroutine());
        }
    }
    IEnumerator LoadSettingsCoroutine()
    {
        if (settingsLoading != null)
            settingsLoading();

        // The empty fallback means nothing was saved; that case takes the else branch and reports
        // failure.
        string savedData = PlayerPrefs.GetString("Settings", "");

        if (!string.IsNullOrEmpty(savedData))
        {
            // DEBUG
            if (debug)
                Debug.Log("Loading settings:\n" + savedData);

            XmlDocument xmlDoc = new XmlDocument();
            // A null resolver stops LoadXml from fetching external resources referenced by the
            // stored text.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(savedData);

            var settingsNode = xmlDoc.SelectSingleNode("/Settings");

            // Only types already in the table are read, so extra attributes are ignored; each
            // attribute present overwrites its default, one setting per frame.
            foreach (var setting in currentSettings.Keys)
            {
                if(((XmlElement)settingsNode).HasAttribute(setting.ToString()))
                   currentSettings[setting].value = int.Parse(((XmlElement)settingsNode).GetAttribute(setting.ToString()));

                yield return new WaitForEndOfFrame();
            }

            // clear the simple interaction bind overrides
            if (((XmlElement)settingsNode).HasAttribute("SimpleInteractionControls"))
            {
                // SimpleInteractionControls is not a SettingType and is never written by
                // SaveSettingsCoroutine; a positive integer there removes the Interact and
                // MobilityAction binding overrides once KeybindsManager is initialized, and a
                // non-numeric value parses to 0 and changes nothing.
                int result = 0;
                int.TryParse(((XmlElement)settingsNode).GetAttribute("SimpleInteractionControls"), out result);

                if(result > 0)
                {
                    if(KeybindsManager.instance.initialized)
                    {
                        KeybindsManager.instance.playerInput.actions["Interact"].RemoveAllBindingOverrides();
                        KeybindsManager.instance.playerInput.actions["MobilityAction"].RemoveAllBindingOverrides();
                    }
                }
            }

            // Loaded values did not pass through ChangeSetting, so the mixer volumes and the
            // speaker mode are applied here; no settingChanged events fire for them.
            UpdateDependents();
            SetGameSoundModeBySoundMode(GetSetting(SettingType.SoundMode));

            if(settingsLoaded != null)
                settingsLoaded(true);

            //Debug
            if (debug)
                Debug.Log("Loaded settings successfully");
        }
        else
        {
            if (settingsLoaded != null)
                settingsLoaded(false);

            //Debug
            if (debug)
                Debug.Log("Failed to load settings");
        }

        savingAndLoadingCoroutine = null;
    }

    /// <summary>
    /// Restores defaults in memory only and announces it with settingsReset; nothing is stored
    /// until SaveSettings runs.
    /// </summary>
    [ContextMenu("Reset Settings")]
    public void ResetSettings()
    {
        DefaultSettings();

        if (settingsReset != null) settingsReset();
    }

    /// <summary>
    /// Because the table is cleared first, every AddSetting in the three helpers succeeds, so their
    /// ChangeSetting fallbacks are not reached on this path and no settingChanged fires.
    /// </summary>
    public void DefaultSettings()
    {
        currentSettings.Clear();

        DefaultSoundSettings();
        DefaultGraphicsSettings();
        DefaultControlsSettings();
    }

    /// <summary>
    /// When called without a prior clear, the fallbacks reset existing entries through
    /// ChangeSetting, which raises settingChanged and updates the mixer.
    /// </summary>
    public void DefaultSoundSettings()
    {
        if (!AddSetting(SettingType.MasterVolume, 100, 0, 100)) ChangeSetting(SettingType.MasterVolume, 100);
        if (!AddSetting(SettingType.MusicVolume, 100, 0, 100)) ChangeSetting(SettingType.MusicVolume, 100);
        if (!AddSetting(SettingType.SoundEffectVolume, 100, 0, 100)) ChangeSetting(SettingType.SoundEffectVolume, 100);
        if (!AddSetting(SettingType.DialogVolume, 100, 0, 100)) ChangeSetting(SettingType.DialogVolume, 100);
        // On the fallback path the 100 passed here is clamped to the 0..1 range, storing 1.
        if (!AddSetting(SettingType.ShowSubtitles, 1, 0, 1)) ChangeSetting(SettingType.ShowSubtitles, 100);

        int soundModeDefault = 1;

        // The 0..2 range matches the three cases in SetGameSoundModeBySoundMode; the default of 1
        // selects the headphones case.
        if (!AddSetting(SettingType.SoundMode, soundModeDefault, 0, 2)) ChangeSetting(SettingType.SoundMode, soundModeDefault);

    }

    /// <summary>
    /// Maps 0 and 1 to stereo with opposite values for the TV Compression and Dynamic mixer
    /// parameters, and 2 to 5.1; any other value changes nothing. It is run after a load, not by
    /// ChangeSetting.
    /// </summary>
    public void SetGameSoundModeBySoundMode(int mode)
    {
        AudioConfiguration config = AudioSettings.GetConfiguration();
        bool reset = false;

        switch (mode)
        {
            case 0: // stereo
                if (config.speakerMode != AudioSpeakerMode.Stereo)
                    reset = true;

                config.speakerMode = AudioSpeakerMode.Stereo;

                if(myAudioMixer != null)
                {
                    myAudioMixer.SetFloat("TV Compression", 0);
                    myAudioMixer.SetFloat("Dynamic", -80);
                }
                break;
            case 1: // headphones
                if (config.speakerMode != AudioSpeakerMode.Stereo)
                    reset = true;

                config.speakerMode = AudioSpeakerMode.Stereo;

                if(myAudioMixer != null)
                {
                    myAudioMixer.SetFloat("TV Compression", -80);
                    myAudioMixer.SetFloat("Dynamic", 0);
                }
                break;
            case 2: // surround
                if (config.speakerMode != AudioSpeakerMode.Mode5point1)
                    reset = true;

                config.speakerMode = AudioSpeakerMode.Mode5point1;

                if(myAudioMixer != null)
                {
                    myAudioMixer.SetFloat("TV Compression", -80);
                    myAudioMixer.SetFloat("Dynamic", 0);
                }
                break;
            default:
                break;
        }

        // AudioSettings.Reset reinitializes audio output, so it runs only when the speaker mode
        // actually changes, and the MasterAudio playlist is restarted after it; for example
        // switching from 0 to 1 stays stereo and changes only the mixer parameters.
        if (reset)
        {
            AudioSettings.Reset(config);
            MasterAudio.RestartPlaylist();
        }
    }

    /// <summary>
    /// The resolution maxima are int.MaxValue, so any width or height is accepted; MaxFPS allows -1
    /// below its default of 60, and QualitySetting ranges over 0..5 with a default of 4.
    /// </summary>
    public void DefaultGraphicsSettings()
    {
        if (!AddSetting(SettingType.DisplayResolutionHorizontal, 1920, 0, int.MaxValue)) ChangeSetting(SettingType.DisplayResolutionHorizontal, 1920);
        if (!AddSetting(SettingType.DisplayResolutionVerticle, 1080, 0, int.MaxValue)) ChangeSetting(SettingType.DisplayResolutionVerticle, 1080);
        if (!AddSetting(SettingType.MaxFPS, 60, -1, 120)) ChangeSetting(SettingType.MaxFPS, 60);
        if (!AddSetting(SettingType.PostProcessingEnabled, 1, 0, 1)) ChangeSetting(SettingType.PostProcessingEnabled, 1);
        if (!AddSetting(SettingType.VerticleSync, 1, 0, 1)) ChangeSetting(SettingType.VerticleSync, 1);
        if (!AddSetting(SettingType.AmbientOcclusionEnabled, 1, 0, 1)) ChangeSetting(SettingType.AmbientOcclusionEnabled, 1);
        if (!AddSetting(SettingType.ColorGrating, 1, 0, 1)) ChangeSetting(SettingType.ColorGrating, 1);
        if (!AddSetting(SettingType.GodRaysEnabled, 1, 0, 1)) ChangeSetting(SettingType.GodRaysEnabled, 1);
        if (!AddSetting(SettingType.FullScreen, 1, 0, 1)) ChangeSetting(SettingType.FullScreen, 1);

        if (!AddSetting(SettingType.QualitySetting, 4, 0, 5)) ChangeSetting(SettingType.QualitySetting, 4);
    }

    /// <summary>
    /// Mouse sensitivity has a floor of 1, and ControllerScheme ranges over 0..3, where 3 is the
    /// value ShouldAutoScurry checks for.
    /// </summary>
    public void DefaultControlsSettings()
    {
        if (!AddSetting(SettingType.MouseXSensitivity, 25, 1, 100)) ChangeSetting(SettingType.MouseXSensitivity, 25);
        if (!AddSetting(SettingType.MouseYSensitivity, 25, 1, 100)) ChangeSetting(SettingType.MouseYSensitivity, 25);
        if (!AddSetting(SettingType.InvertMouseY, 0, 0, 1)) ChangeSetting(SettingType.InvertMouseY, 0);
        if (!AddSetting(SettingType.InvertMouseX, 0, 0, 1)) ChangeSetting(SettingType.InvertMouseX, 0);
        if (!AddSetting(SettingType.ControlTooltips, 1, 0, 1)) ChangeSetting(SettingType.ControlTooltips, 1);
        if (!AddSetting(SettingType.ControlTooltipsUseSecondaryKeybinds, 0, 0, 1)) ChangeSetting(SettingType.ControlTooltipsUseSecondaryKeybinds, 0);
        if (!AddSetting(SettingType.ControllerScheme, 0, 0, 3)) ChangeSetting(SettingType.ControllerScheme, 0);
    }

    /// <summary>
    /// Applies the same curve mapping as ChangeSetting, but to all four volumes in one pass from
    /// the stored values.
    /// </summary>
    private void UpdateDependents()
    {
        if(myAudioMixer != null)
        {
            myAudioMixer.SetFloat("volume_Master", (audioVolumeCurve.Evaluate(currentSettings[SettingType.MasterVolume].value / 100f)));
            myAudioMixer.SetFloat("volume_Music", (audioVolumeCurve.Evaluate(currentSettings[SettingType.MusicVolume].value / 100f)));
            myAudioMixer.SetFloat("volume_SFX", (audioVolumeCurve.Evaluate(currentSettings[SettingType.SoundEffectVolume].value / 100f)));
            myAudioMixer.SetFloat("volume_Dialog", (audioVolumeCurve.Evaluate(currentSettings[SettingType.DialogVolume].value / 100f)));
        }
    }

    /// <summary>
    /// Reads the dictionary directly, so it relies on defaults having already been installed.
    /// </summary>
    public bool ShouldAutoScurry()
    {
        if (currentSettings[SettingType.ControllerScheme].value == 3)
            return true;
        else
            return false;
    }

    /// <summary>
    /// Logs every entry's value and range in one message, with this component as the log context so
    /// the entry points back to this object.
    /// </summary>
    [ContextMenu("Print Current Settings")]
    void PrintMe()
    {
        string settings = "[Settings Manager] Current Settings:";

        foreach (var item in currentSettings.Keys)
        {
            settings += "\n<Type: " + item + ", Value: " + currentSettings[item].value + ", MinValue: " + currentSettings[item].minValue + ", MaxValue: " + currentSettings[item].maxValue + ">";
        }

        Debug.Log(settings, this);
    }

    [ContextMenu("Debug Set Setting")]
    void DebugSetSetting()
    {
        ChangeSetting(debugSettingType, debugSettingValue);
    }
}

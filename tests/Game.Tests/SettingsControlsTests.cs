using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class SettingsControlsTests : GameTest
    {
        static T Widget<T>(string name, Transform parent) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go.AddComponent<T>();
        }

        // The options menu's graphics page as the scene holds it: its dropdowns, slider and toggles, and an Apply button.
        static GraphicsPanel GraphicsPage(out Button apply)
        {
            var panel = new GameObject("Graphics Panel").AddComponent<GraphicsPanel>();
            panel.resDD = Widget<ResolutionDropdown>("Resolution", panel.transform);
            panel.resDD.dropdownMenu = panel.resDD.gameObject.AddComponent<Dropdown>();
            panel.qualDD = Widget<QualityDropdown>("Quality", panel.transform);
            panel.qualDD.dropdownMenu = panel.qualDD.gameObject.AddComponent<Dropdown>();
            panel.fpsSlider = Widget<Slider>("FPS", panel.transform);
            panel.fsToggle = Widget<FullScreenToggle>("Full Screen", panel.transform);
            panel.fsToggle.myToggle = panel.fsToggle.gameObject.AddComponent<Toggle>();
            panel.fsToggle.resDropdown = panel.resDD;
            panel.vsToggle = Widget<VSyncToggle>("VSync", panel.transform);
            panel.vsToggle.myToggle = panel.vsToggle.gameObject.AddComponent<Toggle>();
            apply = Widget<Button>("Apply", panel.transform);
            apply.onClick.AddListener(panel.ApplyGraphicsSettings);
            EngineLoop.RunFrames(3);
            return panel;
        }

        // J9: graphics chosen on the panel are applied and saved; the page's "load previous" brings the saved values back
        // over unsaved changes, and the Reset Defaults button puts the graphics defaults back and saves them.
        [Fact]
        public void GraphicsSettingsAreAppliedSavedRestoredAndReset()
        {
            LoadManagers();
            var panel = GraphicsPage(out var apply);
            panel.resDD.dropdownMenu.value = 0;
            panel.qualDD.dropdownMenu.value = 1;
            panel.fpsSlider.value = 0f;
            panel.vsToggle.myToggle.isOn = false;
            apply.onClick.Invoke();
            EngineLoop.RunFrames(30);
            Assert.Equal(1280, Screen.width);
            Assert.Equal(1, QualitySettings.GetQualityLevel());
            Assert.Equal(30, Application.targetFrameRate);

            var settings = SettingsManager.instance;
            settings.ChangeSetting(SettingsManager.SettingType.QualitySetting, 3);
            panel.gameObject.AddComponent<SaveSettings>().LoadPrevious();
            EngineLoop.RunFrames(30);
            Assert.Equal(1, settings.GetSetting(SettingsManager.SettingType.QualitySetting));
            Assert.Equal(30, settings.GetSetting(SettingsManager.SettingType.MaxFPS));
            Assert.Equal(1280, settings.GetSetting(SettingsManager.SettingType.DisplayResolutionHorizontal));
            Assert.False(settings.GetSettingAsBool(SettingsManager.SettingType.VerticleSync));

            var reset = Widget<Button>("Reset Defaults", panel.transform);
            var resetDefaults = reset.gameObject.AddComponent<ResetDefaultsButton>();
            resetDefaults.mySettingsCategory = ResetDefaultsButton.SettingsCategory.Graphics;
            reset.onClick.AddListener(resetDefaults.UseMe);
            reset.onClick.Invoke();
            EngineLoop.RunFrames(30);
            Assert.Contains("QualitySetting=\"4\"", PlayerPrefs.GetString("Settings"));
            Assert.Contains("MaxFPS=\"60\"", PlayerPrefs.GetString("Settings"));
            // The stand-in's screen and quality outlive EngineLoop.Reset: put them back for the next test.
            Screen.SetResolution(1920, 1080, true);
            QualitySettings.SetQualityLevel(2);
            QualitySettings.vSyncCount = 1;
            Application.targetFrameRate = -1;
        }

        // J10: the controls page's rebind button takes the next key pressed for Interact, shows it, plays with it and
        // saves it; a new session loads the saved keybind; a new game version's keybind check puts the defaults back.
        [Fact]
        public void RebindingAKeyIsUsedSavedReloadedAndResetOnANewVersion()
        {
            LoadManagers();
            var row = new GameObject("Rebind Interact");
            row.SetActive(false);
            var button = row.AddComponent<Button>();
            var rebind = row.AddComponent<RebindKeyButton>();
            rebind.keyName = "Interact";
            rebind.myLabel = Widget<Text>("Label", row.transform);
            button.onClick.AddListener(rebind.Rebind);
            row.SetActive(true);
            EngineLoop.RunFrames(1);
            Assert.Equal("E", KeybindsManager.instance.GetActionText("Interact"));

            button.onClick.Invoke();
            InputFeed.PressControl("<Keyboard>/g");
            EngineLoop.RunFrames(2);
            Assert.Equal("G", rebind.myLabel.text);
            InputFeed.ReleaseControl("<Keyboard>/g");
            EngineLoop.RunFrames(1);
            InputFeed.PressControl("<Keyboard>/g");
            Assert.True(KeybindsManager.instance.GetButtonDown("Interact"));
            InputFeed.ReleaseControl("<Keyboard>/g");

            EngineLoop.Reset();
            LoadManagers();
            Assert.Equal("G", KeybindsManager.instance.GetActionText("Interact"));

            var version = Application.version;
            PlayerPrefs.SetString("KeybindsVersion", version + "-old");
            new GameObject("Keybind Check").AddComponent<CheckCurrentKeybinds>().VerifyKeybinds();
            Assert.Equal("E", KeybindsManager.instance.GetActionText("Interact"));
            Assert.False(PlayerPrefs.HasKey("InputSystemKeybinds"));
            Assert.Equal(version, PlayerPrefs.GetString("KeybindsVersion"));
        }

        // J11: control locks count their lockers: a LockControls activatable and a DisableControlsWhileEnabled object both
        // hold Movement; it comes back only when both let go; ForceUnlockControls clears every lock at once.
        [Fact]
        public void ControlLocksHoldUntilEveryLockerLetsGoOrAForceUnlock()
        {
            LoadManagers();
            var controls = ControlManager.instance;
            var movement = ControlManager.ControlType.Movement;
            var camera = ControlManager.ControlType.Camera;
            var cutscene = new GameObject("Cutscene Lock").AddComponent<LockControls>();
            cutscene.controlsToLock = new[] { movement, camera };
            var menu = new GameObject("Menu");
            menu.SetActive(false);
            menu.AddComponent<DisableControlsWhileEnabled>().controlsToDisable = new[] { movement };

            cutscene.Activate();
            menu.SetActive(true);
            Assert.False(controls.IsPlayerControlEnabled(movement));
            cutscene.Unlock();
            Assert.True(controls.IsPlayerControlEnabled(camera));
            Assert.False(controls.IsPlayerControlEnabled(movement));
            menu.SetActive(false);
            Assert.True(controls.IsPlayerControlEnabled(movement));

            cutscene.Activate();
            menu.SetActive(true);
            var unlock = new GameObject("Force Unlock").AddComponent<ForceUnlockControls>();
            unlock.SetToUnLockAll();
            unlock.Activate();
            Assert.True(controls.IsPlayerControlEnabled(movement));
            Assert.True(controls.IsPlayerControlEnabled(camera));
        }

        // J10: a prompt label shows the short name that the control lookup gives the bound key; the controller scheme
        // selector wraps round its schemes, saves the choice and the keybinds follow it (the Hyper scheme drops Dash).
        [Fact]
        public void ButtonPromptsAndControllerSchemeFollowTheBindings()
        {
            LoadManagers();
            ControlLookupManager.instance.With("bindingMaps", new List<ControlBinding>
            {
                new ControlBinding(new List<string> { "E" }, "E Key") { shortName = "[E]" },
            });
            var prompt = new GameObject("Talk Prompt");
            prompt.SetActive(false);
            var label = prompt.AddComponent<DynamicButtonPromptLabel>();
            label.label = prompt.AddComponent<TextMeshProUGUI>();
            label.prefix = "Press ";
            label.buttonName = "Interact";
            label.suffix = " to talk";
            prompt.SetActive(true);
            Assert.Equal("Press [E] to talk", label.label.text);

            var selector = new GameObject("Scheme Selector");
            selector.SetActive(false);
            var schemes = selector.AddComponent<ControllerSchemeSelector>();
            schemes.schemeDisplays = new List<GameObject>();
            foreach (var name in new[] { "Default", "Shortcut", "Boomerang", "Hyper" }) schemes.schemeDisplays.Add(new GameObject(name));
            selector.SetActive(true);
            schemes.SelectPrevControllerScheme();
            Assert.True(schemes.schemeDisplays[3].activeSelf);
            Assert.False(schemes.schemeDisplays[0].activeSelf);
            Assert.Equal(3, SettingsManager.instance.GetSetting(SettingsManager.SettingType.ControllerScheme));
            InputFeed.PressControl("<Keyboard>/leftShift");
            Assert.False(KeybindsManager.instance.GetButtonDown("Dash"));
            InputFeed.ReleaseControl("<Keyboard>/leftShift");

            schemes.SelectNextControllerScheme();
            Assert.True(schemes.schemeDisplays[0].activeSelf);
            EngineLoop.RunFrames(1);
            InputFeed.PressControl("<Keyboard>/leftShift");
            Assert.True(KeybindsManager.instance.GetButtonDown("Dash"));
        }
    }
}

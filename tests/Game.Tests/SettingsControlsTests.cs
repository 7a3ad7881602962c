using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Settings pages are driven through the UI as a player would; PlayerPrefs outlive
    /// EngineLoop.Reset, which stands for a restart.
    /// </summary>
    public class SettingsControlsTests : GameTest
    {
        // A page of the pause menu's settings, reached as the player does: the pause key, then the Settings and page buttons.
        static void OpenSettingsPage(string page)
        {
            EngineLoop.RunFrames(30); // SettingsManager loads the saved settings one a frame
            // Press and release are a frame apart so the pause toggles once.
            InputFeed.Press("TogglePause");
            EngineLoop.RunFrames(1);
            InputFeed.Release("TogglePause");
            EngineLoop.RunFrames(1);
            Assert.True(UIScreen.Click("Settings"));
            Assert.True(UIScreen.Click(page));
            // Gives the page time to build before its controls are looked up.
            EngineLoop.RunFrames(3);
        }

        /// <summary>
        /// GameObject.Find returns only active objects, so a hidden control fails the test with a
        /// null reference.
        /// </summary>
        static T Shown<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }

        // J9: on the graphics page a resolution, quality, FPS cap and v-sync chosen with typed lines (a dropdown clicked, then
        // stepped by the move keys; the slider clicked, then stepped by an arrow key) are applied and saved by Apply; the next
        // run's page shows them again; Reset Defaults asks, and only its confirm puts the graphics defaults back and saves them.
        [Fact]
        public void GraphicsSettingsAreAppliedSavedRestoredAndReset()
        {
            LoadManagers();
            OpenSettingsPage("Graphics");
            // "key X up" releases the key; each dropdown is clicked open before a move key steps
            // it.
            foreach (string line in new[] { "click Resolution", "key A", "key A up", "click Quality", "key D", "key D up",
                "click FPS Cap", "key LeftArrow", "key LeftArrow up", "click VSync", "click Apply" })
                Program.Command(line);
            EngineLoop.RunFrames(30);
            // Expected results: 1600 x 900, quality 0, cap 30, and v-sync off after being clicked
            // from its default of on.
            Assert.Equal(1600, Screen.width);
            Assert.Equal(0, QualitySettings.GetQualityLevel());
            Assert.Equal(30, Application.targetFrameRate);

            EngineLoop.Reset();
            LoadManagers();
            OpenSettingsPage("Graphics");
            var resolution = Shown<Dropdown>("Resolution");
            Assert.Equal("1600 x 900", resolution.options[resolution.value].text);
            Assert.Equal(0, Shown<Dropdown>("Quality").value);
            Assert.False(Shown<Toggle>("VSync").isOn);
            // The settings are stored as attribute pairs in one PlayerPrefs string; the key names
            // must match the ones written there.
            Assert.Contains("MaxFPS=\"30\"", PlayerPrefs.GetString("Settings"));

            // Reset Defaults asks first: cancel keeps the settings and gives the selection back, confirm resets them.
            Assert.True(UIScreen.Click("Reset Defaults"));
            Assert.Equal("Reset Graphics settings to defaults?", Shown<Text>("Reset Defaults Question").text);
            Assert.True(UIScreen.Click("Cancel"));
            EngineLoop.RunFrames(30);
            Assert.Null(GameObject.Find("Reset Defaults Question"));
            // Cancel gives focus back to Reset Defaults so pad and keyboard navigation carry on
            // from there.
            Assert.Equal("Reset Defaults", UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.name);
            Assert.Contains("QualitySetting=\"0\"", PlayerPrefs.GetString("Settings"));
            Assert.True(UIScreen.Click("Reset Defaults"));
            Assert.True(UIScreen.Click("Confirm"));
            EngineLoop.RunFrames(30);
            Assert.Contains("QualitySetting=\"4\"", PlayerPrefs.GetString("Settings"));
            // The defaults are quality 4 and v-sync 1; the key is spelt as the settings string
            // spells it.
            Assert.Contains("VerticleSync=\"1\"", PlayerPrefs.GetString("Settings"));
            // The stand-in's screen and quality outlive EngineLoop.Reset: put them back for the next test.
            Screen.SetResolution(1920, 1080, true);
            QualitySettings.SetQualityLevel(2);
            QualitySettings.vSyncCount = 1;
            // -1 returns the frame rate to Unity's platform default.
            Application.targetFrameRate = -1;
        }

        // J9: the sound page's sliders show the volumes as it opens; the effects slider moved (clicked, then stepped by an
        // arrow key) and Apply save it, and the next run starts with it in the mixer; Reset Defaults for Sound puts it back to 100.
        [Fact]
        public void SoundVolumesReachTheMixerAreSavedAndReset()
        {
            LoadManagers();
            OpenSettingsPage("Sound");
            Assert.Equal(100f, Shown<Slider>("SoundEffectVolume").value);
            // Two steps of 1 each take the effects volume from 100 to 98.
            foreach (string line in new[] { "click SoundEffectVolume", "key LeftArrow", "key LeftArrow up", "key LeftArrow", "key LeftArrow up", "click Apply" })
                Program.Command(line);
            EngineLoop.RunFrames(30);
            Assert.Contains("SoundEffectVolume=\"98\"", PlayerPrefs.GetString("Settings"));

            EngineLoop.Reset();
            LoadManagers();
            // Waits for the saved settings to load before the mixer is read.
            EngineLoop.RunFrames(30);
            float sfx;
            Assert.True(SettingsManager.instance.myAudioMixer.GetFloat("volume_SFX", out sfx));
            // 98 gives -1.6 in the mixer and 100 gives 0 (below), so each step near the top is
            // worth 0.8.
            Assert.Equal(-1.6f, sfx, 3);
            OpenSettingsPage("Sound");
            Assert.Equal(98f, Shown<Slider>("SoundEffectVolume").value);
            Assert.True(UIScreen.Click("Reset Defaults"));
            Assert.True(UIScreen.Click("Confirm"));
            EngineLoop.RunFrames(30);
            Assert.Equal(100, SettingsManager.instance.GetSetting(SettingsManager.SettingType.SoundEffectVolume));
            SettingsManager.instance.myAudioMixer.GetFloat("volume_SFX", out sfx);
            Assert.Equal(0f, sfx, 3);
            Assert.Contains("SoundEffectVolume=\"100\"", PlayerPrefs.GetString("Settings"));
        }

        // J10: the keybinds page's Interact button takes the next key pressed, shows it and plays with it; the next run's page
        // and the controls page's prompt show it; a new game version's keybind check, as the page opens, puts the defaults back.
        [Fact]
        public void RebindingAKeyIsUsedSavedReloadedAndResetOnANewVersion()
        {
            LoadManagers();
            OpenSettingsPage("Keybinds");
            Assert.Equal("E", Shown<Text>("Interact Key").text);
            // The click makes Interact wait for the next key pressed.
            Assert.True(UIScreen.Click("Interact"));
            InputFeed.PressControl("<Keyboard>/g");
            EngineLoop.RunFrames(2);
            Assert.Equal("G", Shown<Text>("Interact Key").text);
            // Released and a frame run so the next press counts as a fresh down under the new
            // binding.
            InputFeed.ReleaseControl("<Keyboard>/g");
            EngineLoop.RunFrames(1);
            InputFeed.PressControl("<Keyboard>/g");
            Assert.True(KeybindsManager.instance.GetButtonDown("Interact"));
            InputFeed.ReleaseControl("<Keyboard>/g");

            EngineLoop.Reset();
            LoadManagers();
            OpenSettingsPage("Keybinds");
            Assert.Equal("G", Shown<Text>("Interact Key").text);
            Assert.True(UIScreen.Click("Back"));
            Assert.True(UIScreen.Click("Controls"));
            Assert.Equal("G", Shown<TextMeshProUGUI>("Interact").text);

            // A stored version that differs from Application.version makes the page's check treat
            // the keybinds as out of date.
            PlayerPrefs.SetString("KeybindsVersion", Application.version + "-old");
            Assert.True(UIScreen.Click("Back"));
            Assert.True(UIScreen.Click("Keybinds"));
            Assert.Equal("E", KeybindsManager.instance.GetActionText("Interact"));
            // The check removes the stored rebinds and records the current version, so it does not
            // run again.
            Assert.False(PlayerPrefs.HasKey("InputSystemKeybinds"));
            Assert.Equal(Application.version, PlayerPrefs.GetString("KeybindsVersion"));
        }

        // J10: the keybind check, as the keybinds page first opens, puts the default keys back but keeps the pad layout of the
        // controller scheme chosen on the controls page (Hyper: no Dash, ActiveScent on the right trigger), not the Default one.
        [Fact]
        public void KeybindCheckKeepsTheChosenControllerScheme()
        {
            LoadManagers();
            OpenSettingsPage("Controls");
            Program.Command("click Controller Scheme");
            Program.Command("key LeftArrow");
            Assert.Equal("Hyper", Shown<ControllerSchemeSelector>("Controller Scheme").schemeNameLabel.text);
            Assert.True(UIScreen.Click("Apply"));
            EngineLoop.RunFrames(30);
            Assert.True(UIScreen.Click("Back"));
            Assert.True(UIScreen.Click("Keybinds"));
            // The version now matches, so the check ran as the page opened.
            Assert.Equal(Application.version, PlayerPrefs.GetString("KeybindsVersion"));

            InputFeed.PressControl("<Keyboard>/leftShift");
            // Left Shift is Dash under Default; under Hyper it does nothing.
            Assert.False(KeybindsManager.instance.GetButtonDown("Dash"));
            InputFeed.ReleaseControl("<Keyboard>/leftShift");
            InputFeed.PressControl("<Gamepad>/rightTrigger");
            Assert.True(KeybindsManager.instance.GetButtonDown("ActiveScent"));
            InputFeed.ReleaseControl("<Gamepad>/rightTrigger");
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
            // Inactive before the component is added, so its OnEnable, which takes the lock, first
            // runs at SetActive(true).
            menu.SetActive(false);
            menu.AddComponent<DisableControlsWhileEnabled>().controlsToDisable = new[] { movement };

            cutscene.Activate();
            menu.SetActive(true);
            Assert.False(controls.IsPlayerControlEnabled(movement));
            // Camera was held only by the cutscene and comes back; Movement is still held by the
            // menu.
            cutscene.Unlock();
            Assert.True(controls.IsPlayerControlEnabled(camera));
            Assert.False(controls.IsPlayerControlEnabled(movement));
            // Disabling the menu releases its lock, and Movement had no other holder left.
            menu.SetActive(false);
            Assert.True(controls.IsPlayerControlEnabled(movement));

            cutscene.Activate();
            menu.SetActive(true);
            var unlock = new GameObject("Force Unlock").AddComponent<ForceUnlockControls>();
            // Chosen before Activate so the unlock covers every control, not a listed few.
            unlock.SetToUnLockAll();
            unlock.Activate();
            Assert.True(controls.IsPlayerControlEnabled(movement));
            Assert.True(controls.IsPlayerControlEnabled(camera));
        }

        // J10: on the Xbox scheme the level's controls hint and the controls page name the pad's buttons, on the keyboard the
        // bound keys; the page's controller scheme selector, moved left, wraps round to Hyper, which drops Dash and puts
        // ActiveScent on the pad's right trigger, and Apply saves it; moved right it is back at Default, with Dash.
        [Fact]
        public void ButtonPromptsAndControllerSchemeFollowTheBindings()
        {
            LevelScout();
            // Set before the level loads so its hints are built for the Xbox pad.
            InputFeed.SetControlScheme("Xbox");
            SceneManager.LoadScene(Scenes.Level);
            EngineLoop.RunFrames(5);
            Assert.Equal("Jump: A", Shown<TextMeshProUGUI>("Jump Hint").text);
            Assert.Equal("Interact: X", Shown<TextMeshProUGUI>("Interact Hint").text);
            OpenSettingsPage("Controls");
            Assert.Equal("A", Shown<TextMeshProUGUI>("Jump").text);
            Assert.Equal("X", Shown<TextMeshProUGUI>("Interact").text);
            InputFeed.SetControlScheme("Keyboard");
            // The page's labels follow a scheme change only when it is opened again, hence Back
            // and Controls.
            Assert.True(UIScreen.Click("Back"));
            Assert.True(UIScreen.Click("Controls"));
            Assert.Equal("Space", Shown<TextMeshProUGUI>("Jump").text);
            Assert.Equal("Left Shift", Shown<TextMeshProUGUI>("Dash").text);

            var schemes = Shown<ControllerSchemeSelector>("Controller Scheme");
            Program.Command("click Controller Scheme");
            Program.Command("key LeftArrow");
            Assert.Equal("Hyper", schemes.schemeNameLabel.text);
            InputFeed.PressControl("<Keyboard>/leftShift");
            Assert.False(KeybindsManager.instance.GetButtonDown("Dash"));
            InputFeed.ReleaseControl("<Keyboard>/leftShift");
            InputFeed.PressControl("<Gamepad>/rightTrigger");
            Assert.True(KeybindsManager.instance.GetButtonDown("ActiveScent"));
            InputFeed.ReleaseControl("<Gamepad>/rightTrigger");
            Assert.True(UIScreen.Click("Apply"));
            EngineLoop.RunFrames(30);
            // Hyper is saved as 3.
            Assert.Contains("ControllerScheme=\"3\"", PlayerPrefs.GetString("Settings"));

            Program.Command("click Controller Scheme");
            Program.Command("key RightArrow");
            Assert.Equal("Default", schemes.schemeNameLabel.text);
            // A frame so the Default bindings take effect before Left Shift is pressed.
            EngineLoop.RunFrames(1);
            InputFeed.PressControl("<Keyboard>/leftShift");
            Assert.True(KeybindsManager.instance.GetButtonDown("Dash"));
        }
    }
}

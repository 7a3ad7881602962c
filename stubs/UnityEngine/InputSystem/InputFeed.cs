// The InputSystem stand-in's feed (no Unity counterpart): the host and the tests press, release or move actions and controls, switch control schemes, answer rebindings and read the pad's rumble.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public static class InputFeed
    {
        static readonly Dictionary<string, float> s_Controls = new Dictionary<string, float>(StringComparer.OrdinalIgnoreCase);

        // An action ("Map/Action" or "Action") in every asset that has it; it stays at this value until fed again.
        // Each returns false when no asset has the action.
        public static bool Press(string actionName) { return Feed(actionName, new Vector2(1f, 0f)); }
        public static bool Release(string actionName) { return Feed(actionName, Vector2.zero); }
        public static bool SetValue(string actionName, float value) { return Feed(actionName, new Vector2(value, 0f)); }
        public static bool SetValue(string actionName, Vector2 value) { return Feed(actionName, value); }

        // A control by path (e.g. "<Keyboard>/space", "<Gamepad>/buttonSouth"): it answers a started rebinding first;
        // else it drives the actions bound to it, connects a gamepad for a pad path and, as PlayerInput's auto-switch does,
        // moves a PlayerInput to the control's scheme when its current scheme has no binding for it.
        public static void PressControl(string controlPath)
        {
            var rebinding = InputActionRebindingExtensions.RebindingOperation.s_Started.FirstOrDefault();
            if (rebinding != null) { rebinding.Complete(controlPath); return; }
            var device = InputControl.DeviceOf(controlPath);
            if (Gamepad.current == null && (device.Contains("Gamepad") || device.Contains("Controller"))) ConnectGamepad();
            foreach (var player in Object.FindObjectsOfType<PlayerInput>())
            {
                var scheme = SchemeFor(player, controlPath);
                if (scheme != null) player.SwitchControlScheme(scheme);
            }
            s_Controls[controlPath] = 1f;
            Refresh();
        }
        public static void ReleaseControl(string controlPath)
        {
            if (s_Controls.Remove(controlPath)) Refresh();
        }

        // Every PlayerInput moves to the scheme; those whose scheme changes fire onControlsChanged. A scheme with no
        // keyboard or mouse binding is played on a pad, which is connected first.
        public static void SetControlScheme(string scheme)
        {
            foreach (var player in Object.FindObjectsOfType<PlayerInput>())
            {
                if (!UsesKeyboard(player, scheme)) ConnectGamepad();
                player.SwitchControlScheme(scheme);
            }
        }

        public static Gamepad ConnectGamepad()
        {
            if (Gamepad.current == null) Gamepad.current = new Gamepad();
            return Gamepad.current;
        }

        // The current pad's motors as the player feels them (zero while haptics are paused): x low-frequency, y high-frequency.
        public static Vector2 MotorSpeeds
        {
            get
            {
                var pad = Gamepad.current;
                return pad == null || InputSystem.s_HapticsPaused ? Vector2.zero : new Vector2(pad.m_LowFrequency, pad.m_HighFrequency);
            }
        }

        // Forgets held controls, started rebindings, the gamepad and haptics state (between tests, after EngineLoop.Reset).
        public static void Reset()
        {
            s_Controls.Clear();
            InputActionRebindingExtensions.RebindingOperation.s_Started.Clear();
            InputControl.ResetControls();
            Gamepad.current = null;
            InputSystem.s_HapticsPaused = false;
        }

        internal static float ControlValue(string controlPath)
        {
            return !string.IsNullOrEmpty(controlPath) && s_Controls.TryGetValue(controlPath, out var v) ? v : 0f;
        }

        static bool Feed(string actionName, Vector2 value)
        {
            bool found = false;
            foreach (var asset in Assets())
            {
                var action = asset.FindAction(actionName);
                if (action == null) continue;
                action.m_Fed = value;
                found = true;
            }
            Refresh();
            return found;
        }

        static void Refresh()
        {
            foreach (var asset in Assets())
                foreach (var action in asset.AllActions().ToList()) action.Refresh();
        }

        // The assets made with ScriptableObject.CreateInstance and those held by PlayerInputs.
        static List<InputActionAsset> Assets()
        {
            var list = Object.FindObjectsOfType<InputActionAsset>().ToList();
            foreach (var player in Object.FindObjectsOfType<PlayerInput>())
                if (player.actions != null && !list.Contains(player.actions)) list.Add(player.actions);
            return list;
        }

        static bool UsesKeyboard(PlayerInput player, string scheme)
        {
            if (player.actions == null) return false;
            foreach (var map in player.actions.m_Maps)
                foreach (var b in map.m_Bindings)
                {
                    var device = InputControl.DeviceOf(b.effectivePath);
                    if (b.InGroup(scheme) && (device == "Keyboard" || device == "Mouse")) return true;
                }
            return false;
        }

        // The first group of the bindings to this control, when none of them is in the player's current scheme.
        static string SchemeFor(PlayerInput player, string controlPath)
        {
            if (player.actions == null) return null;
            string first = null;
            foreach (var map in player.actions.m_Maps)
                foreach (var b in map.m_Bindings)
                {
                    if (!string.Equals(b.effectivePath, controlPath, StringComparison.OrdinalIgnoreCase) || string.IsNullOrEmpty(b.groups)) continue;
                    if (b.InGroup(player.currentControlScheme)) return null;
                    if (first == null) first = b.groups.Split(';')[0];
                }
            return first;
        }
    }
}

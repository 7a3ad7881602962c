// Stand-in for Unity's legacy UnityEngine.Input: keys, buttons and axes read from state that the host or a test feeds in.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        RightBracket = 93,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl,
        Mouse0 = 323, Mouse1, Mouse2,
        Joystick1Button0 = 350
    }

    public static class Input
    {
        static readonly Dictionary<KeyCode, int> s_Down = new Dictionary<KeyCode, int>();
        static readonly Dictionary<KeyCode, int> s_Up = new Dictionary<KeyCode, int>();
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        static int s_AnyDownFrame = -1;

        // Feeds a key (or mouse button as Mouse0..2) going down or up; it counts as "down/up this frame" in the next frame.
        public static void SetKey(KeyCode key, bool pressed)
        {
            int next = Time.frameCount + 1;
            if (pressed) { if (!s_Down.ContainsKey(key)) { s_Down[key] = next; s_AnyDownFrame = next; } s_Up.Remove(key); }
            else if (s_Down.Remove(key)) s_Up[key] = next;
        }
        public static void SetAxis(string axisName, float value) { s_Axes[axisName] = Mathf.Clamp(value, -1f, 1f); }
        internal static void ResetInput() { s_Down.Clear(); s_Up.Clear(); s_Axes.Clear(); s_AnyDownFrame = -1; }

        public static bool GetKey(KeyCode key) { return s_Down.ContainsKey(key); }
        public static bool GetKeyDown(KeyCode key) { return s_Down.TryGetValue(key, out var f) && f == Time.frameCount; }
        public static bool GetKeyUp(KeyCode key) { return s_Up.TryGetValue(key, out var f) && f == Time.frameCount; }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool anyKey { get { return s_Down.Count > 0; } }
        public static bool anyKeyDown { get { return s_AnyDownFrame == Time.frameCount; } }
        // As Unity's default axes: Horizontal follows A/D and Left/Right, Vertical S/W and Down/Up, on top of what SetAxis fed.
        static readonly Dictionary<string, KeyCode[]> s_AxisKeys = new Dictionary<string, KeyCode[]>
        {
            { "Horizontal", new[] { KeyCode.A, KeyCode.LeftArrow, KeyCode.D, KeyCode.RightArrow } },
            { "Vertical", new[] { KeyCode.S, KeyCode.DownArrow, KeyCode.W, KeyCode.UpArrow } }
        };
        public static float GetAxis(string axisName)
        {
            s_Axes.TryGetValue(axisName, out var v);
            if (s_AxisKeys.TryGetValue(axisName, out var k))
                v += (GetKey(k[2]) || GetKey(k[3]) ? 1f : 0f) - (GetKey(k[0]) || GetKey(k[1]) ? 1f : 0f);
            return Mathf.Clamp(v, -1f, 1f);
        }
    }
}

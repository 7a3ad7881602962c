// Stand-in for Unity's UnityEngine.InputSystem.InputBinding and InputControl: a binding's path, override, groups and composite parts; a control named by its path.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.InputSystem
{
    public struct InputBinding
    {
        [Flags]
        public enum DisplayStringOptions
        {
            DontIncludeInteractions = 1
        }

        public string name { get; set; }
        public Guid id { get; set; }
        public string path { get; set; }
        public string overridePath { get; set; }
        public string groups { get; set; }
        internal string action { get; set; }
        public bool isComposite { get; set; }
        public bool isPartOfComposite { get; set; }
        public string effectivePath { get { return overridePath ?? path; } }

        // True when one of the ';'-separated groups of this binding is one of those in the given list.
        internal bool InGroup(string groupList)
        {
            if (string.IsNullOrEmpty(groupList) || string.IsNullOrEmpty(groups)) return false;
            foreach (var g in groupList.Split(';'))
                foreach (var own in groups.Split(';'))
                    if (g.Length > 0 && string.Equals(g, own, StringComparison.OrdinalIgnoreCase)) return true;
            return false;
        }

        // A binding used as a mask matches every binding that agrees with the fields it sets.
        internal bool Matches(InputBinding binding)
        {
            if (!string.IsNullOrEmpty(groups) && !binding.InGroup(groups)) return false;
            if (!string.IsNullOrEmpty(path) && !string.Equals(path, binding.path, StringComparison.OrdinalIgnoreCase)) return false;
            if (!string.IsNullOrEmpty(name) && !string.Equals(name, binding.name, StringComparison.OrdinalIgnoreCase)) return false;
            if (id != Guid.Empty && id != binding.id) return false;
            return true;
        }
    }

    public class InputControl
    {
        static readonly Dictionary<string, InputControl> s_Controls = new Dictionary<string, InputControl>(StringComparer.OrdinalIgnoreCase);

        public string path { get; private set; }
        public string displayName { get; private set; }

        internal static InputControl For(string controlPath)
        {
            if (!s_Controls.TryGetValue(controlPath, out var control))
                s_Controls[controlPath] = control = new InputControl { path = controlPath, displayName = DisplayNameOf(controlPath) };
            return control;
        }
        internal static void ResetControls() { s_Controls.Clear(); }

        // "<Keyboard>/leftShift" -> "Left Shift", "<Mouse>/delta/y" -> "Delta/Y": the path after its device, in words.
        internal static string DisplayNameOf(string controlPath)
        {
            if (string.IsNullOrEmpty(controlPath)) return "";
            var parts = controlPath.Split('/');
            if (parts.Length == 1) return controlPath;
            var sb = new StringBuilder();
            for (int p = 1; p < parts.Length; p++)
            {
                var s = parts[p].Trim('{', '}');
                if (s.Length == 0) continue;
                if (sb.Length > 0) sb.Append('/');
                for (int i = 0; i < s.Length; i++)
                {
                    char c = s[i];
                    if (i == 0) c = char.ToUpperInvariant(c);
                    else if (char.IsUpper(c) && char.IsLower(s[i - 1])) sb.Append(' ');
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        // The device part of a path: "<Gamepad>/buttonSouth" -> "Gamepad".
        internal static string DeviceOf(string controlPath)
        {
            if (string.IsNullOrEmpty(controlPath)) return "";
            var first = controlPath.Split('/')[0];
            return first.Trim('<', '>', '*');
        }
    }
}

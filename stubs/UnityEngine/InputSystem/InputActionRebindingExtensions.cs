// Stand-in for Unity's UnityEngine.InputSystem.InputActionRebindingExtensions: binding overrides, display strings and interactive rebinding completed by InputFeed.PressControl.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public static class InputActionRebindingExtensions
    {
        public sealed class RebindingOperation : IDisposable
        {
            internal static readonly List<RebindingOperation> s_Started = new List<RebindingOperation>();

            readonly InputAction m_Action;
            int m_TargetBinding;
            string m_BindingGroup;
            Action<RebindingOperation> m_OnComplete;

            internal RebindingOperation(InputAction action, int bindingIndex)
            {
                m_Action = action;
                m_TargetBinding = bindingIndex;
            }

            public RebindingOperation WithTargetBinding(int bindingIndex) { m_TargetBinding = bindingIndex; return this; }
            public RebindingOperation WithBindingGroup(string group) { m_BindingGroup = group; return this; }
            public RebindingOperation OnComplete(Action<RebindingOperation> callback) { m_OnComplete = callback; return this; }
            /// <summary>
            /// Start here only records the operation so that Complete can finish it later, whereas
            /// Unity's operation listens for device input and throws when the action is enabled,
            /// which this stub never checks.
            /// </summary>
            public RebindingOperation Start()
            {
                if (!s_Started.Contains(this)) s_Started.Add(this);
                return this;
            }
            public void Dispose() { s_Started.Remove(this); }

            // The control pressed becomes the override of the target binding (or the action's first binding in the group).
            internal void Complete(string controlPath)
            {
                s_Started.Remove(this);
                var indices = m_Action.BindingIndices();
                var map = m_Action.m_Map;
                int target = -1;
                if (m_TargetBinding >= 0 && m_TargetBinding < indices.Count) target = indices[m_TargetBinding];
                else if (m_TargetBinding < 0)
                    foreach (int i in indices)
                        if (!map.m_Bindings[i].isComposite && (m_BindingGroup == null || map.m_Bindings[i].InGroup(m_BindingGroup))) { target = i; break; }
                if (target >= 0 && map.SetOverride(target, controlPath)) map.BindingsChanged();
                m_OnComplete?.Invoke(this);
            }
        }

        public static void ApplyBindingOverride(this InputAction action, InputBinding bindingOverride)
        {
            bool changed = false;
            foreach (int i in action.BindingIndices())
                if (bindingOverride.Matches(action.m_Map.m_Bindings[i])) changed |= action.m_Map.SetOverride(i, bindingOverride.overridePath);
            if (changed) action.m_Map.BindingsChanged();
        }

        public static void ApplyBindingOverride(this InputActionMap actionMap, int bindingIndex, InputBinding bindingOverride)
        {
            // Only overridePath is copied, whereas Unity's ApplyBindingOverride also applies the
            // override's interactions and processors.
            if (actionMap.SetOverride(bindingIndex, bindingOverride.overridePath)) actionMap.BindingsChanged();
        }

        public static void RemoveAllBindingOverrides(this InputAction action)
        {
            bool changed = false;
            foreach (int i in action.BindingIndices()) changed |= action.m_Map.SetOverride(i, null);
            if (changed) action.m_Map.BindingsChanged();
        }

        // The bindings in the group (or the current control scheme) by their effective paths, joined with " | "; a composite's parts are joined with "/".
        public static string GetBindingDisplayString(this InputAction action, InputBinding.DisplayStringOptions options = default, string group = null)
        {
            // The options argument is ignored and names are built from the path text, whereas
            // Unity takes display names from the control layouts and honours options such as
            // DontIncludeInteractions.
            var all = action.m_Map.m_Bindings;
            var shown = new List<string>();
            foreach (int i in action.BindingIndices())
            {
                var b = all[i];
                if (b.isPartOfComposite) continue;
                if (b.isComposite)
                {
                    var parts = new List<string>();
                    for (int p = i + 1; p < all.Count && all[p].isPartOfComposite; p++)
                        if (Shown(action.m_Map, p, group)) parts.Add(InputControl.DisplayNameOf(all[p].effectivePath));
                    parts.RemoveAll(string.IsNullOrEmpty);
                    if (parts.Count > 0) shown.Add(string.Join("/", parts));
                }
                else if (Shown(action.m_Map, i, group) && !string.IsNullOrEmpty(b.effectivePath))
                    shown.Add(InputControl.DisplayNameOf(b.effectivePath));
            }
            return string.Join(" | ", shown);
        }

        static bool Shown(InputActionMap map, int bindingIndex, string group)
        {
            return group == null ? map.InScheme(bindingIndex) : map.m_Bindings[bindingIndex].InGroup(group);
        }

        public static RebindingOperation PerformInteractiveRebinding(this InputAction action, int bindingIndex = -1)
        {
            return new RebindingOperation(action, bindingIndex);
        }
    }
}

// Stand-in for Unity's UnityEngine.InputSystem.InputAction: a named action whose value comes from its bindings' controls and from InputFeed, firing performed as Unity does for its type.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public enum InputActionType
    {
        Value,
        Button,
        PassThrough
    }

    public sealed class InputAction
    {
        public struct CallbackContext
        {
            internal Vector2 m_Value;

            public TValue ReadValue<TValue>() where TValue : struct { return Convert<TValue>(m_Value); }
        }

        const float k_PressPoint = 0.5f;

        internal InputActionMap m_Map;
        internal InputActionType m_Type;
        internal Vector2 m_Fed;
        Vector2 m_Last;
        bool m_Enabled;

        internal InputAction(InputActionMap map, string name, InputActionType type)
        {
            m_Map = map;
            this.name = name;
            m_Type = type;
        }

        public string name { get; private set; }
        public bool enabled { get { return m_Enabled; } }
        /// <summary>
        /// Only performed exists here, unlike Unity, which also has started and canceled, so a
        /// Value action going back to zero calls no one.
        /// </summary>
        public event Action<CallbackContext> performed;

        public ReadOnlyArray<InputBinding> bindings
        {
            get
            {
                var list = new List<InputBinding>();
                foreach (int i in BindingIndices()) list.Add(m_Map.m_Bindings[i]);
                return new ReadOnlyArray<InputBinding>(list.ToArray());
            }
        }

        // The controls of the bindings in the current control scheme, in binding order.
        public ReadOnlyArray<InputControl> controls
        {
            get
            {
                var list = new List<InputControl>();
                foreach (int i in BindingIndices())
                {
                    var b = m_Map.m_Bindings[i];
                    if (b.isComposite || string.IsNullOrEmpty(b.effectivePath) || !m_Map.InScheme(i)) continue;
                    var control = InputControl.For(b.effectivePath);
                    if (!list.Contains(control)) list.Add(control);
                }
                return new ReadOnlyArray<InputControl>(list.ToArray());
            }
        }

        public TValue ReadValue<TValue>() where TValue : struct { return Convert<TValue>(m_Enabled ? Current() : Vector2.zero); }

        public void Enable()
        {
            if (m_Enabled) return;
            m_Enabled = true;
            // Taking the current value as the baseline means a control already held at Enable
            // fires nothing until it changes, whereas Unity's Value actions run an initial state
            // check and perform for it.
            m_Last = Current();
        }
        public void Disable() { m_Enabled = false; }

        internal List<int> BindingIndices()
        {
            var list = new List<int>();
            for (int i = 0; i < m_Map.m_Bindings.Count; i++)
                if (string.Equals(m_Map.m_Bindings[i].action, name, StringComparison.OrdinalIgnoreCase)) list.Add(i);
            return list;
        }

        // The strongest of the fed value and the values of the bindings in the current control scheme.
        internal Vector2 Current()
        {
            var best = m_Fed;
            var all = m_Map.m_Bindings;
            foreach (int i in BindingIndices())
            {
                var b = all[i];
                if (b.isPartOfComposite) continue;
                Vector2 v;
                if (b.isComposite)
                {
                    float pos = 0f, neg = 0f, up = 0f, down = 0f, left = 0f, right = 0f, max = 0f;
                    bool any = false;
                    for (int p = i + 1; p < all.Count && all[p].isPartOfComposite; p++)
                    {
                        if (!m_Map.InScheme(p)) continue;
                        any = true;
                        float value = InputFeed.ControlValue(all[p].effectivePath);
                        max = Math.Max(max, value);
                        switch ((all[p].name ?? "").ToLowerInvariant())
                        {
                            case "positive": pos = Math.Max(pos, value); break;
                            case "negative": neg = Math.Max(neg, value); break;
                            case "up": up = Math.Max(up, value); break;
                            case "down": down = Math.Max(down, value); break;
                            case "left": left = Math.Max(left, value); break;
                            case "right": right = Math.Max(right, value); break;
                        }
                    }
                    if (!any) continue;
                    switch ((b.path ?? "").ToLowerInvariant())
                    {
                        case "1daxis": case "axis": v = new Vector2(pos - neg, 0f); break;
                        // The vector is not normalized here, unlike Unity's default 2D vector
                        // mode, so up and right together give (1, 1) rather than about (0.707,
                        // 0.707).
                        case "2dvector": case "dpad": v = new Vector2(right - left, up - down); break;
                        default: v = new Vector2(max, 0f); break;
                    }
                }
                else
                {
                    if (!m_Map.InScheme(i)) continue;
                    v = new Vector2(InputFeed.ControlValue(b.effectivePath), 0f);
                }
                if (v.sqrMagnitude > best.sqrMagnitude) best = v;
            }
            return best;
        }

        // Called after every change fed in: Button performs when pressed past the press point, Value on any non-zero change, PassThrough on every change.
        internal void Refresh()
        {
            if (!m_Enabled) return;
            var now = Current();
            var was = m_Last;
            if (now.x == was.x && now.y == was.y) return;
            m_Last = now;
            bool fire;
            switch (m_Type)
            {
                case InputActionType.Button: fire = was.magnitude < k_PressPoint && now.magnitude >= k_PressPoint; break;
                case InputActionType.Value: fire = now.x != 0f || now.y != 0f; break;
                default: fire = true; break;
            }
            if (fire) performed?.Invoke(new CallbackContext { m_Value = now });
        }

        /// <summary>
        /// Reading a float from a two-axis action gives its x here, whereas Unity throws when the
        /// type asked for does not match the action's value type.
        /// </summary>
        static TValue Convert<TValue>(Vector2 value) where TValue : struct
        {
            if (typeof(TValue) == typeof(float)) return (TValue)(object)value.x;
            if (typeof(TValue) == typeof(Vector2)) return (TValue)(object)value;
            throw new InvalidOperationException("Cannot read value of type '" + typeof(TValue).Name + "' from an action (float and Vector2 are supported)");
        }
    }
}

// Stand-in for Unity's UnityEngine.InputSystem.PlayerInput: holds an action asset, enables its default map and reports control scheme and binding changes.
using System;

namespace UnityEngine.InputSystem
{
    public class PlayerInput : MonoBehaviour
    {
        InputActionAsset m_Actions;
        string m_CurrentControlScheme;

        public event Action<PlayerInput> onControlsChanged;

        public InputActionAsset actions
        {
            get { return m_Actions; }
            set
            {
                if (m_OnEnableCalled) DeactivateInput();
                m_Actions = value;
                m_CurrentControlScheme = null;
                if (m_OnEnableCalled) ActivateInput();
            }
        }
        // The map enabled with the component (every map when none is named).
        public string defaultActionMap { get; set; }
        // The scheme in use at first (else the first group of the asset's bindings).
        public string defaultControlScheme { get; set; }

        public string currentControlScheme
        {
            get
            {
                if (m_CurrentControlScheme == null) m_CurrentControlScheme = FirstScheme();
                return m_CurrentControlScheme;
            }
        }

        void OnEnable() { ActivateInput(); }
        void OnDisable() { DeactivateInput(); }

        void ActivateInput()
        {
            if (m_Actions == null) return;
            m_Actions.m_SchemeMask = currentControlScheme;
            var map = string.IsNullOrEmpty(defaultActionMap) ? null : m_Actions.FindActionMap(defaultActionMap);
            if (map != null) map.Enable();
            else foreach (var m in m_Actions.m_Maps) m.Enable();
        }

        void DeactivateInput()
        {
            if (m_Actions == null) return;
            foreach (var m in m_Actions.m_Maps) m.Disable();
        }

        string FirstScheme()
        {
            if (!string.IsNullOrEmpty(defaultControlScheme)) return defaultControlScheme;
            if (m_Actions != null)
                foreach (var map in m_Actions.m_Maps)
                    foreach (var b in map.m_Bindings)
                        if (!string.IsNullOrEmpty(b.groups)) return b.groups.Split(';')[0];
            return "Keyboard&Mouse";
        }

        internal void SwitchControlScheme(string scheme)
        {
            if (scheme == currentControlScheme) return;
            m_CurrentControlScheme = scheme;
            if (m_Actions != null) m_Actions.m_SchemeMask = scheme;
            ControlsChanged();
        }

        // As the InputSystem does, each listener runs on its own: one that throws is logged and the rest still run.
        internal void ControlsChanged()
        {
            if (onControlsChanged == null) return;
            foreach (Action<PlayerInput> listener in onControlsChanged.GetInvocationList())
            {
                try { listener(this); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}

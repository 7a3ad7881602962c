// Stand-in for Unity's UnityEngine.UI.Toggle: isOn fires onValueChanged when it changes; a click flips it.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Toggle : Selectable
    {
        [System.Serializable] public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleEvent m_OnValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged { get { return m_OnValueChanged; } }
        public bool isOn
        {
            get { return m_IsOn; }
            // This stub has no ToggleGroup, unlike Unity, where turning a grouped toggle on turns
            // its siblings off.
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                m_OnValueChanged.Invoke(value);
            }
        }

        internal override void Press()
        {
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }
    }
}

// Stand-in for Unity's UnityEngine.UI.Dropdown: a list of options and the chosen index, which fires onValueChanged when it changes.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable
    {
        [System.Serializable]
        public class OptionData
        {
            public string text { get; set; }
            public OptionData(string text) { this.text = text; }
        }

        [System.Serializable] public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] Text m_CaptionText;
        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] int m_Value;
        [SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();

        public DropdownEvent onValueChanged { get { return m_OnValueChanged; } }
        public List<OptionData> options { get { return m_Options; } }

        public int value
        {
            get { return m_Value; }
            set
            {
                int v = Mathf.Clamp(value, 0, Mathf.Max(0, m_Options.Count - 1));
                if (m_Value == v) return;
                m_Value = v;
                RefreshShownValue();
                m_OnValueChanged.Invoke(v);
            }
        }

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

        public void AddOptions(List<OptionData> options)
        {
            m_Options.AddRange(options);
            RefreshShownValue();
        }

        // Shows the chosen option's text in the caption.
        public void RefreshShownValue()
        {
            if (m_CaptionText != null)
                m_CaptionText.text = m_Value >= 0 && m_Value < m_Options.Count ? m_Options[m_Value].text ?? "" : "";
        }
    }
}

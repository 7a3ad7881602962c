// Stand-in for Unity's UnityEngine.UI.InputField: its text, which fires onValueChanged when it changes.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [System.Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] string m_Text = "";
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } }
        public string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? "";
                if (m_Text == v) return;
                m_Text = v;
                m_OnValueChanged.Invoke(v);
            }
        }
    }
}

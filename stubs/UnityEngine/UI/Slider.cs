// Stand-in for Unity's UnityEngine.UI.Slider and Scrollbar: values kept in range that fire onValueChanged when they change; a
// left or right move steps the selected slider.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [System.Serializable] public class SliderEvent : UnityEvent<float> { }

        [SerializeField] float m_MinValue = 0f;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] bool m_WholeNumbers;
        [SerializeField] float m_Value;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged { get { return m_OnValueChanged; } }
        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp(value, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
                if (m_WholeNumbers) v = (float)System.Math.Round(v);
                if (m_Value == v) return;
                m_Value = v;
                m_OnValueChanged.Invoke(v);
            }
        }

        public float normalizedValue
        {
            get { return m_MinValue == m_MaxValue ? 0f : Mathf.InverseLerp(m_MinValue, m_MaxValue, m_Value); }
            set { this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value); }
        }

        // A left-to-right slider: left and right step it (one whole number, or a tenth of its range), up and down navigate.
        public override void OnMove(AxisEventData eventData)
        {
            // This stub steps the value even when the slider is not interactable, whereas Unity's
            // Slider passes the move to the base navigation when it is inactive or not
            // interactable.
            float step = m_WholeNumbers ? 1f : (m_MaxValue - m_MinValue) * 0.1f;
            if (eventData.moveDir == MoveDirection.Left) value -= step;
            else if (eventData.moveDir == MoveDirection.Right) value += step;
            else base.OnMove(eventData);
        }
    }

    public class Scrollbar : Selectable
    {
        [System.Serializable] public class ScrollEvent : UnityEvent<float> { }

        [SerializeField] float m_Value;
        [SerializeField] float m_Size = 0.2f;
        [SerializeField] ScrollEvent m_OnValueChanged = new ScrollEvent();

        public ScrollEvent onValueChanged { get { return m_OnValueChanged; } }
        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp01(value);
                if (m_Value == v) return;
                m_Value = v;
                m_OnValueChanged.Invoke(v);
            }
        }
        public float size { get { return m_Size; } set { m_Size = Mathf.Clamp01(value); } }
    }
}

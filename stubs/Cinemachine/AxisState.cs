// Stand-in for Cinemachine's AxisState: an input-driven axis value with speed, range and wrap.
using System;
using UnityEngine;

namespace Cinemachine
{
    [Serializable]
    public struct AxisState
    {
        public float Value;
        public float m_MaxSpeed;
        public float m_InputAxisValue;
        public float m_MinValue;
        public float m_MaxValue;
        public bool m_Wrap;

        [Serializable]
        public struct Recentering
        {
            public bool m_enabled;
        }

        // One camera update: the input moves the value at up to m_MaxSpeed per second, then the range applies.
        internal void Advance(float deltaTime)
        {
            Value += m_InputAxisValue * m_MaxSpeed * deltaTime;
            if (m_MaxValue <= m_MinValue) return;
            if (m_Wrap)
            {
                if (Value < m_MinValue || Value > m_MaxValue) Value = m_MinValue + Mathf.Repeat(Value - m_MinValue, m_MaxValue - m_MinValue);
            }
            else
            {
                Value = Mathf.Clamp(Value, m_MinValue, m_MaxValue);
            }
        }
    }
}

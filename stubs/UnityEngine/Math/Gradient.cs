// Stand-in for Unity's UnityEngine.Gradient (colour and alpha keys blended linearly).
using System;

namespace UnityEngine
{
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    public class Gradient
    {
        private GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        private GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientColorKey[] colorKeys
        {
            get { return (GradientColorKey[])m_ColorKeys.Clone(); }
            set
            {
                m_ColorKeys = (GradientColorKey[])value.Clone();
                Array.Sort(m_ColorKeys, (a, b) => a.time.CompareTo(b.time));
            }
        }

        public GradientAlphaKey[] alphaKeys
        {
            get { return (GradientAlphaKey[])m_AlphaKeys.Clone(); }
            set
            {
                m_AlphaKeys = (GradientAlphaKey[])value.Clone();
                Array.Sort(m_AlphaKeys, (a, b) => a.time.CompareTo(b.time));
            }
        }

        /// <summary>
        /// Keys are always blended linearly here, whereas Unity's Gradient also has a mode whose
        /// Fixed setting steps to the next key's colour instead. Unity allows at most eight colour
        /// keys and eight alpha keys, which the setters here do not enforce.
        /// </summary>
        public Color Evaluate(float time)
        {
            Color result = Color.white;
            int n = m_ColorKeys.Length;
            if (n > 0)
            {
                int i = 0;
                while (i < n && m_ColorKeys[i].time < time)
                {
                    i++;
                }
                if (i == 0)
                {
                    result = m_ColorKeys[0].color;
                }
                else if (i == n)
                {
                    result = m_ColorKeys[n - 1].color;
                }
                else
                {
                    GradientColorKey k0 = m_ColorKeys[i - 1];
                    GradientColorKey k1 = m_ColorKeys[i];
                    result = Color.Lerp(k0.color, k1.color, (time - k0.time) / (k1.time - k0.time));
                }
            }
            n = m_AlphaKeys.Length;
            if (n > 0)
            {
                int i = 0;
                while (i < n && m_AlphaKeys[i].time < time)
                {
                    i++;
                }
                if (i == 0)
                {
                    result.a = m_AlphaKeys[0].alpha;
                }
                else if (i == n)
                {
                    result.a = m_AlphaKeys[n - 1].alpha;
                }
                else
                {
                    GradientAlphaKey k0 = m_AlphaKeys[i - 1];
                    GradientAlphaKey k1 = m_AlphaKeys[i];
                    result.a = Mathf.Lerp(k0.alpha, k1.alpha, (time - k0.time) / (k1.time - k0.time));
                }
            }
            else
            {
                result.a = 1f;
            }
            return result;
        }
    }
}

// Stand-in for TextMesh Pro's TMPro.TMP_Text and TextMeshProUGUI: they keep their text, style, colour and sprite asset; nothing draws.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    [Flags]
    public enum FontStyles { Normal = 0, Italic = 2, Strikethrough = 64 }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] string m_text = "";
        [SerializeField] FontStyles m_fontStyle = FontStyles.Normal;
        [SerializeField] TMP_SpriteAsset m_spriteAsset;

        public virtual string text { get { return m_text; } set { m_text = value ?? ""; } }
        public FontStyles fontStyle { get { return m_fontStyle; } set { m_fontStyle = value; } }
        public TMP_SpriteAsset spriteAsset { get { return m_spriteAsset; } set { m_spriteAsset = value; } }

        public void SetText(string sourceText) { text = sourceText; }
    }

    public class TextMeshProUGUI : TMP_Text { }
}

// Stand-in for TextMesh Pro's TMPro.TMP_SpriteAsset: named sprite characters that point into a table of sprite glyphs.
using System.Collections.Generic;
using UnityEngine;

namespace TMPro
{
    public class TMP_SpriteGlyph
    {
        public Sprite sprite;
    }

    public class TMP_SpriteCharacter
    {
        public string name { get; set; }
        public uint glyphIndex { get; set; }
    }

    public class TMP_SpriteAsset : ScriptableObject
    {
        [SerializeField] List<TMP_SpriteCharacter> m_SpriteCharacterTable = new List<TMP_SpriteCharacter>();
        [SerializeField] List<TMP_SpriteGlyph> m_SpriteGlyphTable = new List<TMP_SpriteGlyph>();

        public List<TMP_SpriteCharacter> spriteCharacterTable { get { return m_SpriteCharacterTable; } }
        public List<TMP_SpriteGlyph> spriteGlyphTable { get { return m_SpriteGlyphTable; } }

        // Index of the sprite character with this name, or -1.
        public int GetSpriteIndexFromName(string name)
        {
            for (int i = 0; i < m_SpriteCharacterTable.Count; i++)
                if (m_SpriteCharacterTable[i].name == name) return i;
            return -1;
        }
    }
}

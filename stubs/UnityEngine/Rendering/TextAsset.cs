// Stand-in for Unity's UnityEngine.TextAsset: a named asset holding its text.
namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly string m_Text;

        public TextAsset(string text) { m_Text = text; }

        public string text { get { return m_Text; } }
    }
}

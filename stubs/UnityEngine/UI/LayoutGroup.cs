// Stand-in for Unity's UnityEngine.UI layout groups and UnityEngine.RectOffset: they keep their settings; nothing is laid out.
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [System.Serializable]
    public class RectOffset
    {
        public int left { get; set; }
    }
}

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] RectOffset m_Padding = new RectOffset();

        public RectOffset padding { get { return m_Padding; } }
    }

    public class HorizontalLayoutGroup : LayoutGroup { }

    public class GridLayoutGroup : LayoutGroup { }
}

// Stand-in for Unity's UnityEngine.UI.ScrollRect: its content and scrollbar references.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [SerializeField] RectTransform m_Content;
        [SerializeField] Scrollbar m_VerticalScrollbar;

        public RectTransform content { get { return m_Content; } }
        public Scrollbar verticalScrollbar { get { return m_VerticalScrollbar; } }
    }
}

// Stand-in for Unity's UnityEngine.RectTransform: a Transform with a size; anchors and pivot sit at the centre.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }

        [SerializeField] Vector2 m_SizeDelta = new Vector2(100f, 100f);

        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
        public Rect rect { get { return new Rect(-0.5f * m_SizeDelta.x, -0.5f * m_SizeDelta.y, m_SizeDelta.x, m_SizeDelta.y); } }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal) m_SizeDelta.x = size;
            else m_SizeDelta.y = size;
        }

        // Gives a GameObject a RectTransform in place of its plain Transform, keeping its place in the hierarchy.
        internal static RectTransform Ensure(GameObject go)
        {
            var old = go.transform;
            if (old is RectTransform existing) return existing;
            var rt = go.m_Components.Find(c => c is RectTransform) as RectTransform;
            if (rt != null) go.m_Components.Remove(rt);
            else rt = new RectTransform { m_GameObject = go };
            rt.m_Parent = old.m_Parent;
            rt.m_Children = old.m_Children;
            rt.localPosition = old.localPosition;
            rt.localRotation = old.localRotation;
            rt.localScale = old.localScale;
            foreach (var child in rt.m_Children) child.m_Parent = rt;
            if (rt.m_Parent != null) rt.m_Parent.m_Children[rt.m_Parent.m_Children.IndexOf(old)] = rt;
            old.m_Children = new List<Transform>();
            old.m_Parent = null;
            go.m_Components[0] = rt;
            return rt;
        }
    }
}

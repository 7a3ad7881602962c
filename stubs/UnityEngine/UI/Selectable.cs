// Stand-in for Unity's UnityEngine.UI.Selectable, Navigation and Button: interactable state, selection through the EventSystem, navigation by position, clicks.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct Navigation
    {
        public Selectable selectOnUp { get; set; }
        public static Navigation defaultNavigation { get { return new Navigation(); } }
    }

    public class Selectable : UIBehaviour, IMoveHandler
    {
        [SerializeField] bool m_Interactable = true;
        [SerializeField] Navigation m_Navigation;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public Navigation navigation { get { return m_Navigation; } set { m_Navigation = value; } }

        // Interactable when itself and every CanvasGroup above it allow interaction.
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            // Every enabled CanvasGroup up the hierarchy counts here, whereas Unity stops looking
            // further up after a group that has ignoreParentGroups set.
            foreach (var group in GetComponentsInParent<CanvasGroup>())
                if (group.enabled && !group.interactable) return false;
            return true;
        }

        public virtual void Select()
        {
            var es = EventSystem.current;
            if (es != null) es.SetSelectedGameObject(gameObject);
        }

        /// <summary>
        /// A set selectOnUp is used whatever else is configured, since this Navigation has no mode,
        /// while Unity uses selectOnUp only in Explicit navigation mode.
        /// </summary>
        public Selectable FindSelectableOnUp() { return m_Navigation.selectOnUp != null ? m_Navigation.selectOnUp : FindSelectable(Vector3.up); }
        public Selectable FindSelectableOnDown() { return FindSelectable(Vector3.down); }

        // The nearest interactable Selectable lying in the given direction (in this object's rotated frame).
        Selectable FindSelectable(Vector3 localDir)
        {
            Vector3 dir = transform.rotation * localDir;
            Vector3 origin = transform.position;
            Selectable best = null;
            float bestScore = 0f;
            foreach (var s in FindObjectsOfType<Selectable>())
            {
                if (s == this || !s.IsActive() || !s.IsInteractable()) continue;
                Vector3 offset = s.transform.position - origin;
                float along = Vector3.Dot(dir, offset);
                if (along <= 0f) continue;
                float score = along / offset.sqrMagnitude;
                if (score > bestScore) { bestScore = score; best = s; }
            }
            return best;
        }

        public virtual void OnMove(AxisEventData eventData)
        {
            Selectable next = null;
            switch (eventData.moveDir)
            {
                case MoveDirection.Up: next = FindSelectableOnUp(); break;
                case MoveDirection.Down: next = FindSelectableOnDown(); break;
                case MoveDirection.Left: next = FindSelectable(-Vector3.right); break;
                case MoveDirection.Right: next = FindSelectable(Vector3.right); break;
            }
            if (next != null && next.IsActive()) next.Select();
        }

        // What a click or a submit on this object does (Button and Toggle answer it).
        internal virtual void Press() { }
    }

    public class Button : Selectable
    {
        [System.Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } }

        internal override void Press()
        {
            if (IsActive() && IsInteractable()) m_OnClick.Invoke();
        }
    }
}

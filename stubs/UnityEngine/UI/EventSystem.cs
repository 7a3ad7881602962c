// Stand-in for Unity's UnityEngine.EventSystems: the EventSystem that tracks the selected object, event data and handler interfaces.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public enum MoveDirection { Left = 0, Up = 1, Right = 2, Down = 3, None = 4 }

    public interface IEventSystemHandler { }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IMoveHandler : IEventSystemHandler { void OnMove(AxisEventData eventData); }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is dropped in this stub, while Unity's BaseEventData keeps it
        /// and exposes state such as selectedObject.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public class AxisEventData : BaseEventData
    {
        public AxisEventData(EventSystem eventSystem) : base(eventSystem) { }
        public MoveDirection moveDir { get; set; }
        public override string ToString() { return "MoveDirection: " + moveDir; }
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { if (!(this is EventSystem)) RectTransform.Ensure(gameObject); }
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
        internal bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_Systems = new List<EventSystem>();
        GameObject m_CurrentSelected;
        bool m_Selecting;

        [SerializeField] GameObject m_FirstSelected;
        [SerializeField] bool m_SendNavigationEvents = true;

        public static EventSystem current
        {
            get
            {
                s_Systems.RemoveAll(s => s == null || !s.isActiveAndEnabled);
                return s_Systems.Count > 0 ? s_Systems[0] : null;
            }
        }
        public GameObject currentSelectedGameObject { get { return m_CurrentSelected; } }
        public bool sendNavigationEvents { get { return m_SendNavigationEvents; } set { m_SendNavigationEvents = value; } }

        protected override void OnEnable() { s_Systems.Add(this); }
        protected override void OnDisable() { s_Systems.Remove(this); }
        void Start() { if (m_FirstSelected != null && m_CurrentSelected == null) SetSelectedGameObject(m_FirstSelected); }

        public void SetSelectedGameObject(GameObject selected)
        {
            if (m_Selecting)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }
            if (selected == m_CurrentSelected) return;
            m_Selecting = true;
            var data = new BaseEventData(this);
            if (m_CurrentSelected != null)
                foreach (var h in Handlers<IDeselectHandler>(m_CurrentSelected)) h.OnDeselect(data);
            m_CurrentSelected = selected;
            if (selected != null)
                foreach (var h in Handlers<ISelectHandler>(selected)) h.OnSelect(data);
            m_Selecting = false;
        }

        // The components of an object that take an event, as Unity's ExecuteEvents finds them: active and enabled ones.
        internal static IEnumerable<T> Handlers<T>(GameObject go) where T : IEventSystemHandler
        {
            foreach (var h in go.GetComponents<T>())
                if (!(h is Behaviour b) || b.isActiveAndEnabled) yield return h;
        }
    }
}

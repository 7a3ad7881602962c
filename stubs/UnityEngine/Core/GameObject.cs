// Stand-in for Unity's UnityEngine.GameObject: components, active state, tags, layers, scene membership and messages.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_ActiveInHierarchy;
        internal Scene m_Scene;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            var t = new Transform();
            t.m_GameObject = this;
            m_Components.Add(t);
            m_Scene = SceneManager.CreationScene;
            EngineLoop.Register(this, false);
            RefreshActive(false);
            foreach (var type in components) AddComponent(type);
        }

        internal Object CloneShallow() { var copy = (GameObject)MemberwiseClone(); copy.ResetIdentity(); copy.m_ActiveInHierarchy = false; return copy; }

        public Transform transform { get { return (Transform)m_Components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy { get { return m_ActiveInHierarchy && !m_Destroyed; } }
        int m_Layer;
        // As Unity: a layer outside 0..31 is refused with an error, and the object keeps its layer.
        public int layer
        {
            get { return m_Layer; }
            set { if (value < 0 || value > 31) Debug.LogError("A game object can only be in one layer. The layer needs to be in the range [0...31]"); else m_Layer = value; }
        }
        /// <summary>
        /// Any string is accepted as a tag here, while Unity throws a UnityException for a tag that
        /// is not defined in its tag manager, and its CompareTag logs an error for one.
        /// </summary>
        public string tag { get { return m_Tag; } set { m_Tag = value; } }
        public Scene scene { get { return transform.root.gameObject.m_Scene; } }
        public bool CompareTag(string tag) { return m_Tag == tag; }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            RefreshActive(true);
        }

        // As Unity: the whole subtree counts as active (or inactive) before any of its Awake/OnEnable (OnDisable) calls.
        internal void RefreshActive(bool sendMessages)
        {
            var changed = new List<GameObject>();
            RefreshActive(changed);
            if (!sendMessages) return;
            foreach (var go in changed)
            {
                foreach (var c in go.m_Components.ToArray())
                    if (c is Behaviour b) b.ActiveChanged(go.m_ActiveInHierarchy);
                if (!go.m_ActiveInHierarchy) EngineLoop.StopCoroutinesOf(go);
            }
        }

        void RefreshActive(List<GameObject> changed)
        {
            var parent = transform.parent;
            bool now = m_ActiveSelf && !m_Destroyed && (parent == null ? m_Scene.IsLoadedOrPending : parent.gameObject.m_ActiveInHierarchy);
            if (now != m_ActiveInHierarchy)
            {
                m_ActiveInHierarchy = now;
                changed.Add(this);
            }
            foreach (var child in transform.m_Children.ToArray()) child.gameObject.RefreshActive(changed);
        }

        internal void MoveToScene(Scene s)
        {
            m_Scene = s;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        /// <summary>
        /// DisallowMultipleComponent is not checked here, and a second Transform is not refused:
        /// another instance is added. Unity logs an error in those cases and returns null.
        /// </summary>
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform)) return RectTransform.Ensure(this);
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (rt != null && GetComponent(rt) == null && !rt.IsAbstract) AddComponent(rt);
            var c = (Component)Activator.CreateInstance(type, true);
            SerializedFields.FillDefaults(c, 0);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (c is Behaviour b && m_ActiveInHierarchy) b.ActiveChanged(true);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) { return m_Components.FirstOrDefault(c => c && type.IsInstanceOfType(c)); }
        public Component GetComponent(string type) { return m_Components.FirstOrDefault(c => c && c.GetType().Name == type); }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null && !(component is Object o && !o); }
        public T[] GetComponents<T>() { return m_Components.Where(c => c && c is T).Cast<T>().ToArray(); }
        public Component[] GetComponents(Type type) { return m_Components.Where(c => c && type.IsInstanceOfType(c)).ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
        public Component GetComponentInChildren(Type type, bool includeInactive) { return AllInChildren(type, includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return AllInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return AllInChildren(type, includeInactive).ToArray(); }
        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
        /// <summary>
        /// Every ancestor is searched, active or not, while Unity skips inactive ancestors by
        /// default.
        /// </summary>
        public Component GetComponentInParent(Type type) { return AllInParents(type).FirstOrDefault(); }
        /// <summary>
        /// includeInactive is ignored here, so inactive ancestors are always searched.
        /// </summary>
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return AllInParents(typeof(T)).Cast<T>().ToArray(); }

        internal IEnumerable<Component> AllInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            foreach (var c in m_Components) if (c && type.IsInstanceOfType(c)) yield return c;
            foreach (var child in transform.m_Children.ToArray())
                foreach (var c in child.gameObject.AllInChildren(type, includeInactive)) yield return c;
        }
        IEnumerable<Component> AllInParents(Type type)
        {
            for (var t = transform; t != null; t = t.parent)
                foreach (var c in t.gameObject.m_Components) if (c && type.IsInstanceOfType(c)) yield return c;
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (var c in m_Components.ToArray())
                if (c is MonoBehaviour mb && mb) received |= EngineLoop.Message(mb, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            if (!activeInHierarchy) return;
            SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
            foreach (var child in transform.m_Children.ToArray()) child.gameObject.BroadcastMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                var parts = name.Trim('/').Split('/');
                foreach (var go in EngineLoop.AllGameObjects)
                    if (go.activeInHierarchy && go.transform.parent == null && go.name == parts[0])
                    {
                        var t = go.transform.Find(string.Join("/", parts.Skip(1)));
                        if (parts.Length == 1) return go;
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            return EngineLoop.AllGameObjects.FirstOrDefault(go => go && go.activeInHierarchy && go.name == name);
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        /// <summary>
        /// A tag that is not defined finds nothing here, while Unity throws a UnityException for
        /// it.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) { return EngineLoop.AllGameObjects.FirstOrDefault(go => go && go.activeInHierarchy && go.CompareTag(tag)); }
        public static GameObject[] FindGameObjectsWithTag(string tag) { return EngineLoop.AllGameObjects.Where(go => go && go.activeInHierarchy && go.CompareTag(tag)).ToArray(); }
    }
}

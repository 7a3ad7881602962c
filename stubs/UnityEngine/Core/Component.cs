// Stand-in for Unity's UnityEngine.Component, Behaviour and MonoBehaviour: the life cycle, coroutines and Invoke run by EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject?.transform; } }
        public override string name { get { return m_GameObject != null ? m_GameObject.name : base.name; } set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; } }
        public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
        public bool CompareTag(string tag) { return m_GameObject.CompareTag(tag); }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
        public Component GetComponent(string type) { return m_GameObject.GetComponent(type); }
        public bool TryGetComponent<T>(out T component) { return m_GameObject.TryGetComponent(out component); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
        public Component[] GetComponents(Type type) { return m_GameObject.GetComponents(type); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
        public Component GetComponentInChildren(Type type) { return m_GameObject.GetComponentInChildren(type); }
        public Component GetComponentInChildren(Type type, bool includeInactive) { return m_GameObject.GetComponentInChildren(type, includeInactive); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return m_GameObject.GetComponentsInParent<T>(includeInactive); }

        public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { m_GameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessage(methodName, value, options); }
        public void BroadcastMessage(string methodName) { m_GameObject.BroadcastMessage(methodName); }
        public void BroadcastMessage(string methodName, object parameter) { m_GameObject.BroadcastMessage(methodName, parameter); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { m_GameObject.BroadcastMessage(methodName, options); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { m_GameObject.BroadcastMessage(methodName, parameter, options); }

        internal override Object CloneInternal(Transform parent, Dictionary<object, object> map)
        {
            var copy = (Component)base.CloneInternal(parent, map);
            if (copy is Behaviour b) b.ResetLifeCycle();
            return copy;
        }
    }

    public class Behaviour : Component
    {
        bool m_Enabled = true;
        internal bool m_Awoken, m_Started, m_OnEnableCalled;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (m_GameObject == null || !m_GameObject.activeInHierarchy || !m_Awoken) return;
                if (value) { m_OnEnableCalled = true; EngineLoop.Message(this, "OnEnable"); }
                else if (m_OnEnableCalled) { m_OnEnableCalled = false; EngineLoop.Message(this, "OnDisable"); }
            }
        }
        public bool isActiveAndEnabled { get { return m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy; } }

        internal void ResetLifeCycle() { m_Awoken = m_Started = m_OnEnableCalled = false; }

        internal void ActiveChanged(bool active)
        {
            if (active)
            {
                if (!m_Awoken) { m_Awoken = true; EngineLoop.Message(this, "Awake"); }
                if (m_Enabled && !m_OnEnableCalled && m_GameObject.activeInHierarchy && !m_Destroyed) { m_OnEnableCalled = true; EngineLoop.Message(this, "OnEnable"); }
            }
            else if (m_OnEnableCalled)
            {
                m_OnEnableCalled = false;
                EngineLoop.Message(this, "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public bool useGUILayout { get; set; }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return EngineLoop.StartCoroutine(this, routine, null);
        }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        /// <summary>
        /// The method runs before the active check, and on an inactive object this stub then
        /// returns null with no error logged; Unity logs the inactive-object error for the string
        /// overloads too.
        /// </summary>
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = EngineLoop.FindMethod(GetType(), methodName, value == null ? 0 : 1);
            var routine = (IEnumerator)m.Invoke(this, value == null ? null : new[] { value });
            if (!gameObject.activeInHierarchy) return null;
            return EngineLoop.StartCoroutine(this, routine, methodName);
        }
        public void StopCoroutine(IEnumerator routine) { EngineLoop.StopCoroutine(this, c => c.Root == routine); }
        public void StopCoroutine(Coroutine routine) { if (routine != null) EngineLoop.StopCoroutine(this, c => c == routine); }
        public void StopCoroutine(string methodName) { EngineLoop.StopCoroutine(this, c => c.MethodName == methodName); }
        public void StopAllCoroutines() { EngineLoop.StopCoroutine(this, c => true); }

        public void Invoke(string methodName, float time) { EngineLoop.AddInvoke(this, methodName, time, -1f); }
        /// <summary>
        /// The repeat rate is not checked here and goes to EngineLoop as given; Unity throws when
        /// the rate is not above a small positive minimum.
        /// </summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineLoop.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { EngineLoop.CancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { EngineLoop.CancelInvoke(this, methodName); }
        public bool IsInvoking() { return EngineLoop.IsInvoking(this, null); }
        public bool IsInvoking(string methodName) { return EngineLoop.IsInvoking(this, methodName); }

        public static void print(object message) { Debug.Log(message); }
    }
}

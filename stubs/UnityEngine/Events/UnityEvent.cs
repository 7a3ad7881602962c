// Stand-in for Unity's UnityEngine.Events: delegates and events with listeners that Invoke calls in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    // A call set in the inspector: serialized with its object, so a copy made by Instantiate calls the copy's own target.
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
    }

    public abstract class UnityEventBase
    {
        readonly List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        public int GetPersistentEventCount() { return m_PersistentCalls.Count; }

        // For the host's scene and prefab builders: what the inspector sets.
        protected void AddPersistent(Delegate call)
        {
            m_PersistentCalls.Add(new PersistentCall { target = (Object)call.Target, methodName = call.Method.Name });
        }

        protected void InvokePersistent()
        {
            foreach (var call in m_PersistentCalls.ToArray())
                if (call.target != null) call.target.GetType().GetMethod(call.methodName, Type.EmptyTypes).Invoke(call.target, null);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> m_Listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { m_Listeners.Add(call); }
        public void AddPersistentListener(UnityAction call) { AddPersistent(call); }
        public void RemoveListener(UnityAction call) { m_Listeners.Remove(call); }
        public void RemoveAllListeners() { m_Listeners.Clear(); }
        public void Invoke() { InvokePersistent(); foreach (var l in m_Listeners.ToArray()) l(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> m_Listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { m_Listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { m_Listeners.Remove(call); }
        public void RemoveAllListeners() { m_Listeners.Clear(); }
        public void Invoke(T0 arg0) { foreach (var l in m_Listeners.ToArray()) l(arg0); }
    }
}

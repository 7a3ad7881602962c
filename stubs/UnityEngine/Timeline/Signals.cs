// Stand-in for Unity Timeline's SignalAsset and SignalReceiver: a receiver maps each signal to the UnityEvent it reacts with.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Timeline
{
    public class SignalAsset : ScriptableObject
    {
    }

    public class SignalReceiver : MonoBehaviour
    {
        [SerializeField] List<SignalAsset> m_Signals = new List<SignalAsset>();
        [SerializeField] List<UnityEvent> m_Events = new List<UnityEvent>();

        public UnityEvent GetReaction(SignalAsset key)
        {
            int i = m_Signals.IndexOf(key);
            return i >= 0 && i < m_Events.Count ? m_Events[i] : null;
        }
    }
}

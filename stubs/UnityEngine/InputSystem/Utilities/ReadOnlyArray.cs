// Stand-in for Unity's UnityEngine.InputSystem.Utilities.ReadOnlyArray: a read-only view of the actions', maps' and bindings' lists.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.InputSystem.Utilities
{
    public struct ReadOnlyArray<TValue> : IReadOnlyList<TValue>
    {
        readonly TValue[] m_Array;

        public ReadOnlyArray(TValue[] array) { m_Array = array; }

        public int Count { get { return m_Array?.Length ?? 0; } }
        public TValue this[int index]
        {
            get
            {
                if (index < 0 || index >= Count) throw new ArgumentOutOfRangeException(nameof(index));
                return m_Array[index];
            }
        }

        public int IndexOf(Predicate<TValue> predicate)
        {
            for (int i = 0; i < Count; i++) if (predicate(m_Array[i])) return i;
            return -1;
        }

        public IEnumerator<TValue> GetEnumerator() { return ((IEnumerable<TValue>)(m_Array ?? new TValue[0])).GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}

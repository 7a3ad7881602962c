// Stand-in for CMSimpleJSON's missing node: counts as null; writing through it creates the object/array in its parent.
using System.Collections.Generic;
using System.Text;

namespace CMSimpleJSON
{
    internal class JSONLazyCreator : JSONNode
    {
        private readonly JSONNode m_Parent;
        private readonly string m_Key;
        private JSONNode m_Created;

        internal bool IsCreated
        {
            get { return m_Created != null; }
        }

        public JSONLazyCreator(JSONNode aParent, string aKey)
        {
            m_Parent = aParent;
            m_Key = aKey;
        }

        private T Create<T>() where T : JSONNode, new()
        {
            if (m_Created == null)
            {
                m_Created = new T();
                if (m_Key == null)
                {
                    m_Parent.Add(m_Created);
                }
                else
                {
                    m_Parent.Add(m_Key, m_Created);
                }
            }
            return (T)m_Created;
        }

        public override JSONNode this[string aKey]
        {
            get { return m_Created != null ? m_Created[aKey] : new JSONLazyCreator(this, aKey); }
            set { Create<JSONClass>()[aKey] = value; }
        }

        public override JSONNode this[int aIndex]
        {
            get { return m_Created != null ? m_Created[aIndex] : new JSONLazyCreator(this, null); }
            set { Create<JSONArray>()[aIndex] = value; }
        }

        public override IEnumerable<JSONNode> Childs
        {
            get { return m_Created != null ? m_Created.Childs : base.Childs; }
        }

        internal override void Add(string aKey, JSONNode aItem)
        {
            Create<JSONClass>().Add(aKey, aItem);
        }

        internal override void Add(JSONNode aItem)
        {
            Create<JSONArray>().Add(aItem);
        }

        internal override IEnumerable<bool> Write(StringBuilder sb)
        {
            return m_Created != null ? m_Created.Write(sb) : new bool[0];
        }
    }
}

// Stand-in for CMSimpleJSON's JSONArray (a JSON array; writing past its end appends).
using System.Collections.Generic;
using System.Text;

namespace CMSimpleJSON
{
    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> m_List = new List<JSONNode>();

        public override JSONNode this[int aIndex]
        {
            get
            {
                if (aIndex < 0 || aIndex >= m_List.Count)
                {
                    return new JSONLazyCreator(this, null);
                }
                return m_List[aIndex];
            }
            set
            {
                if (aIndex < 0 || aIndex >= m_List.Count)
                {
                    Add(value);
                }
                else
                {
                    m_List[aIndex] = value ?? new JSONData(null);
                }
            }
        }

        public override IEnumerable<JSONNode> Childs
        {
            get { return m_List; }
        }

        internal override void Add(string aKey, JSONNode aItem)
        {
            Add(aItem);
        }

        internal override void Add(JSONNode aItem)
        {
            m_List.Add(aItem ?? new JSONData(null));
        }

        internal override IEnumerable<bool> Write(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < m_List.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(',');
                }
                foreach (bool step in m_List[i].Write(sb))
                {
                    yield return step;
                }
            }
            sb.Append(']');
        }
    }
}

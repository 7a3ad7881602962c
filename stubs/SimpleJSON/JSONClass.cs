// Stand-in for CMSimpleJSON's JSONClass (a JSON object keeping its keys in insertion order; ASYNCSave prints it over frames).
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace CMSimpleJSON
{
    public class JSONClass : JSONNode
    {
        private readonly OrderedDictionary<string, JSONNode> m_Dict = new OrderedDictionary<string, JSONNode>();

        public StringBuilder asyncStringBuilder;

        public override JSONNode this[string aKey]
        {
            get
            {
                JSONNode node;
                return m_Dict.TryGetValue(aKey, out node) ? node : new JSONLazyCreator(this, aKey);
            }
            set { Add(aKey, value); }
        }

        public override IEnumerable<JSONNode> Childs
        {
            get { return m_Dict.Values; }
        }

        internal override void Add(string aKey, JSONNode aItem)
        {
            m_Dict[aKey] = aItem ?? new JSONData(null);
        }

        public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
        {
            return m_Dict.GetEnumerator();
        }

        // Prints this object into asyncStringBuilder, giving a frame back every 100 values.
        public IEnumerator ASYNCSave()
        {
            asyncStringBuilder = new StringBuilder();
            int written = 0;
            foreach (bool step in Write(asyncStringBuilder))
            {
                written++;
                if (written % 100 == 0)
                {
                    yield return null;
                }
            }
        }

        internal override IEnumerable<bool> Write(StringBuilder sb)
        {
            sb.Append('{');
            bool first = true;
            foreach (var pair in m_Dict)
            {
                if (!first)
                {
                    sb.Append(',');
                }
                first = false;
                WriteString(sb, pair.Key);
                sb.Append(':');
                foreach (bool step in pair.Value.Write(sb))
                {
                    yield return step;
                }
            }
            sb.Append('}');
        }
    }
}

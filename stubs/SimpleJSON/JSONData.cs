// Stand-in for CMSimpleJSON's JSONData (a scalar: string, number, true/false or null).
using System.Collections.Generic;
using System.Text;

namespace CMSimpleJSON
{
    public class JSONData : JSONNode
    {
        internal enum Kind
        {
            String,
            Number,
            Bool,
            Null
        }

        private readonly string m_Data;
        private readonly Kind m_Kind;

        public JSONData(string aData)
        {
            m_Data = aData;
            m_Kind = aData == null ? Kind.Null : Kind.String;
        }

        internal JSONData(string aData, Kind aKind)
        {
            m_Data = aData;
            m_Kind = aKind;
        }

        public override string Value
        {
            get { return m_Data; }
        }

        internal override IEnumerable<bool> Write(StringBuilder sb)
        {
            switch (m_Kind)
            {
                case Kind.String: WriteString(sb, m_Data); break;
                case Kind.Null: sb.Append("null"); break;
                default: sb.Append(m_Data); break;
            }
            yield return true;
        }
    }
}

// Stand-in for CMSimpleJSON's JSONNode (base of a real JSON tree: indexers, values, conversions, printing).
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace CMSimpleJSON
{
    public abstract class JSONNode
    {
        public virtual JSONNode this[string aKey]
        {
            get { return new JSONLazyCreator(this, aKey); }
            set { Add(aKey, value); }
        }

        public virtual JSONNode this[int aIndex]
        {
            get { return new JSONLazyCreator(this, null); }
            set { Add(value); }
        }

        public virtual string Value
        {
            get { return ""; }
        }

        public virtual IEnumerable<JSONNode> Childs
        {
            get { yield break; }
        }

        internal virtual void Add(string aKey, JSONNode aItem)
        {
        }

        internal virtual void Add(JSONNode aItem)
        {
        }

        public int AsInt
        {
            get
            {
                string v = Value;
                int i;
                if (int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
                {
                    return i;
                }
                double d;
                if (double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                {
                    return (int)d;
                }
                return 0;
            }
        }

        public float AsFloat
        {
            get
            {
                // The game writes floats with ToString() (current culture); JSON text uses '.'.
                string v = Value;
                float f;
                if (float.TryParse(v, NumberStyles.Float, CultureInfo.CurrentCulture, out f))
                {
                    return f;
                }
                return float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : 0f;
            }
        }

        public bool AsBool
        {
            get
            {
                string v = Value;
                bool b;
                if (bool.TryParse(v, out b))
                {
                    return b;
                }
                double d;
                return double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out d) && d != 0.0;
            }
        }

        public JSONClass AsObject
        {
            get { return this as JSONClass; }
        }

        // Writes this node as JSON text, yielding after each scalar so that a save can be spread over frames.
        internal abstract IEnumerable<bool> Write(StringBuilder sb);

        public override string ToString()
        {
            var sb = new StringBuilder();
            foreach (bool step in Write(sb))
            {
            }
            return sb.ToString();
        }

        public static JSONNode Parse(string aJSON)
        {
            return JSON.Parse(aJSON);
        }

        // A missing node, a JSON null or a null reference counts as null.
        internal static bool IsMissing(object o)
        {
            return o is null || (o is JSONLazyCreator lazy && !lazy.IsCreated) || (o is JSONData d && d.Value == null);
        }

        public static implicit operator JSONNode(string s)
        {
            return new JSONData(s);
        }

        public static implicit operator string(JSONNode d)
        {
            if (IsMissing(d))
            {
                return null;
            }
            return d is JSONData ? d.Value : d.ToString();
        }

        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            bool aMissing = IsMissing(a);
            bool bMissing = IsMissing(b);
            if (aMissing || bMissing)
            {
                return aMissing && bMissing;
            }
            if (!(a is JSONData))
            {
                return false;
            }
            if (b is string s)
            {
                return a.Value == s;
            }
            return b is JSONData d && a.Value == d.Value;
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        internal static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ')
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            sb.Append('"');
        }
    }
}

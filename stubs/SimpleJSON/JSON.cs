// Stand-in for CMSimpleJSON's JSON entry point: a hand-written parser for standard JSON text.
using System;
using System.Globalization;
using System.Text;

namespace CMSimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            if (string.IsNullOrWhiteSpace(aJSON))
            {
                return null;
            }
            int pos = 0;
            JSONNode node = ParseValue(aJSON, ref pos);
            SkipWhite(aJSON, ref pos);
            if (pos < aJSON.Length)
            {
                throw Error(pos, "unexpected text after the value");
            }
            return node;
        }

        private static JSONNode ParseValue(string s, ref int pos)
        {
            SkipWhite(s, ref pos);
            if (pos >= s.Length)
            {
                throw Error(pos, "unexpected end");
            }
            char c = s[pos];
            if (c == '{')
            {
                var obj = new JSONClass();
                pos++;
                SkipWhite(s, ref pos);
                if (Peek(s, pos) == '}')
                {
                    pos++;
                    return obj;
                }
                while (true)
                {
                    SkipWhite(s, ref pos);
                    if (Peek(s, pos) != '"')
                    {
                        throw Error(pos, "expected a key");
                    }
                    string key = ParseString(s, ref pos);
                    SkipWhite(s, ref pos);
                    Expect(s, ref pos, ':');
                    obj.Add(key, ParseValue(s, ref pos));
                    SkipWhite(s, ref pos);
                    if (Peek(s, pos) == ',')
                    {
                        pos++;
                        continue;
                    }
                    Expect(s, ref pos, '}');
                    return obj;
                }
            }
            if (c == '[')
            {
                var arr = new JSONArray();
                pos++;
                SkipWhite(s, ref pos);
                if (Peek(s, pos) == ']')
                {
                    pos++;
                    return arr;
                }
                while (true)
                {
                    arr.Add(ParseValue(s, ref pos));
                    SkipWhite(s, ref pos);
                    if (Peek(s, pos) == ',')
                    {
                        pos++;
                        continue;
                    }
                    Expect(s, ref pos, ']');
                    return arr;
                }
            }
            if (c == '"')
            {
                return new JSONData(ParseString(s, ref pos));
            }
            if (Word(s, ref pos, "true"))
            {
                return new JSONData("true", JSONData.Kind.Bool);
            }
            if (Word(s, ref pos, "false"))
            {
                return new JSONData("false", JSONData.Kind.Bool);
            }
            if (Word(s, ref pos, "null"))
            {
                return new JSONData(null, JSONData.Kind.Null);
            }
            int start = pos;
            while (pos < s.Length && "+-0123456789.eE".IndexOf(s[pos]) >= 0)
            {
                pos++;
            }
            string number = s.Substring(start, pos - start);
            double d;
            // Bare text that is not true, false, null or a number is an error here, whereas
            // SimpleJSON's own parser keeps such an unquoted token as a string value.
            if (number.Length == 0 || !double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            {
                throw Error(start, "unexpected character '" + c + "'");
            }
            return new JSONData(number, JSONData.Kind.Number);
        }

        private static string ParseString(string s, ref int pos)
        {
            var sb = new StringBuilder();
            pos++;
            while (true)
            {
                if (pos >= s.Length)
                {
                    throw Error(pos, "unterminated string");
                }
                char c = s[pos++];
                if (c == '"')
                {
                    return sb.ToString();
                }
                if (c != '\\')
                {
                    sb.Append(c);
                    continue;
                }
                if (pos >= s.Length)
                {
                    throw Error(pos, "unterminated string");
                }
                char e = s[pos++];
                switch (e)
                {
                    case '"': sb.Append('"'); break;
                    case '\\': sb.Append('\\'); break;
                    case '/': sb.Append('/'); break;
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u':
                        int code;
                        if (pos + 4 > s.Length || !int.TryParse(s.Substring(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
                        {
                            throw Error(pos, "bad \\u escape");
                        }
                        sb.Append((char)code);
                        pos += 4;
                        break;
                    // An unknown escape is an error here; SimpleJSON's own parser keeps the
                    // escaped character instead.
                    default:
                        throw Error(pos - 1, "bad escape '\\" + e + "'");
                }
            }
        }

        private static bool Word(string s, ref int pos, string word)
        {
            if (string.CompareOrdinal(s, pos, word, 0, word.Length) == 0)
            {
                pos += word.Length;
                return true;
            }
            return false;
        }

        private static char Peek(string s, int pos)
        {
            return pos < s.Length ? s[pos] : '\0';
        }

        private static void Expect(string s, ref int pos, char c)
        {
            if (Peek(s, pos) != c)
            {
                throw Error(pos, "expected '" + c + "'");
            }
            pos++;
        }

        private static void SkipWhite(string s, ref int pos)
        {
            while (pos < s.Length && char.IsWhiteSpace(s[pos]))
            {
                pos++;
            }
        }

        private static Exception Error(int pos, string message)
        {
            return new FormatException("JSON parse error at " + pos + ": " + message);
        }
    }
}

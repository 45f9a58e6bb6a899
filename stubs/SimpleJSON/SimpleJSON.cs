// Stand-in for the SimpleJSON library (not the real library): a small JSON tree with a parser and
// a writer. The player only imports the namespace (EvveRoConference/Contact.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public enum JSONNodeType { Array, Object, String, Number, NullValue, Boolean }

    /// <summary>A JSON value. Missing keys and indexes read as null.</summary>
    public abstract class JSONNode : IEnumerable<JSONNode>
    {
        public abstract JSONNodeType Tag { get; }
        public virtual JSONNode this[string key] { get { return null; } set { } }
        public virtual JSONNode this[int index] { get { return null; } set { } }
        public virtual int Count => 0;
        public virtual string Value { get { return ""; } set { } }
        public virtual IEnumerable<string> Keys { get { yield break; } }
        public virtual void Add(string key, JSONNode item) { }
        public void Add(JSONNode item) => Add(null, item);

        public bool IsObject => Tag == JSONNodeType.Object;
        public bool IsArray => Tag == JSONNodeType.Array;
        public bool IsNull => Tag == JSONNodeType.NullValue;
        public JSONObject AsObject => this as JSONObject;
        public JSONArray AsArray => this as JSONArray;

        public int AsInt { get { double d; return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (int)d : 0; } }
        public float AsFloat { get { double d; return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (float)d : 0f; } }
        public double AsDouble { get { double d; return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0.0; } }
        public bool AsBool { get { bool b; return bool.TryParse(Value, out b) ? b : !string.IsNullOrEmpty(Value) && Value != "0"; } }

        public virtual IEnumerator<JSONNode> GetEnumerator() { yield break; }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public static implicit operator JSONNode(string s) => s == null ? (JSONNode)new JSONNull() : new JSONString(s);
        public static implicit operator string(JSONNode n) => n == null ? null : n.Value;
        public static implicit operator JSONNode(double d) => new JSONNumber(d);
        public static implicit operator JSONNode(int i) => new JSONNumber(i);
        public static implicit operator JSONNode(bool b) => new JSONBool(b);

        public override string ToString() { var sb = new StringBuilder(); Write(sb); return sb.ToString(); }
        internal abstract void Write(StringBuilder sb);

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
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        public static JSONNode Parse(string json) => new Parser(json).ParseDocument();

        private sealed class Parser
        {
            private readonly string s;
            private int i;
            public Parser(string json) { s = json ?? ""; }

            public JSONNode ParseDocument()
            {
                JSONNode n = ParseValue();
                SkipWs();
                if (i < s.Length) throw Error("unexpected text after the value");
                return n;
            }

            private Exception Error(string what) => new FormatException("JSON: " + what + " at " + i);

            private void SkipWs() { while (i < s.Length && char.IsWhiteSpace(s[i])) i++; }

            private JSONNode ParseValue()
            {
                SkipWs();
                if (i >= s.Length) throw Error("unexpected end");
                char c = s[i];
                if (c == '{') return ParseObject();
                if (c == '[') return ParseArray();
                if (c == '"') return new JSONString(ParseString());
                if (Word("true")) return new JSONBool(true);
                if (Word("false")) return new JSONBool(false);
                if (Word("null")) return new JSONNull();
                int start = i;
                while (i < s.Length && "+-0123456789.eE".IndexOf(s[i]) >= 0) i++;
                double d;
                if (i == start || !double.TryParse(s.Substring(start, i - start), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                    throw Error("bad value");
                return new JSONNumber(d);
            }

            private bool Word(string w)
            {
                if (string.CompareOrdinal(s, i, w, 0, w.Length) != 0) return false;
                i += w.Length;
                return true;
            }

            private JSONObject ParseObject()
            {
                var o = new JSONObject();
                i++;
                SkipWs();
                if (i < s.Length && s[i] == '}') { i++; return o; }
                while (true)
                {
                    SkipWs();
                    if (i >= s.Length || s[i] != '"') throw Error("expected a key");
                    string key = ParseString();
                    SkipWs();
                    if (i >= s.Length || s[i] != ':') throw Error("expected ':'");
                    i++;
                    o[key] = ParseValue();
                    SkipWs();
                    if (i < s.Length && s[i] == ',') { i++; continue; }
                    if (i < s.Length && s[i] == '}') { i++; return o; }
                    throw Error("expected ',' or '}'");
                }
            }

            private JSONArray ParseArray()
            {
                var a = new JSONArray();
                i++;
                SkipWs();
                if (i < s.Length && s[i] == ']') { i++; return a; }
                while (true)
                {
                    a.Add(ParseValue());
                    SkipWs();
                    if (i < s.Length && s[i] == ',') { i++; continue; }
                    if (i < s.Length && s[i] == ']') { i++; return a; }
                    throw Error("expected ',' or ']'");
                }
            }

            private string ParseString()
            {
                var sb = new StringBuilder();
                i++;
                while (i < s.Length)
                {
                    char c = s[i++];
                    if (c == '"') return sb.ToString();
                    if (c != '\\') { sb.Append(c); continue; }
                    if (i >= s.Length) break;
                    char e = s[i++];
                    switch (e)
                    {
                        case 'n': sb.Append('\n'); break;
                        case 'r': sb.Append('\r'); break;
                        case 't': sb.Append('\t'); break;
                        case 'b': sb.Append('\b'); break;
                        case 'f': sb.Append('\f'); break;
                        case 'u':
                            if (i + 4 > s.Length) throw Error("bad \\u escape");
                            sb.Append((char)int.Parse(s.Substring(i, 4), NumberStyles.HexNumber));
                            i += 4;
                            break;
                        default: sb.Append(e); break;
                    }
                }
                throw Error("unterminated string");
            }
        }
    }

    public class JSONObject : JSONNode
    {
        private readonly List<KeyValuePair<string, JSONNode>> m_items = new List<KeyValuePair<string, JSONNode>>();
        public override JSONNodeType Tag => JSONNodeType.Object;
        public override int Count => m_items.Count;
        public override IEnumerable<string> Keys { get { foreach (var kv in m_items) yield return kv.Key; } }

        public override JSONNode this[string key]
        {
            get { int k = IndexOf(key); return k < 0 ? null : m_items[k].Value; }
            set { int k = IndexOf(key); if (k < 0) m_items.Add(new KeyValuePair<string, JSONNode>(key, value)); else m_items[k] = new KeyValuePair<string, JSONNode>(key, value); }
        }

        public override JSONNode this[int index]
        {
            get { return index < 0 || index >= m_items.Count ? null : m_items[index].Value; }
            set { if (index >= 0 && index < m_items.Count) m_items[index] = new KeyValuePair<string, JSONNode>(m_items[index].Key, value); }
        }

        public override void Add(string key, JSONNode item)
        {
            if (key == null) key = Guid.NewGuid().ToString();
            this[key] = item;
        }

        public bool HasKey(string key) => IndexOf(key) >= 0;

        public JSONNode Remove(string key)
        {
            int k = IndexOf(key);
            if (k < 0) return null;
            JSONNode n = m_items[k].Value;
            m_items.RemoveAt(k);
            return n;
        }

        private int IndexOf(string key)
        {
            for (int k = 0; k < m_items.Count; k++) if (m_items[k].Key == key) return k;
            return -1;
        }

        public override IEnumerator<JSONNode> GetEnumerator() { foreach (var kv in m_items) yield return kv.Value; }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('{');
            for (int k = 0; k < m_items.Count; k++)
            {
                if (k > 0) sb.Append(',');
                WriteString(sb, m_items[k].Key);
                sb.Append(':');
                if (m_items[k].Value == null) sb.Append("null"); else m_items[k].Value.Write(sb);
            }
            sb.Append('}');
        }
    }

    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> m_items = new List<JSONNode>();
        public override JSONNodeType Tag => JSONNodeType.Array;
        public override int Count => m_items.Count;

        public override JSONNode this[int index]
        {
            get { return index < 0 || index >= m_items.Count ? null : m_items[index]; }
            set { if (index < 0 || index >= m_items.Count) m_items.Add(value); else m_items[index] = value; }
        }

        public override void Add(string key, JSONNode item) => m_items.Add(item);
        public void RemoveAt(int index) => m_items.RemoveAt(index);
        public override IEnumerator<JSONNode> GetEnumerator() => m_items.GetEnumerator();

        internal override void Write(StringBuilder sb)
        {
            sb.Append('[');
            for (int k = 0; k < m_items.Count; k++)
            {
                if (k > 0) sb.Append(',');
                if (m_items[k] == null) sb.Append("null"); else m_items[k].Write(sb);
            }
            sb.Append(']');
        }
    }

    public class JSONString : JSONNode
    {
        private string m_data;
        public JSONString(string data) { m_data = data ?? ""; }
        public override JSONNodeType Tag => JSONNodeType.String;
        public override string Value { get { return m_data; } set { m_data = value ?? ""; } }
        internal override void Write(StringBuilder sb) => WriteString(sb, m_data);
    }

    public class JSONNumber : JSONNode
    {
        private double m_data;
        public JSONNumber(double data) { m_data = data; }
        public override JSONNodeType Tag => JSONNodeType.Number;
        public override string Value
        {
            get { return m_data.ToString("R", CultureInfo.InvariantCulture); }
            set { double d; if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) m_data = d; }
        }
        internal override void Write(StringBuilder sb) => sb.Append(Value);
    }

    public class JSONBool : JSONNode
    {
        private bool m_data;
        public JSONBool(bool data) { m_data = data; }
        public override JSONNodeType Tag => JSONNodeType.Boolean;
        public override string Value { get { return m_data ? "true" : "false"; } set { bool b; if (bool.TryParse(value, out b)) m_data = b; } }
        internal override void Write(StringBuilder sb) => sb.Append(Value);
    }

    public class JSONNull : JSONNode
    {
        public override JSONNodeType Tag => JSONNodeType.NullValue;
        public override string Value { get { return "null"; } set { } }
        internal override void Write(StringBuilder sb) => sb.Append("null");
    }

    /// <summary>Entry point as in the library: JSON.Parse(text).</summary>
    public static class JSON
    {
        public static JSONNode Parse(string json) => JSONNode.Parse(json);
    }
}

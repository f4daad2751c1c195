// Stand-in for SimpleJSON: written for this project from the game's calls (SceneModel); not SimpleJSON's code.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace SimpleJSON
{
    /// <summary>A JSON value; a missing key or index reads as null.</summary>
    public abstract class JSONNode
    {
        /// <summary>Child by key (objects only).</summary>
        public virtual JSONNode this[string key] { get { return null; } set { } }

        /// <summary>Child by index (arrays only).</summary>
        public virtual JSONNode this[int index] { get { return null; } set { } }

        /// <summary>Number of children.</summary>
        public virtual int Count { get { return 0; } }

        /// <summary>The value as text.</summary>
        public virtual string Value { get { return string.Empty; } }

        public JSONArray AsArray { get { return this as JSONArray; } }
        public JSONObject AsObject { get { return this as JSONObject; } }

        /// <summary>Appends a child (arrays only).</summary>
        public virtual void Add(JSONNode item) { }

        internal abstract void Write(StringBuilder sb);

        /// <summary>Compact JSON text.</summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }

        /// <summary>Parses JSON text.</summary>
        public static JSONNode Parse(string json)
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                return From(doc.RootElement);
            }
        }

        static JSONNode From(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Array:
                    JSONArray arr = new JSONArray();
                    foreach (JsonElement item in e.EnumerateArray()) arr.Add(From(item));
                    return arr;
                case JsonValueKind.Object:
                    JSONObject obj = new JSONObject();
                    foreach (JsonProperty p in e.EnumerateObject()) obj[p.Name] = From(p.Value);
                    return obj;
                case JsonValueKind.String: return new JSONString(e.GetString());
                case JsonValueKind.Number: return new JSONNumber(e.GetDouble());
                // true and false are stored as JSONString text "true" and "false" in this stub,
                // whereas SimpleJSON parses them into JSONBool nodes.
                case JsonValueKind.True: return new JSONString("true");
                case JsonValueKind.False: return new JSONString("false");
                // A JSON null becomes a C# null here, where SimpleJSON creates a JSONNull node;
                // WriteNode still writes it back as null.
                default: return null;
            }
        }

        internal static void WriteNode(StringBuilder sb, JSONNode node)
        {
            if (node == null) sb.Append("null");
            else node.Write(sb);
        }

        double AsDouble()
        {
            double d;
            return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
        }

        public static implicit operator JSONNode(string s) { return s == null ? null : new JSONString(s); }
        public static implicit operator JSONNode(int n) { return new JSONNumber(n); }
        public static implicit operator string(JSONNode d) { return ReferenceEquals(d, null) ? null : d.Value; }
        public static implicit operator int(JSONNode d) { return ReferenceEquals(d, null) ? 0 : (int)d.AsDouble(); }
        public static implicit operator float(JSONNode d) { return ReferenceEquals(d, null) ? 0 : (float)d.AsDouble(); }
    }

    /// <summary>A JSON array.</summary>
    public class JSONArray : JSONNode
    {
        readonly List<JSONNode> list = new List<JSONNode>();

        public override JSONNode this[int index]
        {
            // An index out of range gives null in this stub, unlike SimpleJSON, which returns a
            // JSONLazyCreator placeholder.
            get { return index >= 0 && index < list.Count ? list[index] : null; }
            set { if (index >= 0 && index < list.Count) list[index] = value; else list.Add(value); }
        }

        public override int Count { get { return list.Count; } }

        public override void Add(JSONNode item) { list.Add(item); }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < list.Count; i++)
            {
                if (i > 0) sb.Append(',');
                WriteNode(sb, list[i]);
            }
            sb.Append(']');
        }
    }

    /// <summary>A JSON object; keys keep their insertion order.</summary>
    public class JSONObject : JSONNode
    {
        readonly List<KeyValuePair<string, JSONNode>> pairs = new List<KeyValuePair<string, JSONNode>>();

        public override JSONNode this[string key]
        {
            get
            {
                foreach (KeyValuePair<string, JSONNode> p in pairs) if (p.Key == key) return p.Value;
                // A missing key gives null here; SimpleJSON instead returns a JSONLazyCreator that
                // compares equal to null and adds the key when something is assigned to it.
                return null;
            }
            set
            {
                for (int i = 0; i < pairs.Count; i++)
                {
                    if (pairs[i].Key == key) { pairs[i] = new KeyValuePair<string, JSONNode>(key, value); return; }
                }
                pairs.Add(new KeyValuePair<string, JSONNode>(key, value));
            }
        }

        public override int Count { get { return pairs.Count; } }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('{');
            for (int i = 0; i < pairs.Count; i++)
            {
                if (i > 0) sb.Append(',');
                JSONString.WriteString(sb, pairs[i].Key);
                sb.Append(':');
                WriteNode(sb, pairs[i].Value);
            }
            sb.Append('}');
        }
    }

    /// <summary>A JSON string.</summary>
    public class JSONString : JSONNode
    {
        readonly string value;

        public JSONString(string value) { this.value = value; }

        public override string Value { get { return value; } }

        internal override void Write(StringBuilder sb) { WriteString(sb, value); }

        internal static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"').Append(JsonEncodedText.Encode(s, JavaScriptEncoder.UnsafeRelaxedJsonEscaping).ToString()).Append('"');
        }
    }

    /// <summary>A JSON number.</summary>
    public class JSONNumber : JSONNode
    {
        readonly double value;

        public JSONNumber(double value) { this.value = value; }

        public override string Value { get { return value.ToString("R", CultureInfo.InvariantCulture); } }

        internal override void Write(StringBuilder sb) { sb.Append(Value); }
    }
}

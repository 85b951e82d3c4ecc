// Stand-in for the SimpleJSON library (a small JSON reader). Not the real library: a plain
// replacement that parses with System.Text.Json and offers the node API the game reads songs with.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        // Null or blank text gives null; malformed text throws, as the real reader does.
        public static JSONNode Parse(string aJSON)
        {
            if (string.IsNullOrWhiteSpace(aJSON)) return null;
            var options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
            try
            {
                using (JsonDocument document = JsonDocument.Parse(aJSON, options))
                    return JSONNode.From(document.RootElement);
            }
            catch (JsonException e)
            {
                throw new Exception("JSON Parse: " + e.Message, e);
            }
        }
    }

    public enum JSONNodeType { Array, Object, String, Number, NullValue, Boolean, None }

    // One node of a parsed document. Reading a key or index that is not there gives a "none" node:
    // it compares equal to null, reads as 0 / false / null and can be indexed further.
    public class JSONNode : IEnumerable
    {
        readonly JSONNodeType tag;
        readonly string text;
        readonly List<JSONNode> items;
        readonly Dictionary<string, JSONNode> fields;

        JSONNode(JSONNodeType tag, string text)
        {
            this.tag = tag;
            this.text = text;
            if (tag == JSONNodeType.Array || tag == JSONNodeType.Object) items = new List<JSONNode>();
            if (tag == JSONNodeType.Object) fields = new Dictionary<string, JSONNode>();
        }

        static JSONNode None() { return new JSONNode(JSONNodeType.None, null); }

        internal static JSONNode From(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var obj = new JSONNode(JSONNodeType.Object, string.Empty);
                    foreach (JsonProperty p in e.EnumerateObject())
                    {
                        JSONNode child = From(p.Value);
                        JSONNode old;
                        if (obj.fields.TryGetValue(p.Name, out old)) obj.items.Remove(old);
                        obj.fields[p.Name] = child;
                        obj.items.Add(child);
                    }
                    return obj;
                case JsonValueKind.Array:
                    var array = new JSONNode(JSONNodeType.Array, string.Empty);
                    foreach (JsonElement item in e.EnumerateArray()) array.items.Add(From(item));
                    return array;
                case JsonValueKind.String: return new JSONNode(JSONNodeType.String, e.GetString());
                // A number keeps its source text, so Value reads "1.50" or "1e3" as written,
                // whereas SimpleJSON stores a double and gives its invariant text, "1.5" or
                // "1000".
                case JsonValueKind.Number: return new JSONNode(JSONNodeType.Number, e.GetRawText());
                case JsonValueKind.True: return new JSONNode(JSONNodeType.Boolean, "true");
                case JsonValueKind.False: return new JSONNode(JSONNodeType.Boolean, "false");
                default: return new JSONNode(JSONNodeType.NullValue, "null");
            }
        }

        public JSONNodeType Tag { get { return tag; } }
        public int Count { get { return items == null ? 0 : items.Count; } }

        public JSONNode this[string aKey]
        {
            get
            {
                JSONNode child;
                if (fields != null && aKey != null && fields.TryGetValue(aKey, out child)) return child;
                return None();
            }
        }

        public JSONNode this[int aIndex]
        {
            get
            {
                if (items != null && aIndex >= 0 && aIndex < items.Count) return items[aIndex];
                return None();
            }
        }

        // The text of a string, number or boolean; empty for arrays and objects; null when missing.
        public string Value
        {
            get
            {
                if (tag == JSONNodeType.None) return null;
                if (tag == JSONNodeType.NullValue) return "null";
                return text;
            }
        }

        public double AsDouble
        {
            get
            {
                double v;
                if (tag == JSONNodeType.Boolean) return text == "true" ? 1.0 : 0.0;
                return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0.0;
            }
        }

        public float AsFloat { get { return (float)AsDouble; } }

        public int AsInt { get { return (int)AsDouble; } }

        // Arrays give their items, objects their values, anything else nothing.
        public IEnumerator GetEnumerator()
        {
            if (items == null) yield break;
            foreach (JSONNode child in items.ToArray()) yield return child;
        }

        public static implicit operator string(JSONNode d)
        {
            // Only a C# null reference is tested here, so a JSON null gives the string "null";
            // SimpleJSON tests d == null, which a JSON null passes, and gives null.
            return ReferenceEquals(d, null) ? null : d.Value;
        }

        static bool IsNullLike(object o)
        {
            if (ReferenceEquals(o, null)) return true;
            return o is JSONNode node && (node.tag == JSONNodeType.None || node.tag == JSONNodeType.NullValue);
        }

        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (IsNullLike(a) && IsNullLike(b)) return true;
            return false;
        }

        public static bool operator !=(JSONNode a, object b) { return !(a == b); }

        public override bool Equals(object obj) { return this == obj; }

        public override int GetHashCode() { return base.GetHashCode(); }

        /// <summary>
        /// SimpleJSON's ToString writes the node as JSON text with quotes and brackets; here it is
        /// the bare Value, so a string reads unquoted and an array or object reads empty.
        /// </summary>
        public override string ToString() { return Value ?? string.Empty; }
    }
}

// Stand-in for SimpleJSON (JSON.Parse, JSONNode, JSONArray, JSONObject) over Newtonsoft.Json's JToken.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public static class JSON
    {
        /// <summary>The whole text as JSON; failing that, its first object or array (as in "400 Bad Request {...}"); else the text as a string.</summary>
        public static JSONNode Parse(string aJSON)
        {
            aJSON = aJSON ?? "";
            try { return JSONNode.Wrap(Read(aJSON, true)); }
            catch (JsonException) { }
            var start = aJSON.IndexOfAny(new[] { '{', '[' });
            if (start >= 0)
            {
                try { return JSONNode.Wrap(Read(aJSON.Substring(start), false)); }
                catch (JsonException) { }
            }
            return JSONNode.Wrap(new JValue(aJSON.Trim()));
        }

        static JToken Read(string text, bool whole)
        {
            using (var reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None })
            {
                var token = JToken.ReadFrom(reader);
                if (whole && reader.Read()) throw new JsonReaderException("Additional text after the JSON value.");
                return token;
            }
        }
    }

    public class JSONNode
    {
        internal readonly JToken token;
        internal JSONNode(JToken token) { this.token = token; }

        internal static JSONNode Wrap(JToken token)
        {
            switch (token)
            {
                case JArray array: return new JSONArray(array);
                case JObject obj: return new JSONObject(obj);
                default: return new JSONNode(token);
            }
        }

        /// <summary>True for a node that a missing key or index gave.</summary>
        bool IsMissing => token == null;

        /// <summary>A missing key or index gives an empty node: Value "", AsInt 0, AsBool false.</summary>
        public JSONNode this[string aKey] => Wrap((token as JObject)?[aKey]);
        public JSONNode this[int aIndex] => Wrap(token is JArray array && aIndex >= 0 && aIndex < array.Count ? array[aIndex] : null);

        public int Count => token is JContainer container ? container.Count : 0;
        public IEnumerable<string> Keys => token is JObject obj ? obj.Properties().Select(p => p.Name).ToList() : new List<string>();

        public string Value
        {
            get
            {
                switch (token)
                {
                    case null: return "";
                    case JValue v when v.Type == JTokenType.Null: return "null";
                    case JValue v when v.Type == JTokenType.Boolean: return (bool)v ? "true" : "false";
                    case JValue v when v.Type == JTokenType.Float: return ((double)v).ToString("R", CultureInfo.InvariantCulture);
                    case JValue v: return Convert.ToString(v.Value, CultureInfo.InvariantCulture) ?? "";
                    default: return "";
                }
            }
        }

        public double AsDouble => double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : 0.0;
        public float AsFloat => (float)AsDouble;
        public int AsInt => (int)AsDouble;
        public long AsLong => long.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : (long)AsDouble;
        /// <summary>"true"/"false" as written; any other non-empty value counts as true.</summary>
        public bool AsBool => bool.TryParse(Value, out var v) ? v : !string.IsNullOrEmpty(Value);

        /// <summary>The array; an empty one for a missing node; null for any other kind of value.</summary>
        public JSONArray AsArray => this as JSONArray ?? (IsMissing ? new JSONArray(new JArray()) : null);
        /// <summary>The object; an empty one for a missing node; null for any other kind of value.</summary>
        public JSONObject AsObject => this as JSONObject ?? (IsMissing ? new JSONObject(new JObject()) : null);

        public override string ToString() => token == null ? "" : token.ToString(Formatting.None);
    }

    public class JSONArray : JSONNode
    {
        internal JSONArray(JArray array) : base(array) { }
    }

    public class JSONObject : JSONNode
    {
        internal JSONObject(JObject obj) : base(obj) { }
    }
}

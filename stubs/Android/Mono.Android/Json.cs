// Stand-in for the Android platform (Org.Json): JSON objects and arrays built and read by name or index.
using System.Text.Json.Nodes;

namespace Org.Json
{
    public class JSONException : Java.Lang.Exception
    {
        public JSONException(string message)
            : base(message)
        {
        }
    }

    public class JSONObject : Java.Lang.Object
    {
        private readonly JsonObject node;

        public JSONObject()
        {
            node = new JsonObject();
        }

        public JSONObject(string json)
        {
            node = Parse(json) as JsonObject ?? throw new JSONException("Value " + json + " cannot be converted to JSONObject");
        }

        internal JSONObject(JsonObject node)
        {
            this.node = node;
        }

        internal JsonObject Node => node;

        public JSONObject Put(string name, object value)
        {
            // A null value is stored as a JSON null under the name, so the name still shows in
            // ToString; Android's put with null removes the name instead.
            node[name] = ToNode(value);
            return this;
        }

        public JSONObject GetJSONObject(string name)
        {
            return Get(name) is JsonObject value ? new JSONObject(value) : throw new JSONException("Value at " + name + " is not a JSONObject.");
        }

        public JSONArray GetJSONArray(string name)
        {
            return Get(name) is JsonArray value ? new JSONArray(value) : throw new JSONException("Value at " + name + " is not a JSONArray.");
        }

        public string GetString(string name)
        {
            var value = Get(name);
            return value is JsonValue text && text.TryGetValue(out string s) ? s : value.ToJsonString();
        }

        public override string ToString()
        {
            return node.ToJsonString();
        }

        private JsonNode Get(string name)
        {
            return node[name] ?? throw new JSONException("No value for " + name);
        }

        internal static JsonNode Parse(string json)
        {
            try
            {
                return JsonNode.Parse(json);
            }
            catch (System.Exception ex)
            {
                throw new JSONException(ex.Message);
            }
        }

        /// <summary>
        /// Objects and arrays are copied in, as Android keeps what was put at the time.
        /// </summary>
        internal static JsonNode ToNode(object value)
        {
            switch (value)
            {
                case null:
                    return null;
                case JSONObject obj:
                    return obj.node.DeepClone();
                case JSONArray array:
                    return array.Node.DeepClone();
                case bool flag:
                    return JsonValue.Create(flag);
                case int number:
                    return JsonValue.Create(number);
                case double number:
                    return JsonValue.Create(number);
                default:
                    // Other types, such as long or float, are stored as their text, while Android
                    // keeps them as numbers.
                    return JsonValue.Create(value.ToString());
            }
        }
    }

    public class JSONArray : Java.Lang.Object
    {
        private readonly JsonArray node;

        public JSONArray()
        {
            node = new JsonArray();
        }

        public JSONArray(string json)
        {
            node = JSONObject.Parse(json) as JsonArray ?? throw new JSONException("Value " + json + " cannot be converted to JSONArray");
        }

        internal JSONArray(JsonArray node)
        {
            this.node = node;
        }

        internal JsonArray Node => node;

        public JSONArray Put(object value)
        {
            node.Add(JSONObject.ToNode(value));
            return this;
        }

        public JSONObject GetJSONObject(int index)
        {
            // A negative index throws ArgumentOutOfRangeException here, while Android throws
            // JSONException for any index out of range.
            return index < node.Count && node[index] is JsonObject value ? new JSONObject(value) : throw new JSONException("Value at " + index + " is not a JSONObject.");
        }

        public override string ToString()
        {
            return node.ToJsonString();
        }
    }
}

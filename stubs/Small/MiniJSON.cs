// Stand-in for MiniJSON: Json.Deserialize handed on to Newtonsoft.Json, giving Dictionary<string,object>, List<object>, long, double, string, bool or null.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MiniJSON
{
    public static class Json
    {
        // null for null or malformed input, like MiniJSON
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try
            {
                using (JsonTextReader reader = new JsonTextReader(new StringReader(json)))
                {
                    reader.DateParseHandling = DateParseHandling.None;
                    reader.FloatParseHandling = FloatParseHandling.Double;
                    JToken token = JToken.ReadFrom(reader);
                    while (reader.Read()) { if (reader.TokenType != JsonToken.Comment) return null; }
                    return Convert(token);
                }
            }
            catch (JsonException) { return null; }
        }

        static object Convert(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    foreach (JProperty p in ((JObject)token).Properties()) dict[p.Name] = Convert(p.Value);
                    return dict;
                case JTokenType.Array:
                    List<object> list = new List<object>();
                    foreach (JToken t in (JArray)token) list.Add(Convert(t));
                    return list;
                case JTokenType.Integer:
                    object v = ((JValue)token).Value;
                    return v is long ? v : (object)System.Convert.ToDouble(v);
                case JTokenType.Float: return System.Convert.ToDouble(((JValue)token).Value);
                case JTokenType.Boolean: return (bool)token;
                case JTokenType.String: return (string)token;
                case JTokenType.Null:
                case JTokenType.Undefined: return null;
                default: return token.ToString();
            }
        }
    }
}

// Stand-in for the SimpleJSON library (not served by a registry here): JSON.Parse and the node members the
// project calls, handed on to System.Text.Json. A missing key gives an empty node, whose Value is "".
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SimpleJSON
{
    public class JSONNode
    {
        readonly JsonNode node;
        internal JSONNode(JsonNode node) { this.node = node; }

        public JSONNode this[string key] => new JSONNode(node is JsonObject o && o.TryGetPropertyValue(key, out var v) ? v : null);
        public JSONNode this[int index] => new JSONNode(node is JsonArray a && index >= 0 && index < a.Count ? a[index] : null);

        public string Value => node is JsonValue v ? (v.TryGetValue<string>(out var s) ? s : v.ToJsonString()) : "";
        public int AsInt => node is JsonValue v && v.TryGetValue<double>(out var d) ? (int)d : int.TryParse(Value, out var i) ? i : 0;
        public int Count => node is JsonObject o ? o.Count : node is JsonArray a ? a.Count : 0;
        public override string ToString() => node?.ToJsonString() ?? "";
    }

    public static class JSON
    {
        public static JSONNode Parse(string json) => new JSONNode(JsonNode.Parse(json, documentOptions: new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }));
    }
}

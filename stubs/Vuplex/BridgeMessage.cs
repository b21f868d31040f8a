// Stand-in for Vuplex's message bridge (Vuplex.WebView.Internal): a page's
// window.vuplex.postMessage({ type, value }) arrives as JSON; these read its type and its value.
using System;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Vuplex.WebView.Internal
{
    [Serializable]
    public class BridgeMessage
    {
        public string type;
    }

    public static class StringBridgeMessage
    {
        /// <summary>The message's value as text ("true", "text", "a,b"): a JSON string unquoted, any other value as written.</summary>
        public static string ParseValue(string serializedMessage)
        {
            var value = JsonNode.Parse(serializedMessage)["value"];
            return value?.GetValueKind() == JsonValueKind.String ? value.GetValue<string>() : value?.ToJsonString();
        }
    }
}

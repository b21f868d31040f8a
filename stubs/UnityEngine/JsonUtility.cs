// Stand-in for UnityEngine.JsonUtility: public and [SerializeField] fields of [Serializable] types,
// written and read with System.Text.Json (StandIn.Serialization).
using System;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }
            return StandIn.Serialization.Write(obj).ToJsonString(new System.Text.Json.JsonSerializerOptions { WriteIndented = prettyPrint });
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            var node = System.Text.Json.Nodes.JsonNode.Parse(json);
            // This stub builds any type it is given; Unity's FromJson throws an ArgumentException
            // for a type derived from UnityEngine.Object.
            var obj = Activator.CreateInstance(type, true);
            StandIn.Serialization.ReadFields(node.AsObject(), obj, null);
            return obj;
        }
    }
}

// Part of the engine stand-in: the asset database. Resources.Load(path) reads
// <content root>/Resources/<path>.json: a view (prefab: a GameObject tree with components and their
// serialized fields) or a ScriptableObject ({ "type", "fields" }). Loaded assets are cached.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    public static class AssetLoader
    {
        private static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        internal static void Reset() => s_Cache.Clear();

        /// <summary>The file behind a Resources path, or null.</summary>
        public static string Find(string path)
        {
            return Engine.ContentRoots.Select(root => Path.Combine(root, "Resources", path + ".json")).FirstOrDefault(File.Exists);
        }

        /// <summary>
        /// Reads &lt;root&gt;/Resources/&lt;path&gt;.json from the first content root that holds it
        /// and builds the GameObject tree or ScriptableObject from that JSON description, whereas
        /// Unity loads the asset that was built into the player.
        /// </summary>
        public static Object Load(string path)
        {
            if (s_Cache.TryGetValue(path, out var cached) && cached)
            {
                return cached;
            }
            var file = Find(path);
            if (file == null)
            {
                return null;
            }
            var json = JsonNode.Parse(File.ReadAllText(file)).AsObject();
            if (json.ContainsKey("components") || json.ContainsKey("children"))
            {
                return s_Cache[path] = LoadPrefab(json);
            }
            var asset = (Object)Activator.CreateInstance(Reflect.FindType(json["type"].GetValue<string>()), true);
            asset.name = Path.GetFileName(path);
            // Cached before its fields are read, so assets that name each other resolve.
            s_Cache[path] = asset;
            if (json["fields"] is JsonObject fields)
            {
                Serialization.ReadFields(fields, asset, (reference, type) => Resolve(reference, type, null));
            }
            return asset;
        }

        private static GameObject LoadPrefab(JsonObject json)
        {
            var withFields = new List<(Component component, JsonObject fields)>();
            bool was = Engine.CreatingAsset;
            Engine.CreatingAsset = true;
            try
            {
                var root = Build(json, null, withFields);
                // Read once the whole tree exists, so references into it resolve.
                foreach (var (component, fields) in withFields)
                {
                    Serialization.ReadFields(fields, component, (reference, type) => Resolve(reference, type, root));
                }
                return root;
            }
            finally
            {
                Engine.CreatingAsset = was;
            }
        }

        private static GameObject Build(JsonObject json, Transform parent, List<(Component, JsonObject)> withFields)
        {
            var go = new GameObject(json["name"]?.GetValue<string>() ?? "GameObject", true);
            go.m_ActiveSelf = json["active"]?.GetValue<bool>() ?? true;
            if (json["layer"] != null)
            {
                go.layer = Engine.NameToLayer(json["layer"].GetValue<string>());
            }
            if (json["tag"] != null)
            {
                go.tag = json["tag"].GetValue<string>();
            }
            var t = go.transform;
            t.SetParent(parent, false);
            if (json["position"] != null)
            {
                t.localPosition = (Vector3)Serialization.ReadValue(json["position"], typeof(Vector3), null, null);
            }
            if (json["rotation"] != null)
            {
                t.localRotation = (Quaternion)Serialization.ReadValue(json["rotation"], typeof(Quaternion), null, null);
            }
            if (json["scale"] != null)
            {
                t.localScale = (Vector3)Serialization.ReadValue(json["scale"], typeof(Vector3), null, null);
            }
            if (json["components"] is JsonArray components)
            {
                foreach (var c in components)
                {
                    var component = go.AddComponent(Reflect.FindType(c["type"].GetValue<string>()));
                    if (c["fields"] is JsonObject fields)
                    {
                        withFields.Add((component, fields));
                    }
                }
            }
            if (json["children"] is JsonArray children)
            {
                foreach (var child in children)
                {
                    // go.transform: a RectTransform entry has replaced the Transform t.
                    Build(child.AsObject(), go.transform, withFields);
                }
            }
            return go;
        }

        /// <summary>"#Root/Child[:Type]" inside the view being loaded, "res:Path" another asset.</summary>
        private static Object Resolve(string reference, Type type, GameObject root)
        {
            if (string.IsNullOrEmpty(reference))
            {
                return null;
            }
            if (reference.StartsWith("res:"))
            {
                var asset = Load(reference.Substring(4));
                return asset is GameObject prefab && typeof(Component).IsAssignableFrom(type) ? prefab.GetComponent(type) : asset;
            }
            if (!reference.StartsWith("#") || root == null)
            {
                throw new InvalidOperationException("Bad object reference: " + reference);
            }
            var path = reference.Substring(1);
            string typeName = null;
            if (path.Contains(':'))
            {
                typeName = path.Substring(path.IndexOf(':') + 1);
                path = path.Substring(0, path.IndexOf(':'));
            }
            var slash = path.IndexOf('/');
            var target = slash < 0 ? root.transform : root.transform.Find(path.Substring(slash + 1));
            if (target == null)
            {
                throw new InvalidOperationException("Object not found in view: " + reference);
            }
            if (typeName != null)
            {
                return target.gameObject.GetComponent(Reflect.FindType(typeName));
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                return target.gameObject.GetComponent(type);
            }
            return target.gameObject;
        }
    }
}

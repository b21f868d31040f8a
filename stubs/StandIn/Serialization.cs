// Part of the engine stand-in: reads and writes serialized fields as JSON, for JsonUtility and for
// the asset files (views and ScriptableObjects). Assets may write vectors, quaternions (Euler) and
// colours as arrays, and object references as "#Path/To/Object[:Type]" or "res:Resources/Path".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace StandIn
{
    public static class Serialization
    {
        /// <summary>Resolves an object reference string of an asset file; null for JsonUtility.</summary>
        public delegate Object Resolver(string reference, Type type);

        public static JsonNode Write(object value)
        {
            switch (value)
            {
                case null:
                    // A null field is written as JSON null, unlike JsonUtility, which writes a
                    // null string as an empty string and a null plain serializable class as an
                    // object of default values.
                    return null;
                case string s:
                    return JsonValue.Create(s);
                case bool b:
                    return JsonValue.Create(b);
                case Enum e:
                    return JsonValue.Create(Convert.ToInt64(e));
                case float f:
                    return JsonValue.Create(f);
                case double d:
                    return JsonValue.Create(d);
                case Object o:
                    return new JsonObject { ["instanceID"] = o.GetInstanceID() };
                case IList list:
                    var arr = new JsonArray();
                    foreach (var item in list)
                    {
                        arr.Add(Write(item));
                    }
                    return arr;
            }
            if (value.GetType().IsPrimitive)
            {
                return JsonValue.Create(Convert.ToInt64(value));
            }
            var obj = new JsonObject();
            foreach (var f in Reflect.SerializedFields(value.GetType()))
            {
                obj[f.Name] = Write(f.GetValue(value));
            }
            return obj;
        }

        /// <summary>Sets the target's serialized fields (or settable properties) named in the JSON object.</summary>
        public static void ReadFields(JsonObject json, object target, Resolver resolver)
        {
            var type = target.GetType();
            foreach (var kv in json)
            {
                var field = Reflect.Field(type, kv.Key);
                if (field != null && !field.IsStatic)
                {
                    field.SetValue(target, ReadValue(kv.Value, field.FieldType, field.GetValue(target), resolver));
                    continue;
                }
                // A writable property is filled when no field has the key, unlike JsonUtility,
                // which reads fields only.
                var prop = type.GetProperty(kv.Key, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (prop != null && prop.CanWrite)
                {
                    prop.SetValue(target, ReadValue(kv.Value, prop.PropertyType, prop.CanRead ? prop.GetValue(target) : null, resolver));
                    continue;
                }
                if (resolver != null)
                {
                    throw new InvalidOperationException($"{type.FullName} has no field '{kv.Key}'");
                }
            }
        }

        public static object ReadValue(JsonNode node, Type type, object existing, Resolver resolver)
        {
            if (node == null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type == typeof(string))
            {
                return node.GetValue<string>();
            }
            if (type.IsEnum)
            {
                return node is JsonValue v && v.TryGetValue<string>(out var name) ? Enum.Parse(type, name) : Enum.ToObject(type, node.GetValue<long>());
            }
            if (type == typeof(bool))
            {
                return node.GetValue<bool>();
            }
            if (type.IsPrimitive)
            {
                return Convert.ChangeType(node.GetValue<double>(), type);
            }
            if (node is JsonArray numbers && (type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Vector4) || type == typeof(Quaternion) || type == typeof(Color)))
            {
                var f = new float[4];
                for (int i = 0; i < numbers.Count; i++)
                {
                    f[i] = numbers[i].GetValue<float>();
                }
                if (type == typeof(Vector2)) return new Vector2(f[0], f[1]);
                if (type == typeof(Vector3)) return new Vector3(f[0], f[1], f[2]);
                if (type == typeof(Vector4)) return new Vector4(f[0], f[1], f[2], f[3]);
                if (type == typeof(Color)) return new Color(f[0], f[1], f[2], numbers.Count > 3 ? f[3] : 1f);
                return numbers.Count == 3 ? Quaternion.Euler(f[0], f[1], f[2]) : new Quaternion(f[0], f[1], f[2], f[3]);
            }
            if (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = node.AsArray();
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType));
                foreach (var item in items)
                {
                    list.Add(ReadValue(item, elementType, null, resolver));
                }
                if (!type.IsArray)
                {
                    return list;
                }
                var array = Array.CreateInstance(elementType, list.Count);
                list.CopyTo(array, 0);
                return array;
            }
            if (typeof(UnityEventBase).IsAssignableFrom(type))
            {
                var evt = (UnityEventBase)(existing ?? Activator.CreateInstance(type));
                foreach (var call in node.AsArray())
                {
                    evt.m_PersistentCalls.Add((resolver?.Invoke(call["target"].GetValue<string>(), typeof(Object)), call["method"].GetValue<string>()));
                }
                return evt;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (node is JsonObject inline)
                {
                    // An inline sub-asset: { "type": "...", "fields": { ... } }.
                    var asset = (Object)Activator.CreateInstance(Reflect.FindType(inline["type"].GetValue<string>()), true);
                    if (inline["fields"] is JsonObject fields)
                    {
                        ReadFields(fields, asset, resolver);
                    }
                    return asset;
                }
                return resolver?.Invoke(node.GetValue<string>(), type);
            }
            var target = existing ?? Activator.CreateInstance(type, true);
            ReadFields(node.AsObject(), target, resolver);
            return target;
        }
    }
}

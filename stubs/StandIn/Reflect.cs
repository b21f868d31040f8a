// Part of the engine stand-in: reflection helpers shared by the frame loop, the asset loader,
// Instantiate and JsonUtility (Unity's message methods and serialized fields).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace StandIn
{
    public static class Reflect
    {
        private const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly ConcurrentDictionary<(Type, string), MethodInfo> s_Messages = new ConcurrentDictionary<(Type, string), MethodInfo>();
        private static readonly ConcurrentDictionary<Type, FieldInfo[]> s_Fields = new ConcurrentDictionary<Type, FieldInfo[]>();
        private static readonly ConcurrentDictionary<Type, int> s_ExecutionOrders = new ConcurrentDictionary<Type, int>();

        /// <summary>The type's [DefaultExecutionOrder], 0 without one.</summary>
        public static int ExecutionOrder(Type type)
        {
            return s_ExecutionOrders.GetOrAdd(type, t => t.GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0);
        }

        /// <summary>A parameterless message method (Awake, Update, ...) declared on the type or a base.</summary>
        public static MethodInfo Message(Type type, string name)
        {
            return s_Messages.GetOrAdd((type, name), key =>
            {
                for (var t = key.Item1; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    var m = t.GetMethod(key.Item2, All | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                    if (m != null)
                    {
                        return m;
                    }
                }
                return null;
            });
        }

        public static MethodInfo FindMethod(Type type, string name, int maxArgs)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var m = t.GetMethods(All | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= maxArgs);
                if (m != null)
                {
                    return m;
                }
            }
            return null;
        }

        /// <summary>The fields Unity serializes: public or [SerializeField], not static, not [NonSerialized].</summary>
        public static FieldInfo[] SerializedFields(Type type)
        {
            return s_Fields.GetOrAdd(type, t =>
            {
                var list = new List<FieldInfo>();
                var chain = new List<Type>();
                for (var b = t; b != null && b != typeof(object) && b != typeof(UnityEngine.Object); b = b.BaseType)
                {
                    chain.Insert(0, b);
                }
                foreach (var b in chain)
                {
                    foreach (var f in b.GetFields(All | BindingFlags.DeclaredOnly))
                    {
                        // A field whose name holds '<' is skipped, so an auto-property backing
                        // field marked [field: SerializeField] is not serialized, unlike Unity,
                        // which serializes it.
                        if (f.IsNotSerialized || f.IsInitOnly || f.Name.Contains('<') || !IsSerializableType(f.FieldType))
                        {
                            continue;
                        }
                        if (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null)
                        {
                            list.Add(f);
                        }
                    }
                }
                return list.ToArray();
            });
        }

        /// <summary>Types Unity serializes: primitives, strings, enums, objects, [Serializable] types, arrays and lists of them.</summary>
        public static bool IsSerializableType(Type t)
        {
            // Arrays and lists pass whatever their elements nest, so jagged and multidimensional
            // arrays and lists of lists are accepted, and Dictionary passes as a [Serializable]
            // type, unlike Unity, which serializes none of these.
            if (t.IsArray)
            {
                return IsSerializableType(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializableType(t.GetGenericArguments()[0]);
            }
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(UnityEngine.Object).IsAssignableFrom(t)
                || typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(t)
                || !t.IsInterface && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && t != typeof(object)
                   && (t.IsSerializable || t.IsValueType && !t.IsGenericType && t.Namespace != null && t.Namespace.StartsWith("UnityEngine"));
        }

        public static FieldInfo Field(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var f = t.GetField(name, All | BindingFlags.DeclaredOnly);
                if (f != null)
                {
                    return f;
                }
            }
            return null;
        }

        /// <summary>Finds a type by full name among the loaded assemblies ("Camera" means UnityEngine.Camera).</summary>
        public static Type FindType(string name)
        {
            foreach (var candidate in new[] { name, "UnityEngine." + name })
            {
                foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    var t = a.GetType(candidate);
                    if (t != null)
                    {
                        return t;
                    }
                }
            }
            throw new InvalidOperationException("Type not found: " + name);
        }
    }
}

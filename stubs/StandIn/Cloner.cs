// Part of the engine stand-in: Object.Instantiate. A GameObject tree is deep-copied with its
// components and their serialized fields; references to objects inside the copied tree are remapped
// to the copies, other objects (assets, scene objects) stay shared, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace StandIn
{
    internal static class Cloner
    {
        public static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            if (original is GameObject || original is Component)
            {
                var sourceRoot = original is GameObject g ? g : ((Component)original).gameObject;
                var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                var copy = CopyTree(sourceRoot, map);
                copy.name = sourceRoot.name + "(Clone)";
                foreach (var pair in map.ToList())
                {
                    if (pair.Key is Component src && !(src is Transform))
                    {
                        foreach (var f in Reflect.SerializedFields(src.GetType()))
                        {
                            f.SetValue(pair.Value, CloneValue(f.GetValue(src), map));
                        }
                    }
                }
                var t = copy.transform;
                if (parent != null)
                {
                    t.SetParent(parent, worldPositionStays);
                }
                Engine.ActivateTree(copy);
                return original is GameObject ? copy : (Object)map[original];
            }
            // Any other Object, such as a ScriptableObject, is copied field by field: every
            // writable instance field, serialized or not, is copied by reference, so a list or
            // array field is shared between the original and the clone. Unity instead copies only
            // the serialized data, so the clone gets its own lists, and non-serialized fields stay
            // as a new instance has them.
            var clone = (Object)Activator.CreateInstance(original.GetType(), true);
            for (var type = original.GetType(); type != typeof(Object); type = type.BaseType)
            {
                foreach (var f in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    if (!f.IsInitOnly)
                    {
                        f.SetValue(clone, f.GetValue(original));
                    }
                }
            }
            clone.name = original.name + "(Clone)";
            return clone;
        }

        private static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name, false);
            go.m_ActiveSelf = source.m_ActiveSelf;
            go.layer = source.layer;
            go.tag = source.tag;
            map[source] = go;
            foreach (var c in source.m_Components)
            {
                Component copy;
                if (c is Transform)
                {
                    if (c is RectTransform)
                    {
                        go.AddComponent<RectTransform>();
                        foreach (var f in Reflect.SerializedFields(typeof(RectTransform)))
                        {
                            f.SetValue(go.transform, f.GetValue(c));
                        }
                    }
                    copy = go.transform;
                    copy.transform.localPosition = c.transform.localPosition;
                    copy.transform.localRotation = c.transform.localRotation;
                    copy.transform.localScale = c.transform.localScale;
                }
                else
                {
                    copy = (Component)Activator.CreateInstance(c.GetType(), true);
                    copy.m_GameObject = go;
                    go.m_Components.Add(copy);
                }
                map[c] = copy;
            }
            foreach (var child in source.transform.m_Children)
            {
                var childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.SetParent(go.transform, false);
            }
            return go;
        }

        private static object CloneValue(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _:
                    return value;
                case UnityEventBase evt:
                    var copy = (UnityEventBase)Activator.CreateInstance(evt.GetType());
                    foreach (var (target, method) in evt.m_PersistentCalls)
                    {
                        copy.m_PersistentCalls.Add(((Object)CloneValue(target, map), method));
                    }
                    return copy;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        newArray.SetValue(CloneValue(array.GetValue(i), map), i);
                    }
                    return newArray;
                case IList list:
                    var newList = (IList)Activator.CreateInstance(list.GetType());
                    foreach (var item in list)
                    {
                        newList.Add(CloneValue(item, map));
                    }
                    return newList;
            }
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum)
            {
                return value;
            }
            // A [Serializable] class or struct: copied field by field.
            var clone = type.IsValueType ? value : Activator.CreateInstance(type, true);
            foreach (var f in Reflect.SerializedFields(type))
            {
                f.SetValue(clone, CloneValue(f.GetValue(value), map));
            }
            return clone;
        }
    }
}

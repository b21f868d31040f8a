// Stand-in for UnityEngine.Object: instance ids, destroyed objects compare equal to null, Destroy at
// the end of the frame, DestroyImmediate at once, Instantiate deep-copies (see StandIn.Cloner).
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public class Object
    {
        private static int s_nextId = 1;
        private readonly int m_InstanceId;
        internal bool m_Destroyed;

        public Object()
        {
            // Unity's scene objects get negative ids, assets positive; only uniqueness matters here.
            m_InstanceId = s_nextId++;
        }

        public virtual string name { get; set; } = "";

        public int GetInstanceID() => m_InstanceId;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.m_Destroyed;
            bool bNull = ReferenceEquals(b, null) || b.m_Destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.m_Destroyed;

        public override bool Equals(object other) => other is Object o ? this == o : other == null && m_Destroyed;

        public override int GetHashCode() => m_InstanceId;

        /// <summary>
        /// Gives the short type name, as "Cube (GameObject)"; Unity writes the full one, "Cube
        /// (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => $"{name} ({GetType().Name})";

        public static void Destroy(Object obj) => Engine.ScheduleDestroy(obj, 0f);

        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Instantiate(original, null, false);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Instantiate(original, parent, false);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Cloner.Instantiate(original, parent, worldPositionStays);

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object FindObjectOfType(Type type) => Engine.FindObjects(type, false).FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object => Engine.FindObjects(typeof(T), false).Cast<T>().ToArray();
    }
}

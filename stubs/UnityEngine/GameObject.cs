// Stand-in for UnityEngine.GameObject: a named node with a Transform and components, active flag,
// layer and tag; component lifecycle is run by StandIn.Engine.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        // A prefab asset (loaded from Resources) is not in the scene: its behaviours never run.
        internal bool m_IsAsset;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, Engine.CreatingAsset) { }

        public GameObject(string name, params Type[] components) : this(name, Engine.CreatingAsset)
        {
            foreach (var t in components)
            {
                AddComponent(t);
            }
        }

        internal GameObject(string name, bool isAsset)
        {
            this.name = name;
            m_IsAsset = isAsset;
            var t = new Transform();
            t.m_GameObject = this;
            m_Components.Add(t);
            if (!isAsset)
            {
                Engine.Register(this);
            }
        }

        public Transform transform => (Transform)m_Components[0];

        public GameObject gameObject => this;

        /// <summary>
        /// Any int is stored here; Unity accepts only layers 0 to 31 and logs an error for a value
        /// outside that range.
        /// </summary>
        public int layer { get; set; }

        public string tag { get; set; } = "Untagged";

        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy => !m_Destroyed && m_ActiveSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            m_ActiveSelf = value;
            Engine.OnActiveChanged(this, wasActive);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
            {
                // A UI object's Transform becomes a RectTransform.
                var old = transform;
                var rt = new RectTransform { m_GameObject = this };
                rt.SetParent(old.parent, false);
                rt.localPosition = old.localPosition;
                rt.localRotation = old.localRotation;
                rt.localScale = old.localScale;
                foreach (var child in old.m_Children.ToArray())
                {
                    child.SetParent(rt, false);
                }
                old.SetParent(null, false);
                m_Components[0] = rt;
                return rt;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            Engine.OnComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type) => m_Components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.m_Destroyed);

        public T[] GetComponents<T>() => m_Components.Where(c => c is T && !c.m_Destroyed).Cast<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            Collect(this, includeInactive, result);
            return result.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            result.AddRange(go.GetComponents<T>());
            foreach (var child in go.transform.m_Children)
            {
                Collect(child.gameObject, includeInactive, result);
            }
        }

        /// <summary>Finds an active scene object by name, or by path ("Root/Child") from a root.</summary>
        public static GameObject Find(string name)
        {
            foreach (var go in Engine.SceneObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (name.Contains('/'))
                {
                    if (go.transform.parent == null && go.transform.Find(name.Substring(name.IndexOf('/') + 1)) is Transform t
                        && go.name == name.Substring(0, name.IndexOf('/')) && t.gameObject.activeInHierarchy)
                    {
                        return t.gameObject;
                    }
                }
                else if (go.name == name)
                {
                    return go;
                }
            }
            return null;
        }
    }
}

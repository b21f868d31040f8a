// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: components of a GameObject;
// enabled state, coroutines, InvokeRepeating and destroyCancellationToken.
using System;
using System.Collections;
using System.Threading;
using StandIn;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;

        public Transform transform => m_GameObject?.transform;

        public override string name
        {
            get => m_GameObject != null ? m_GameObject.name : base.name;
            set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; }
        }

        public bool CompareTag(string t) => m_GameObject.tag == t;

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();

        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();

        public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        [SerializeField]
        internal bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                bool was = isActiveAndEnabled;
                m_Enabled = value;
                Engine.OnEnabledChanged(this, was);
            }
        }

        public bool isActiveAndEnabled => m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal CancellationTokenSource m_DestroyCts;
        internal bool m_Awoken;
        internal bool m_Started;
        internal bool m_OnEnableCalled;

        /// <summary>Cancelled when the behaviour is destroyed.</summary>
        public CancellationToken destroyCancellationToken
        {
            get
            {
                // Read after destruction, this stub hands back a token that is already cancelled;
                // Unity instead throws a MissingReferenceException once the behaviour is
                // destroyed.
                m_DestroyCts ??= new CancellationTokenSource();
                if (m_Destroyed)
                {
                    m_DestroyCts.Cancel();
                }
                return m_DestroyCts.Token;
            }
        }

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutine(routine);

        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.InvokeRepeating(this, methodName, time, repeatRate);
    }
}

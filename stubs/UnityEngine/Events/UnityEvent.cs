// Stand-in for UnityEngine.Events: UnityEvent with runtime listeners and the persistent calls that a
// view (asset JSON) names, e.g. a button's onClick handler.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>
    /// Invoke runs persistent calls first, matching each target's method by name and argument count
    /// and skipping null targets, then a snapshot of the runtime listeners, so changes made during
    /// Invoke apply next time.
    /// </summary>
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        // Calls set up by the asset loader: target object and method name, as Unity's persistent calls.
        internal readonly List<(Object target, string method)> m_PersistentCalls = new List<(Object, string)>();

        protected void InvokePersistent(object[] args)
        {
            foreach (var (target, method) in m_PersistentCalls)
            {
                if (target == null)
                {
                    continue;
                }
                var mi = StandIn.Reflect.FindMethod(target.GetType(), method, args.Length);
                mi?.Invoke(target, mi.GetParameters().Length == 0 ? null : args);
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> m_Listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => m_Listeners.Add(call);

        public void RemoveListener(UnityAction call) => m_Listeners.Remove(call);

        public void Invoke()
        {
            InvokePersistent(Array.Empty<object>());
            foreach (var l in m_Listeners.ToArray())
            {
                l();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> m_Listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => m_Listeners.Add(call);

        public void RemoveListener(UnityAction<T0> call) => m_Listeners.Remove(call);

        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
            foreach (var l in m_Listeners.ToArray())
            {
                l(arg0);
            }
        }
    }
}

// Stand-in for the Unity Input System's actions (UnityEngine.InputSystem): an action raises
// started/performed/canceled as its control moves, as Unity's InputAction does. Its control is moved
// by the host (StandIn.VRDevices); InputActionReference names an action by "Map/Action".
using System;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        private enum Phase { Waiting, Started, Performed, Canceled }

        private Phase m_Phase;
        private float[] m_Value = new float[0];

        internal InputAction(string name)
        {
            this.name = name;
        }

        public string name { get; }

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        /// <summary>
        /// The control takes a new value: leaving rest starts and performs the action, a changed
        /// value performs it again, a return to rest (all zero) cancels it.
        /// </summary>
        internal void SetValue(float[] value)
        {
            bool actuated = value.Any(v => v != 0f);
            bool changed = !value.SequenceEqual(m_Value);
            m_Value = value;
            if (actuated && m_Phase == Phase.Waiting)
            {
                m_Phase = Phase.Started;
                started?.Invoke(new CallbackContext(this));
            }
            if (actuated && (m_Phase == Phase.Started || changed))
            {
                m_Phase = Phase.Performed;
                performed?.Invoke(new CallbackContext(this));
            }
            else if (!actuated && m_Phase != Phase.Waiting)
            {
                m_Phase = Phase.Canceled;
                canceled?.Invoke(new CallbackContext(this));
                m_Phase = Phase.Waiting;
            }
        }

        public struct CallbackContext
        {
            private readonly InputAction m_Action;

            internal CallbackContext(InputAction action)
            {
                m_Action = action;
            }

            public bool performed => m_Action.m_Phase == Phase.Performed;

            /// <summary>The control's value as a float, Vector2, Vector3 or Quaternion (x, y, z, w).</summary>
            public TValue ReadValue<TValue>() where TValue : struct
            {
                var v = new float[4];
                Array.Copy(m_Action.m_Value, v, Math.Min(4, m_Action.m_Value.Length));
                object value = typeof(TValue) == typeof(float) ? v[0]
                    : typeof(TValue) == typeof(Vector2) ? new Vector2(v[0], v[1])
                    : typeof(TValue) == typeof(Vector3) ? new Vector3(v[0], v[1], v[2])
                    : (object)new Quaternion(v[0], v[1], v[2], v[3]);
                return (TValue)value;
            }
        }
    }

    /// <summary>An asset naming one action ("Map/Action") of the project's input actions.</summary>
    public class InputActionReference : ScriptableObject
    {
        [SerializeField]
        private string m_Action = null;

        private InputAction m_Resolved;

        public InputAction action => m_Resolved ??= StandIn.VRDevices.Action(m_Action);
    }
}

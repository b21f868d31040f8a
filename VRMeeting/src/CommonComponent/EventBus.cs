using System;
using System.Collections.Generic;

namespace CommonComponent
{
    /// <summary>
    /// App-wide publish and subscribe by event type: TriggerEvent hands the event to every listener
    /// that started listening for its type and has not stopped.
    /// </summary>
    public static class EventBus
    {
        private static readonly Dictionary<Type, Delegate> listeners = new Dictionary<Type, Delegate>();

        public static void StartListeningEvent<T>(Action<T> listener)
        {
            listeners.TryGetValue(typeof(T), out Delegate current);
            listeners[typeof(T)] = Delegate.Combine(current, listener);
        }

        public static void StopListeningEvent<T>(Action<T> listener)
        {
            listeners.TryGetValue(typeof(T), out Delegate current);
            listeners[typeof(T)] = Delegate.Remove(current, listener);
        }

        public static void TriggerEvent<T>(T theEvent)
        {
            if (listeners.TryGetValue(typeof(T), out Delegate current))
            {
                (current as Action<T>)?.Invoke(theEvent);
            }
        }
    }
}

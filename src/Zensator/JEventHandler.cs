using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zensator
{
    /// <summary>
    /// Named events. Global events carry one argument; target events belong to one object and
    /// carry none. A name may have several listeners, called in registration order.
    /// </summary>
    public static class JEventHandler
    {
        private class TargetListener
        {
            public object Target;
            public string Name;
            public Action Handler;
        }

        private static Dictionary<string, List<Delegate>> _globalListeners = new Dictionary<string, List<Delegate>>();
        private static List<TargetListener> _targetListeners = new List<TargetListener>();

        public static void RegisterEvent<T>(string name, Action<T> handler)
        {
            List<Delegate> listeners;
            if (false == _globalListeners.TryGetValue(name, out listeners))
            {
                listeners = new List<Delegate>();
                _globalListeners.Add(name, listeners);
            }
            listeners.Add(handler);
        }

        public static void RegisterEvent(object target, string name, Action handler)
        {
            _targetListeners.Add(new TargetListener { Target = target, Name = name, Handler = handler });
        }

        /// <summary>
        /// Removes every global listener of this name.
        /// </summary>
        public static void UnregisterEvent(string name)
        {
            _globalListeners.Remove(name);
        }

        /// <summary>
        /// Removes one global listener (JWindow_base's automatic removal, an avatar going away).
        /// </summary>
        public static void UnregisterEvent<T>(string name, Action<T> handler)
        {
            List<Delegate> listeners;
            if (_globalListeners.TryGetValue(name, out listeners))
            {
                listeners.Remove(handler);
            }
        }

        /// <summary>
        /// A null target has nothing registered, so nothing is removed.
        /// </summary>
        public static void UnregisterEvent(object target, string name, Action handler)
        {
            if (null == target)
                return;

            _targetListeners.RemoveAll(l => ReferenceEquals(l.Target, target) && l.Name == name && l.Handler == handler);
        }

        public static void ExecuteEvent<T>(string name, T arg)
        {
            List<Delegate> listeners;
            if (false == _globalListeners.TryGetValue(name, out listeners))
                return;

            // A copy, so handlers may register or unregister while the event runs.
            foreach (Delegate listener in listeners.ToArray())
            {
                Action<T> handler = listener as Action<T>;
                if (null == handler)
                {
                    Debug.LogError(string.Format("[JEventHandler] {0}: a listener does not take {1}", name, typeof(T).Name));
                    continue;
                }
                handler(arg);
            }
        }

        public static void ExecuteEvent(object target, string name)
        {
            foreach (TargetListener listener in _targetListeners.FindAll(l => ReferenceEquals(l.Target, target) && l.Name == name))
            {
                listener.Handler();
            }
        }
    }
}

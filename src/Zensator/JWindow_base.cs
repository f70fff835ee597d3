using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zensator
{
    /// <summary>
    /// When an event handler registered through a window is removed automatically.
    /// </summary>
    public enum eEntityEventAutoRemove
    {
        None,
        Disable,
    }

    /// <summary>
    /// Base of the game's windows: shown with Open, hidden with Close.
    /// </summary>
    public class JWindow_base : MonoBehaviour
    {
        public static string GuiPath;

        // Removals to run on the next OnDisable.
        private List<Action> _removeOnDisable;

        public virtual void Awake()
        {
        }

        public virtual void OnEnable()
        {
        }

        public virtual void OnDisable()
        {
            if (null == _removeOnDisable)
                return;

            foreach (Action remove in _removeOnDisable)
            {
                remove();
            }
            _removeOnDisable.Clear();
        }

        public virtual void Open()
        {
            gameObject.SetActive(true);
        }

        public virtual void Close()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Registers a global event handler. With Disable, only this handler is unregistered
        /// when the window is disabled.
        /// </summary>
        protected void RegisterGlobalEvent<T>(string eventName, Action<T> handler, eEntityEventAutoRemove autoRemove)
        {
            JEventHandler.RegisterEvent(eventName, handler);

            if (eEntityEventAutoRemove.Disable == autoRemove)
            {
                if (null == _removeOnDisable)
                {
                    _removeOnDisable = new List<Action>();
                }
                _removeOnDisable.Add(() => JEventHandler.UnregisterEvent(eventName, handler));
            }
        }
    }
}

// Stand-in for the Unity engine's UnityEvent and UnityAction (UnityEngine.Events): events whose
// runtime listeners really run on Invoke. Listeners are not copied when an object is cloned.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] private List<Delegate> m_Listeners;

        protected void AddDelegate(Delegate call)
        {
            if (call == null) return;
            if (m_Listeners == null) m_Listeners = new List<Delegate>();
            m_Listeners.Add(call);
        }

        protected void RemoveDelegate(Delegate call)
        {
            if (m_Listeners == null) return;
            int i = m_Listeners.IndexOf(call);
            if (i >= 0) m_Listeners.RemoveAt(i);
        }

        // A copy, so a listener that adds or removes listeners does not disturb this call.
        protected Delegate[] Listeners()
        {
            return m_Listeners == null ? Array.Empty<Delegate>() : m_Listeners.ToArray();
        }

        public void RemoveAllListeners()
        {
            if (m_Listeners != null) m_Listeners.Clear();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddDelegate(call); }
        public void RemoveListener(UnityAction call) { RemoveDelegate(call); }

        public void Invoke()
        {
            foreach (Delegate d in Listeners()) ((UnityAction)d)();
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddDelegate(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveDelegate(call); }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in Listeners()) ((UnityAction<T0>)d)(arg0);
        }
    }
}

// Stand-in for UnityEngine.Events: UnityEvent with none, one or two arguments, and the UnityAction delegates.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>Keeps the listeners added at run time; Invoke calls a copy of the list, so listeners may add or remove others.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        List<Delegate> _listeners = new List<Delegate>();

        protected void AddCall(Delegate call) { if (call != null) _listeners.Add(call); }
        protected void RemoveCall(Delegate call) => _listeners.RemoveAll(d => d.Equals(call));
        protected Delegate[] Calls() => _listeners.ToArray();
        public void RemoveAllListeners() => _listeners.Clear();

        /// <summary>An instantiated copy gets its own event without the run-time listeners, as in the engine.</summary>
        internal UnityEventBase CopyWithoutListeners()
        {
            var copy = (UnityEventBase)MemberwiseClone();
            copy._listeners = new List<Delegate>();
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);
        public void RemoveListener(UnityAction call) => RemoveCall(call);
        public void Invoke() { foreach (UnityAction call in Calls()) call(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveCall(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in Calls()) call(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0, T1> call) => RemoveCall(call);
        public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> call in Calls()) call(arg0, arg1); }
    }
}

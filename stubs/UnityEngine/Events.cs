// Stand-in for the Unity engine's UnityEngine.Events: UnityAction delegates and UnityEvent with
// runtime listeners. Invoke calls the listeners present when it starts (one added meanwhile
// runs from the next Invoke on). Nothing is wired from scene files, so there are no persistent
// listeners; a copy made by Instantiate starts with no listeners, as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    [Serializable]
    public abstract class UnityEventBase
    {
        /// The listeners, with the event that owns them: a field-by-field copy of the event (as
        /// Instantiate makes) shares the object but not the owner, and so starts empty.
        sealed class Calls
        {
            internal readonly UnityEventBase owner;
            internal readonly List<Delegate> list = new List<Delegate>();
            internal Calls(UnityEventBase owner) { this.owner = owner; }
        }

        Calls calls_;

        List<Delegate> Listeners
        {
            get
            {
                if (calls_ == null || !ReferenceEquals(calls_.owner, this)) calls_ = new Calls(this);
                return calls_.list;
            }
        }

        protected void AddCall(Delegate call) { if (call != null) Listeners.Add(call); }
        /// Removes every registration of the listener (same target and method), as Unity does.
        protected void RemoveCall(Delegate call) { if (call != null) Listeners.RemoveAll(d => d.Equals(call)); }
        /// The listeners present now; Invoke calls these.
        protected Delegate[] CurrentCalls() { return Listeners.ToArray(); }

        public void RemoveAllListeners() { Listeners.Clear(); }
        /// How many listeners are registered (not in Unity; the player shows whether a control
        /// is wired).
        public int ListenerCount { get { return Listeners.Count; } }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }
        public void Invoke() { foreach (Delegate d in CurrentCalls()) ((UnityAction)d)(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }
        public void Invoke(T0 arg0) { foreach (Delegate d in CurrentCalls()) ((UnityAction<T0>)d)(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { RemoveCall(call); }
        public void Invoke(T0 arg0, T1 arg1) { foreach (Delegate d in CurrentCalls()) ((UnityAction<T0, T1>)d)(arg0, arg1); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0, T1, T2> call) { RemoveCall(call); }
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { foreach (Delegate d in CurrentCalls()) ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2); }
    }
}

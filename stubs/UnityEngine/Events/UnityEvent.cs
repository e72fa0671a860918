// Stand-in for UnityEngine.Events (engine stand-in; no Unity here): UnityEvents invoke their
// listeners in the order they were added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public abstract class UnityEventBase
    {
        /// <summary>
        /// Only listeners added at run time exist here: there are no persistent inspector-set
        /// calls, and no RemoveAllListeners, which Unity's UnityEventBase has.
        /// </summary>
        private protected readonly List<Delegate> listeners = new List<Delegate>();

        private protected void Add(Delegate call)
        {
            if (call != null) listeners.Add(call);
        }

        private protected void Remove(Delegate call)
        {
            int index = listeners.LastIndexOf(call);
            if (index >= 0) listeners.RemoveAt(index);
        }

        private protected void Raise(params object[] args)
        {
            foreach (Delegate call in listeners.ToArray())
            {
                try
                {
                    call.DynamicInvoke(args);
                }
                catch (System.Reflection.TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() => Raise();
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) => Raise(arg0);
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1) => Raise(arg0, arg1);
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) => Raise(arg0, arg1, arg2);
    }
}

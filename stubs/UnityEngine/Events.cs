// Stand-in for UnityEngine.Events (engine API, own code): UnityAction delegates and UnityEvent listener lists.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        /// <summary>
        /// Only listeners added from code are kept; persistent calls set up in Unity's inspector
        /// are neither stored nor invoked here.
        /// </summary>
        [NonSerialized] internal readonly List<Delegate> listeners = new List<Delegate>();

        internal void Add(Delegate d)
        {
            if (d != null)
            {
                listeners.Add(d);
            }
        }

        internal void Remove(Delegate d)
        {
            listeners.RemoveAll(x => x.Equals(d));
        }

        internal Delegate[] Snapshot()
        {
            return listeners.ToArray();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            Remove(call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in Snapshot())
            {
                call();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            Remove(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Snapshot())
            {
                call(arg0);
            }
        }
    }
}

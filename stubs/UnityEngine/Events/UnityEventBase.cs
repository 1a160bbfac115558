// Stand-in for UnityEngine.Events.UnityEventBase: the listener list shared by all UnityEvents (runtime listeners only; there are no Inspector ones).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized]
        private List<Delegate> calls;

        private List<Delegate> listeners => calls ?? (calls = new List<Delegate>());

        internal void AddCall(Delegate call)
        {
            if (call != null)
            {
                listeners.Add(call);
            }
        }

        internal Delegate[] GetCalls()
        {
            return listeners.ToArray();
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }
    }
}

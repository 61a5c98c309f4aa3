// Stand-in for the Unity engine: UnityEvent calls its listeners on Invoke.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        Action _listeners;

        internal void AddListener(Action a)
        {
            _listeners += a;
        }

        public void Invoke()
        {
            if (_listeners != null)
            {
                _listeners();
            }
        }
    }
}

// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour, with the lifecycle messages
// (Awake, OnEnable, Start, Update, FixedUpdate, OnDisable, OnDestroy) found by name, Invoke and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal bool Awoken, Started, OnEnableCalled;

        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public string tag
        {
            get { return gameObject.tag; }
            set { gameObject.tag = value; }
        }

        public Animation animation { get { return GetComponent<Animation>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>();
        }

        internal virtual bool IsEnabled
        {
            get { return true; }
        }

        /// <summary>
        /// Brings the messages up to date with the object's state: Awake once the object is active, then
        /// OnEnable or OnDisable when being active and enabled changes.
        /// </summary>
        internal void RefreshState()
        {
            if (IsDestroyed || gameObject == null || EngineHost.Loading)
            {
                return;
            }
            bool active = gameObject.activeInHierarchy;
            if (active && !Awoken)
            {
                Awoken = true;
                Messages.Call(this, "Awake");
            }
            bool run = active && IsEnabled && !IsDestroyed;
            if (run && !OnEnableCalled)
            {
                OnEnableCalled = true;
                Messages.Call(this, "OnEnable");
            }
            else if (!run && OnEnableCalled)
            {
                OnEnableCalled = false;
                Messages.Call(this, "OnDisable");
                if (!gameObject.activeInHierarchy)
                {
                    EngineHost.StopCoroutines(this, null);
                }
            }
        }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled != value)
                {
                    _enabled = value;
                    RefreshState();
                }
            }
        }

        internal override bool IsEnabled
        {
            get { return _enabled; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public void Invoke(string methodName, float time)
        {
            EngineHost.AddInvoke(this, methodName, time, -1);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            EngineHost.AddInvoke(this, methodName, time, repeatRate);
        }

        /// <summary>
        /// Unity also has CancelInvoke() without arguments, which cancels every Invoke on the
        /// script; it is missing here.
        /// </summary>
        public void CancelInvoke(string methodName)
        {
            EngineHost.CancelInvoke(this, methodName);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return EngineHost.StartCoroutine(this, routine, null);
        }

        /// <summary>
        /// Only a method without parameters is found, and Unity's StartCoroutine(string, object)
        /// overload, which passes one value, is missing.
        /// </summary>
        public Coroutine StartCoroutine(string methodName)
        {
            var routine = Messages.Call(this, methodName) as IEnumerator;
            return routine == null ? null : EngineHost.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(string methodName)
        {
            EngineHost.StopCoroutines(this, methodName);
        }

        public void StopAllCoroutines()
        {
            EngineHost.StopCoroutines(this, null);
        }
    }

    /// <summary>
    /// Finds methods by name whatever their access, walking up the class chain, as Unity does for messages.
    /// </summary>
    internal static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> _cache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo Find(Type type, string name, int parameters)
        {
            var key = (type, name, parameters);
            MethodInfo found;
            if (_cache.TryGetValue(key, out found))
            {
                return found;
            }
            for (var t = type; t != null && t != typeof(Object) && found == null; t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == parameters && !m.ContainsGenericParameters)
                    {
                        found = m;
                        break;
                    }
                }
            }
            _cache[key] = found;
            return found;
        }

        /// <summary>
        /// Calls the method without parameters; one that throws is logged and the frame goes on.
        /// </summary>
        internal static object Call(Component target, string name)
        {
            var m = Find(target.GetType(), name, 0);
            return m == null ? null : Invoke(target, m, null);
        }

        internal static object Invoke(Component target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(m.DeclaringType.Name + "." + m.Name + ": " + e.InnerException);
                return null;
            }
        }
    }
}

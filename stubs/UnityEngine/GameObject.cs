// Stand-in for the Unity engine: GameObject, a named holder of components in the scene.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal bool KeepOnLoad;
        bool _activeSelf = true;
        string _tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            EngineHost.Objects.Add(this);
            transform = AddComponent<Transform>();
        }

        public Transform transform { get; private set; }

        public GameObject gameObject
        {
            get { return this; }
        }

        public string tag
        {
            get { return _tag; }
            // Any string is accepted here, while Unity throws when the tag is not defined in the
            // project's tag list.
            set { _tag = value; }
        }

        /// <summary>
        /// Any value is stored, while Unity accepts only layers 0 to 31.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        internal bool activeInHierarchy
        {
            get
            {
                var parent = transform == null ? null : transform.parent;
                return _activeSelf && !IsDestroyed && (parent == null || parent.gameObject.activeInHierarchy);
            }
        }

        public Animation animation { get { return GetComponent<Animation>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

        /// <summary>
        /// On an active object Awake and OnEnable run at once; on an inactive one they wait for activation.
        /// Components that the type requires are added first.
        /// </summary>
        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (required.Type != null && !required.Type.IsAbstract && GetComponent(required.Type) == null)
                {
                    AddComponent(required.Type);
                }
            }
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            Components.Add(component);
            component.RefreshState();
            return component;
        }

        internal Component GetComponent(Type type)
        {
            foreach (var c in Components)
            {
                if (!c.IsDestroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponent<T>()
        {
            var c = GetComponent(typeof(T));
            return c == null ? default(T) : (T)(object)c;
        }

        public T[] GetComponents<T>()
        {
            var found = new List<T>();
            foreach (var c in Components)
            {
                if (!c.IsDestroyed && c is T)
                {
                    found.Add((T)(object)c);
                }
            }
            return found.ToArray();
        }

        /// <summary>
        /// Looks at this object, then at its active children depth first.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy)
            {
                return default(T);
            }
            var own = GetComponent<T>();
            if (own != null)
            {
                return own;
            }
            for (int i = 0; i < transform.childCount; i++)
            {
                var found = transform.GetChild(i).gameObject.GetComponentInChildren<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
            {
                return;
            }
            _activeSelf = value;
            RefreshTree();
        }

        internal void RefreshTree()
        {
            foreach (var c in Components.ToArray())
            {
                c.RefreshState();
            }
            foreach (var child in transform.Children.ToArray())
            {
                child.gameObject.RefreshTree();
            }
        }

        /// <summary>
        /// Calls the method on every component of this active object that has it: one taking the value,
        /// or else one without parameters.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            if (!activeInHierarchy)
            {
                return;
            }
            // With no receiving method nothing happens, while Unity's SendMessage logs an error by
            // default when no component has it.
            foreach (var c in Components.ToArray())
            {
                if (c.IsDestroyed)
                {
                    continue;
                }
                var m = Messages.Find(c.GetType(), methodName, 1);
                object result = null;
                if (m != null && (value == null ? !m.GetParameters()[0].ParameterType.IsValueType : m.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
                {
                    result = Messages.Invoke(c, m, new[] { value });
                }
                else if ((m = Messages.Find(c.GetType(), methodName, 0)) != null)
                {
                    result = Messages.Invoke(c, m, null);
                }
                // A method that returns IEnumerator runs as a coroutine, as with Unity's messages and animation events.
                if (result is System.Collections.IEnumerator routine && c is MonoBehaviour behaviour)
                {
                    behaviour.StartCoroutine(routine);
                }
            }
        }

        /// <summary>
        /// Finds an active object by name, or by a path from a root object ("Root/Child").
        /// </summary>
        public static GameObject Find(string name)
        {
            var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
            foreach (var go in EngineHost.Objects)
            {
                if (go.IsDestroyed || !go.activeInHierarchy || go.name != parts[0] || (parts.Length > 1 && go.transform.parent != null))
                {
                    continue;
                }
                if (parts.Length == 1)
                {
                    return go;
                }
                var child = go.transform.FindChild(parts[1]);
                if (child != null && child.gameObject.activeInHierarchy)
                {
                    return child.gameObject;
                }
            }
            return null;
        }
    }
}

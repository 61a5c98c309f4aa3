// Stand-in for the Unity engine: the player loop, Time, Invoke, coroutines, deferred Destroy and level loads.
// EngineHost is the host's side: the example and the tests build a scene in code and run its frames here.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour Owner;
        internal IEnumerator Routine;
        internal string Name;
        internal object Waiting;
        internal float ResumeAt;
        internal int ResumeFrame;
        internal bool Done;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame
    {
    }

    internal static class EngineHost
    {
        class Invocation
        {
            internal MonoBehaviour Owner;
            internal string Method;
            internal float At, Repeat;
        }

        const float Epsilon = 1e-4f;

        internal static float DeltaTime = 0.02f;
        internal static int Frame;
        /// <summary>
        /// While the host builds a scene, Awake and OnEnable wait, as they do while Unity loads one;
        /// Loaded() then runs them object by object.
        /// </summary>
        internal static bool Loading;
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Action> ResetHooks = new List<Action>();
        internal static readonly List<string> LoadedLevels = new List<string>();
        internal static event Action Updating;

        static readonly List<Object> _pendingDestroy = new List<Object>();
        static readonly List<Invocation> _invokes = new List<Invocation>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static string _pendingLevel;

        /// <summary>
        /// Runs one frame: pending Starts, FixedUpdate, Update, the static stand-ins, due Invokes,
        /// coroutines, then the end of the frame (WaitForEndOfFrame, deferred Destroys, a level load).
        /// </summary>
        internal static void Step()
        {
            Frame++;
            Time.deltaTime = DeltaTime;
            // Each frame advances time by the fixed DeltaTime, not by real elapsed time as Unity's
            // does.
            Time.time += DeltaTime;
            foreach (var c in Running())
            {
                if (!c.Started && Runs(c))
                {
                    c.Started = true;
                    Messages.Call(c, "Start");
                }
            }
            // FixedUpdate runs exactly once per frame, just before Update, and reads the same
            // deltaTime; Unity runs it zero or more times per frame at Time.fixedDeltaTime.
            foreach (var message in new[] { "FixedUpdate", "Update" })
            {
                foreach (var c in Running())
                {
                    if (c.Started && Runs(c))
                    {
                        Messages.Call(c, message);
                    }
                }
            }
            Updating?.Invoke();
            RunInvokes();
            RunCoroutines(false);
            RunCoroutines(true);
            while (_pendingDestroy.Count > 0)
            {
                var o = _pendingDestroy[0];
                _pendingDestroy.RemoveAt(0);
                DestroyNow(o);
            }
            // The load only tears the scene down: no objects of the new level are made and
            // OnLevelWasLoaded is not sent, unlike Unity.
            if (_pendingLevel != null)
            {
                string level = _pendingLevel;
                _pendingLevel = null;
                foreach (var go in Objects.ToArray())
                {
                    if (!go.transform.Root().gameObject.KeepOnLoad)
                    {
                        DestroyNow(go);
                    }
                }
                Application.loadedLevelName = level;
                LoadedLevels.Add(level);
                Debug.Log("Level loaded: " + level);
            }
        }

        /// <summary>
        /// Runs frames until the given engine time has passed.
        /// </summary>
        internal static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / DeltaTime));
            for (int i = 0; i < frames; i++)
            {
                Step();
            }
        }

        /// <summary>
        /// Clears the engine between runs: every object is destroyed (OnDisable, OnDestroy), time starts
        /// again, and each static stand-in clears its own state through ResetHooks.
        /// </summary>
        internal static void Reset()
        {
            for (int pass = 0; pass < 3 && Objects.Count > 0; pass++)
            {
                foreach (var go in Objects.ToArray())
                {
                    DestroyNow(go);
                }
            }
            foreach (var go in Objects)
            {
                go.IsDestroyed = true;
                go.Components.ForEach(c => c.IsDestroyed = true);
            }
            Objects.Clear();
            _pendingDestroy.Clear();
            _invokes.Clear();
            _coroutines.Clear();
            _pendingLevel = null;
            Loading = false;
            LoadedLevels.Clear();
            Application.loadedLevelName = "";
            Frame = 0;
            Time.time = 0;
            Time.deltaTime = DeltaTime;
            foreach (var hook in ResetHooks.ToArray())
            {
                hook();
            }
        }

        internal static void Loaded()
        {
            Loading = false;
            foreach (var go in Objects.ToArray())
            {
                if (!go.IsDestroyed)
                {
                    go.RefreshTree();
                }
            }
        }

        internal static void LoadLevel(string name)
        {
            _pendingLevel = name;
        }

        static List<Component> Running()
        {
            var all = new List<Component>();
            foreach (var go in Objects.ToArray())
            {
                if (!go.IsDestroyed && go.activeInHierarchy)
                {
                    all.AddRange(go.Components);
                }
            }
            return all;
        }

        static bool Runs(Component c)
        {
            return !c.IsDestroyed && c.IsEnabled && c.gameObject.activeInHierarchy;
        }

        internal static void Destroy(Object o)
        {
            // A Transform is dropped without a message, whereas Unity refuses it and logs an
            // error.
            if (!Object.IsNull(o) && !(o is Transform) && !_pendingDestroy.Contains(o))
            {
                _pendingDestroy.Add(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (Object.IsNull(o))
            {
                return;
            }
            var go = o as GameObject;
            if (go == null)
            {
                DestroyComponent((Component)o);
                return;
            }
            var tree = new List<GameObject>();
            Collect(go, tree);
            foreach (var g in tree)
            {
                foreach (var c in g.Components.ToArray())
                {
                    if (c.OnEnableCalled)
                    {
                        c.OnEnableCalled = false;
                        Messages.Call(c, "OnDisable");
                    }
                }
            }
            foreach (var g in tree)
            {
                foreach (var c in g.Components.ToArray())
                {
                    DestroyComponent(c);
                }
                g.IsDestroyed = true;
                Objects.Remove(g);
            }
            var parent = go.transform.parent;
            if (parent != null)
            {
                parent.Children.Remove(go.transform);
            }
        }

        static void Collect(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (var child in go.transform.Children)
            {
                Collect(child.gameObject, tree);
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c.IsDestroyed)
            {
                return;
            }
            if (c.OnEnableCalled)
            {
                c.OnEnableCalled = false;
                Messages.Call(c, "OnDisable");
            }
            if (c.Awoken)
            {
                Messages.Call(c, "OnDestroy");
            }
            c.IsDestroyed = true;
            if (!(c is Transform))
            {
                c.gameObject.Components.Remove(c);
            }
            StopCoroutines(c, null);
            _invokes.RemoveAll(i => i.Owner == (object)c);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            _invokes.Add(new Invocation { Owner = owner, Method = method, At = Time.time + time, Repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            _invokes.RemoveAll(i => i.Owner == (object)owner && i.Method == method);
        }

        static void RunInvokes()
        {
            foreach (var i in _invokes.ToArray())
            {
                if (!_invokes.Contains(i) || i.At > Time.time + Epsilon)
                {
                    continue;
                }
                if (i.Repeat > 0)
                {
                    i.At += i.Repeat;
                }
                else
                {
                    _invokes.Remove(i);
                }
                if (!i.Owner.IsDestroyed)
                {
                    Messages.Call(i.Owner, i.Method);
                }
            }
        }

        /// <summary>
        /// A coroutine runs to its first yield at once; it cannot start on an inactive object.
        /// </summary>
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (owner.IsDestroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine { Owner = owner, Routine = routine, Name = name };
            _coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(Component owner, string name)
        {
            foreach (var c in _coroutines.ToArray())
            {
                if (c.Owner == (object)owner && (name == null || c.Name == name))
                {
                    c.Done = true;
                    _coroutines.Remove(c);
                }
            }
        }

        static void Advance(Coroutine c)
        {
            bool moved;
            try
            {
                moved = c.Routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(c.Owner.GetType().Name + " coroutine: " + e);
                moved = false;
            }
            if (!moved)
            {
                c.Done = true;
                _coroutines.Remove(c);
                return;
            }
            c.Waiting = c.Routine.Current;
            c.ResumeFrame = Frame + 1;
            var wait = c.Waiting as WaitForSeconds;
            if (wait != null)
            {
                c.ResumeAt = Time.time + wait.Seconds;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in _coroutines.ToArray())
            {
                if (c.Done || c.Owner.IsDestroyed)
                {
                    _coroutines.Remove(c);
                    continue;
                }
                if (c.Waiting is WaitForEndOfFrame ? endOfFrame && c.ResumeFrame <= Frame + 1 : !endOfFrame && Ready(c))
                {
                    Advance(c);
                }
            }
        }

        static bool Ready(Coroutine c)
        {
            if (c.Waiting is WaitForSeconds)
            {
                return Time.time + Epsilon >= c.ResumeAt;
            }
            if (c.Waiting is Coroutine)
            {
                return ((Coroutine)c.Waiting).Done;
            }
            if (c.Waiting is WWW)
            {
                return ((WWW)c.Waiting).isDone;
            }
            return Frame >= c.ResumeFrame;
        }
    }
}

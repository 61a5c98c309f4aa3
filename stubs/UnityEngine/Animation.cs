// Stand-in for the Unity engine: the legacy Animation component with its clips, curves, events and
// states, and Animator.Play. Curves are sampled linearly (tangents are ignored); only Transform
// localPosition, localScale and localRotation curves are applied.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Keyframe
    {
        internal float time, value;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f)
        {
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
        }
    }

    public class AnimationCurve
    {
        internal readonly Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys ?? new Keyframe[0];
        }

        internal float Evaluate(float t)
        {
            if (keys.Length == 0)
                return 0f;
            if (t <= keys[0].time)
                return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                Keyframe a = keys[i - 1], b = keys[i];
                if (t <= b.time)
                    return a.value + (b.value - a.value) * (t - a.time) / (b.time - a.time);
            }
            return keys[keys.Length - 1].value;
        }
    }

    public class AnimationEvent
    {
        public float time { get; set; }
        public string functionName { get; set; }
    }

    public class AnimationClip : Object
    {
        // Kind: 0 localPosition, 1 localScale, 2 localRotation; axis: 0..3 for x, y, z, w.
        internal readonly List<(string path, int kind, int axis, AnimationCurve curve)> curves =
            new List<(string, int, int, AnimationCurve)>();
        internal readonly List<AnimationEvent> events = new List<AnimationEvent>();
        internal bool loop;
        float? _length;

        public AnimationClip()
        {
        }

        // The last key or event time, unless the host set it.
        internal float length
        {
            get
            {
                if (_length.HasValue)
                    return _length.Value;
                float l = 0f;
                foreach (var c in curves)
                    if (c.curve.keys.Length > 0)
                        l = Math.Max(l, c.curve.keys[c.curve.keys.Length - 1].time);
                foreach (AnimationEvent e in events)
                    l = Math.Max(l, e.time);
                return l;
            }
            set { _length = value; }
        }

        internal static AnimationClip Make(float length, bool loop = false)
        {
            return new AnimationClip { length = length, loop = loop };
        }

        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            string p = propertyName.StartsWith("m_") ? propertyName.Substring(2) : propertyName;
            int dot = p.LastIndexOf('.');
            if (dot < 0 || dot != p.Length - 2)
                return;
            int kind = Array.IndexOf(new[] { "localposition", "localscale", "localrotation" }, p.Substring(0, dot).ToLowerInvariant());
            int axis = "xyzw".IndexOf(p[dot + 1]);
            if (kind >= 0 && axis >= 0)
                curves.Add((relativePath ?? "", kind, axis, curve));
        }

        public void AddEvent(AnimationEvent e)
        {
            int i = events.Count;
            while (i > 0 && events[i - 1].time > e.time)
                i--;
            events.Insert(i, e);
        }
    }

    public class AnimationState
    {
        internal readonly string name;
        internal AnimationClip clip;
        internal float time;
        internal bool playing, clone;

        internal AnimationState(string name, AnimationClip clip)
        {
            this.name = name;
            this.clip = clip;
            speed = 1f;
        }

        public float speed { get; set; }
    }

    public class Animation : Behaviour
    {
        readonly List<AnimationState> _states = new List<AnimationState>();
        readonly List<AnimationState> _queue = new List<AnimationState>();
        AnimationClip _clip;

        // The default clip: the one set by the host, else the first added.
        internal AnimationClip clip
        {
            get { return _clip ?? (_states.Count > 0 ? _states[0].clip : null); }
            set { _clip = value; }
        }

        public AnimationState this[string n]
        {
            get { return _states.Find(s => !s.clone && s.name == n); }
        }

        public bool isPlaying
        {
            get { return _states.Exists(s => s.playing); }
        }

        public void AddClip(AnimationClip c, string n)
        {
            AnimationState s = this[n];
            if (s != null)
            {
                s.clip = c;
                s.time = 0f;
            }
            else
                _states.Add(new AnimationState(n, c));
        }

        public void RemoveClip(string n)
        {
            AnimationState s = this[n];
            if (s == null)
                return;
            _states.Remove(s);
            if (_clip == s.clip)
                _clip = null;
        }

        public AnimationClip GetClip(string n)
        {
            AnimationState s = this[n];
            return s == null ? null : s.clip;
        }

        public bool Play()
        {
            AnimationClip c = clip;
            if (c == null)
                return false;
            AnimationState s = _states.Find(x => !x.clone && x.clip == c);
            if (s == null)
                _states.Add(s = new AnimationState(c.name, c));
            return Play(s.name);
        }

        // Stops the other clips; a clip already playing goes on without rewinding.
        public bool Play(string n)
        {
            AnimationState s = this[n];
            if (s == null)
                return false;
            foreach (AnimationState o in _states.ToArray())
                if (o != s)
                    StopState(o);
            Begin(s);
            return true;
        }

        public void CrossFade(string n, float fadeLength)
        {
            // No fade in this stub: the clip starts at once and the others stop. Unity blends
            // between them over fadeLength.
            Play(n);
        }

        public void Blend(string n)
        {
            // Starts the clip without weighting it in. Unity's Blend fades the clip's weight
            // toward its target instead.
            AnimationState s = this[n];
            if (s != null)
                Begin(s);
        }

        // A copy of the clip's state that starts once nothing else plays.
        public AnimationState PlayQueued(string n)
        {
            AnimationState s = this[n];
            if (s == null)
                return null;
            AnimationState q = new AnimationState(n, s.clip) { clone = true, speed = s.speed };
            if (isPlaying)
                _queue.Add(q);
            else
            {
                _states.Add(q);
                Begin(q);
            }
            return q;
        }

        public void Stop()
        {
            _queue.Clear();
            foreach (AnimationState s in _states.ToArray())
                StopState(s);
        }

        public void Stop(string n)
        {
            foreach (AnimationState s in _states.ToArray())
                if (s.name == n)
                    StopState(s);
        }

        public bool IsPlaying(string n)
        {
            return _states.Exists(s => s.playing && s.name == n);
        }

        public IEnumerator GetEnumerator()
        {
            return _states.ToArray().GetEnumerator();
        }

        void Begin(AnimationState s)
        {
            if (!s.playing)
            {
                s.time = 0f;
                s.playing = true;
                Sample(s);
            }
        }

        void StopState(AnimationState s)
        {
            s.playing = false;
            s.time = 0f;
            if (s.clone)
                _states.Remove(s);
        }

        void Update()
        {
            float dt = Time.deltaTime;
            foreach (AnimationState s in _states.ToArray())
                if (s.playing && _states.Contains(s))
                    Advance(s, dt);
            if (_queue.Count > 0 && !isPlaying)
            {
                AnimationState q = _queue[0];
                _queue.RemoveAt(0);
                _states.Add(q);
                Begin(q);
            }
        }

        // Moves the state on, samples its curves, then sends the events passed on the way.
        void Advance(AnimationState s, float dt)
        {
            AnimationClip c = s.clip;
            float from = s.time, to = from + dt * s.speed, len = c.length;
            // A zero or negative speed leaves the state where it is. In Unity a negative speed
            // plays the clip backwards.
            if (to <= from)
                return;
            List<string> fire = new List<string>();
            bool fromStart = from == 0f;
            while (c.loop && len > 0f && to >= len)
            {
                Collect(c, from, len, fromStart, fire);
                from = 0f;
                to -= len;
                fromStart = false;
            }
            bool ends = !c.loop && to >= len;
            if (ends)
                to = len;
            Collect(c, from, to, fromStart, fire);
            s.time = to;
            Sample(s);
            if (ends)
                StopState(s);
            foreach (string f in fire)
                gameObject.SendMessage(f, null);
        }

        static void Collect(AnimationClip c, float from, float to, bool fromStart, List<string> fire)
        {
            foreach (AnimationEvent e in c.events)
                if ((e.time > from || fromStart && e.time == from) && e.time <= to)
                    fire.Add(e.functionName);
        }

        void Sample(AnimationState s)
        {
            Dictionary<Transform, Quaternion> rotations = null;
            foreach (var b in s.clip.curves)
            {
                Transform t = b.path.Length == 0 ? transform : transform.FindChild(b.path);
                if (t == null)
                    continue;
                float v = b.curve.Evaluate(s.time);
                if (b.kind == 0)
                    t.localPosition = With(t.localPosition, b.axis, v);
                else if (b.kind == 1)
                    t.localScale = With(t.localScale, b.axis, v);
                else
                {
                    if (rotations == null)
                        rotations = new Dictionary<Transform, Quaternion>();
                    Quaternion q;
                    if (!rotations.TryGetValue(t, out q))
                        q = t.localRotation;
                    if (b.axis == 0) q.x = v;
                    else if (b.axis == 1) q.y = v;
                    else if (b.axis == 2) q.z = v;
                    else q.w = v;
                    rotations[t] = q;
                }
            }
            if (rotations == null)
                return;
            foreach (KeyValuePair<Transform, Quaternion> r in rotations)
            {
                Quaternion q = r.Value;
                float m = MathF.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
                r.Key.localRotation = m < 1e-6f ? new Quaternion(0f, 0f, 0f, 1f) : new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
            }
        }

        static Vector3 With(Vector3 v, int axis, float f)
        {
            if (axis == 0) v.x = f;
            else if (axis == 1) v.y = f;
            else v.z = f;
            return v;
        }
    }

    public class Animator : Behaviour
    {
        internal string PlayedState;

        public void Play(string stateName, int layer, float normalizedTime)
        {
            // Only the state name is recorded; the layer and normalizedTime are ignored, and
            // nothing is animated.
            PlayedState = stateName;
        }
    }
}

// Stand-in for the HOTween tweening plugin: tweens fields and properties (float, Vector3, Quaternion, Color)
// of any object from their value at the start to the end value, advanced by the engine's frames.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins.Core;

namespace Holoville.HOTween
{
    public enum EaseType
    {
        Linear = 0,
        EaseInSine = 1
    }

    public static class TweenDelegate
    {
        public delegate void TweenCallback();
    }

    public class TweenParms
    {
        internal readonly List<KeyValuePair<string, object>> props = new List<KeyValuePair<string, object>>();
        internal EaseType ease;
        internal TweenDelegate.TweenCallback onComplete;

        public TweenParms()
        {
        }

        public TweenParms Prop(string p, object endVal)
        {
            props.Add(new KeyValuePair<string, object>(p, endVal));
            return this;
        }

        public TweenParms Prop(string p, ABSTweenPlugin plugin)
        {
            props.Add(new KeyValuePair<string, object>(p, plugin));
            return this;
        }

        public TweenParms Ease(EaseType e)
        {
            ease = e;
            return this;
        }

        public TweenParms OnComplete(TweenDelegate.TweenCallback f)
        {
            onComplete = f;
            return this;
        }
    }

    public class Tweener : ABSTweenComponent
    {
        internal sealed class PropTween
        {
            internal Func<object> get;
            internal Action<object> set;
            internal object from, to;
            internal bool onlyX;
        }

        internal object target;
        internal float duration, elapsed;
        internal TweenParms parms;
        internal readonly List<PropTween> props = new List<PropTween>();

        internal Tweener()
        {
        }

        // Advances by dt; true once the end is reached.
        internal bool Advance(float dt)
        {
            elapsed += dt;
            float t = duration <= 0 ? 1 : Math.Min(1, elapsed / duration);
            float e = parms.ease == EaseType.EaseInSine ? 1 - (float)Math.Cos(t * Math.PI / 2) : t;
            foreach (var p in props)
            {
                if (p.onlyX)
                {
                    var now = (Vector3)p.get();
                    p.set(new Vector3(HOTween.Lerp(((Vector3)p.from).x, (float)p.to, e), now.y, now.z));
                }
                else
                {
                    p.set(HOTween.Lerp(p.from, p.to, e));
                }
            }
            return t >= 1;
        }
    }

    public static class HOTween
    {
        private static readonly List<Tweener> tweens = new List<Tweener>();

        static HOTween()
        {
            EngineHost.Updating += Tick;
            EngineHost.ResetHooks.Add(() => tweens.Clear());
        }

        public static Tweener To(object target, float duration, TweenParms p)
        {
            var tw = new Tweener { target = target, duration = duration, parms = p };
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (var kv in p.props)
            {
                var pt = new Tweener.PropTween();
                PropertyInfo pi = target.GetType().GetProperty(kv.Key, flags);
                if (pi != null)
                {
                    pt.get = () => pi.GetValue(target);
                    pt.set = v => pi.SetValue(target, v);
                }
                else
                {
                    FieldInfo fi = target.GetType().GetField(kv.Key, flags);
                    pt.get = () => fi.GetValue(target);
                    pt.set = v => fi.SetValue(target, v);
                }
                pt.from = pt.get();
                var plugin = kv.Value as ABSTweenPlugin;
                pt.to = plugin != null ? plugin.end : kv.Value;
                pt.onlyX = plugin != null && plugin.onlyX;
                if (pt.from is float && !(pt.to is float))
                {
                    pt.to = Convert.ToSingle(pt.to);
                }
                tw.props.Add(pt);
            }
            tweens.Add(tw);
            return tw;
        }

        public static int Kill(object target)
        {
            return tweens.RemoveAll(tw => ReferenceEquals(tw.target, target));
        }

        private static void Tick()
        {
            foreach (var tw in tweens.ToArray())
            {
                if (!tweens.Contains(tw) || tw.paused)
                {
                    continue;
                }
                // A destroyed Unity object ends its tweens silently.
                if (tw.target is UnityEngine.Object o && o == null)
                {
                    tweens.Remove(tw);
                    continue;
                }
                if (tw.Advance(Time.deltaTime))
                {
                    tweens.Remove(tw);
                    if (tw.parms.onComplete != null)
                    {
                        tw.parms.onComplete();
                    }
                }
            }
        }

        internal static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * t;
        }

        internal static object Lerp(object a, object b, float t)
        {
            if (a is float fa)
            {
                return Lerp(fa, (float)b, t);
            }
            if (a is Vector3 va)
            {
                var vb = (Vector3)b;
                return new Vector3(Lerp(va.x, vb.x, t), Lerp(va.y, vb.y, t), Lerp(va.z, vb.z, t));
            }
            if (a is Color ca)
            {
                var cb = (Color)b;
                return new Color(Lerp(ca.r, cb.r, t), Lerp(ca.g, cb.g, t), Lerp(ca.b, cb.b, t), Lerp(ca.a, cb.a, t));
            }
            // Only float, Vector3, Color and Quaternion values can be tweened here; any other type
            // fails at this cast. HOTween itself also has plugins for types such as int, Vector2
            // and string.
            return Slerp((Quaternion)a, (Quaternion)b, t);
        }

        private static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            double dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
            float sign = 1;
            if (dot < 0)
            {
                dot = -dot;
                sign = -1;
            }
            double wa = 1 - t, wb = t;
            if (dot < 0.9995)
            {
                double angle = Math.Acos(dot), sin = Math.Sin(angle);
                wa = Math.Sin((1 - t) * angle) / sin;
                wb = Math.Sin(t * angle) / sin;
            }
            wb *= sign;
            var q = a;
            q.x = (float)(wa * a.x + wb * b.x);
            q.y = (float)(wa * a.y + wb * b.y);
            q.z = (float)(wa * a.z + wb * b.z);
            q.w = (float)(wa * a.w + wb * b.w);
            return q;
        }
    }
}

namespace Holoville.HOTween.Core
{
    public abstract class ABSTweenComponent
    {
        internal bool paused;

        internal ABSTweenComponent()
        {
        }

        public void Pause()
        {
            paused = true;
        }

        public void Play()
        {
            paused = false;
        }
    }
}

namespace Holoville.HOTween.Plugins.Core
{
    public abstract class ABSTweenPlugin
    {
        internal readonly object end;
        internal readonly bool onlyX;

        internal ABSTweenPlugin(object end, bool onlyX)
        {
            this.end = end;
            this.onlyX = onlyX;
        }
    }

    public class PlugColor : ABSTweenPlugin
    {
        public PlugColor(Color end) : base(end, false)
        {
        }
    }
}

namespace Holoville.HOTween.Plugins
{
    public class PlugVector3X : ABSTweenPlugin
    {
        public PlugVector3X(float end) : base(end, true)
        {
        }
    }
}

// Stand-in for the Unity engine: vectors, quaternions, matrices, Mathf, Random, Color, Rect, Bounds and Ray.
// Real maths in Unity's documented conventions: left-handed, angles in degrees, Euler angles applied
// Z, then X, then Y (q = qY * qX * qZ), eulerAngles in 0..360.
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new Vector2(0f, 0f);

        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);

        public static float Distance(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y).Magnitude();

        // Unsigned angle in degrees (0..180).
        public static float Angle(Vector2 a, Vector2 b)
        {
            float d = a.Magnitude() * b.Magnitude();
            if (d < 1e-15f)
                return 0f;
            return (float)Math.Acos(Mathf.Clamp((a.x * b.x + a.y * b.y) / d, -1f, 1f)) * Mathf.Rad2Deg;
        }

        internal float Magnitude() => (float)Math.Sqrt(x * x + y * y);
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public Vector3(float x, float y) : this(x, y, 0f)
        {
        }

        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 one => new Vector3(1f, 1f, 1f);
        public static Vector3 forward => new Vector3(0f, 0f, 1f);
        internal static readonly Vector3 up = new Vector3(0f, 1f, 0f);
        internal static readonly Vector3 right = new Vector3(1f, 0f, 0f);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        // Approximate, as in Unity.
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).SqrMagnitude() < 9.99999944e-11f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public override bool Equals(object o) => o is Vector3 v && x == v.x && y == v.y && z == v.z;
        public override int GetHashCode() => HashCode.Combine(x, y, z);

        public static float Distance(Vector3 a, Vector3 b) => (a - b).Magnitude();

        internal float SqrMagnitude() => x * x + y * y + z * z;
        internal float Magnitude() => (float)Math.Sqrt(x * x + y * y + z * z);

        internal Vector3 Normalized()
        {
            float m = Magnitude();
            return m > 1e-5f ? Div(this, m) : zero;
        }

        internal static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        internal static Vector3 Div(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        internal static Vector3 Neg(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * t;
        internal static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        internal static Vector3 Cross(Vector3 a, Vector3 b) =>
            new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    }

    public struct Vector4
    {
        internal float x;
        internal float y;
        internal float z;
        internal float w;

        public Vector4(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }
    }

    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        internal Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
            a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            Vector3 n = axis.Normalized();
            double h = angle * Mathf.Deg2Rad * 0.5;
            float s = (float)Math.Sin(h);
            return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(h));
        }

        public static Quaternion Euler(float x, float y, float z) =>
            AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);

        internal static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);

        public Vector3 eulerAngles
        {
            get
            {
                // Decomposes R = Ry * Rx * Rz; y is taken after removing z, so it stays right near the poles.
                float[] m = RotationMatrix(this);
                double cx = Math.Sqrt((double)m[3] * m[3] + (double)m[4] * m[4]);
                double ex = Math.Atan2(-m[5], cx);
                double ez = cx > 1e-6 ? Math.Atan2(m[3], m[4]) : 0.0;
                double cz = Math.Cos(ez), sz = Math.Sin(ez);
                double ey = Math.Atan2(m[7] * sz - m[6] * cz, m[0] * cz - m[1] * sz);
                return new Vector3(Wrap(ex), Wrap(ey), Wrap(ez));
            }
        }

        static float Wrap(double radians)
        {
            float a = (float)(radians * (180.0 / Math.PI)) % 360f;
            if (a < 0f)
                a += 360f;
            return a >= 360f ? 0f : a + 0f;
        }

        // Row-major 3x3 rotation; a quaternion that is not unit length still gives a pure rotation.
        internal static float[] RotationMatrix(Quaternion q)
        {
            float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
            float s = n > 0f ? 2f / n : 0f;
            float xx = q.x * q.x * s, yy = q.y * q.y * s, zz = q.z * q.z * s;
            float xy = q.x * q.y * s, xz = q.x * q.z * s, yz = q.y * q.z * s;
            float wx = q.w * q.x * s, wy = q.w * q.y * s, wz = q.w * q.z * s;
            return new[]
            {
                1f - yy - zz, xy - wz, xz + wy,
                xy + wz, 1f - xx - zz, yz - wx,
                xz - wy, yz + wx, 1f - xx - yy
            };
        }

        internal static Vector3 Rotate(Quaternion q, Vector3 v)
        {
            float[] m = RotationMatrix(q);
            return new Vector3(m[0] * v.x + m[1] * v.y + m[2] * v.z,
                m[3] * v.x + m[4] * v.y + m[5] * v.z,
                m[6] * v.x + m[7] * v.y + m[8] * v.z);
        }

        internal static Quaternion Inverse(Quaternion q)
        {
            float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
            return n > 0f ? new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n) : identity;
        }

        // Normalized lerp along the shorter arc, t clamped to 0..1.
        internal static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp01(t);
            float sign = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0f ? -1f : 1f;
            Quaternion r = new Quaternion(a.x + (sign * b.x - a.x) * t, a.y + (sign * b.y - a.y) * t,
                a.z + (sign * b.z - a.z) * t, a.w + (sign * b.w - a.w) * t);
            float n = (float)Math.Sqrt(r.x * r.x + r.y * r.y + r.z * r.z + r.w * r.w);
            return n > 0f ? new Quaternion(r.x / n, r.y / n, r.z / n, r.w / n) : identity;
        }
    }

    public struct Matrix4x4
    {
        // Row-major: m[row * 4 + column]; a column vector is multiplied on the right.
        float[] m;

        Matrix4x4(float[] values)
        {
            m = values;
        }

        float[] M => m ?? (m = new float[16]);

        internal float this[int row, int column] => M[row * 4 + column];

        internal static Matrix4x4 identity => new Matrix4x4(new float[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 });

        internal static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            float[] r = Quaternion.RotationMatrix(q);
            return new Matrix4x4(new float[]
            {
                r[0] * s.x, r[1] * s.y, r[2] * s.z, pos.x,
                r[3] * s.x, r[4] * s.y, r[5] * s.z, pos.y,
                r[6] * s.x, r[7] * s.y, r[8] * s.z, pos.z,
                0f, 0f, 0f, 1f
            });
        }

        internal static Matrix4x4 Mul(Matrix4x4 a, Matrix4x4 b)
        {
            float[] x = a.M, y = b.M, r = new float[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    r[i * 4 + j] = x[i * 4] * y[j] + x[i * 4 + 1] * y[4 + j] + x[i * 4 + 2] * y[8 + j] + x[i * 4 + 3] * y[12 + j];
            return new Matrix4x4(r);
        }

        // With the perspective divide, as Unity's MultiplyPoint.
        public Vector3 MultiplyPoint(Vector3 v)
        {
            float[] a = M;
            float w = a[12] * v.x + a[13] * v.y + a[14] * v.z + a[15];
            // A zero w is replaced by 1, so the point comes back undivided, while Unity divides by
            // the zero w and gives infinite or NaN components.
            if (w == 0f)
                w = 1f;
            return new Vector3((a[0] * v.x + a[1] * v.y + a[2] * v.z + a[3]) / w,
                (a[4] * v.x + a[5] * v.y + a[6] * v.z + a[7]) / w,
                (a[8] * v.x + a[9] * v.y + a[10] * v.z + a[11]) / w);
        }

        internal Vector3 MultiplyVector(Vector3 v)
        {
            float[] a = M;
            return new Vector3(a[0] * v.x + a[1] * v.y + a[2] * v.z,
                a[4] * v.x + a[5] * v.y + a[6] * v.z,
                a[8] * v.x + a[9] * v.y + a[10] * v.z);
        }

        // General inverse by Gauss-Jordan elimination; a singular matrix gives the zero matrix.
        internal Matrix4x4 Inverse()
        {
            double[,] a = new double[4, 8];
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                    a[i, j] = M[i * 4 + j];
                a[i, 4 + i] = 1.0;
            }
            for (int c = 0; c < 4; c++)
            {
                int p = c;
                for (int i = c + 1; i < 4; i++)
                    if (Math.Abs(a[i, c]) > Math.Abs(a[p, c]))
                        p = i;
                if (Math.Abs(a[p, c]) < 1e-12)
                    return new Matrix4x4(new float[16]);
                for (int j = 0; j < 8; j++)
                {
                    double t = a[c, j];
                    a[c, j] = a[p, j];
                    a[p, j] = t;
                }
                double d = a[c, c];
                for (int j = 0; j < 8; j++)
                    a[c, j] /= d;
                for (int i = 0; i < 4; i++)
                {
                    if (i == c || a[i, c] == 0.0)
                        continue;
                    double f = a[i, c];
                    for (int j = 0; j < 8; j++)
                        a[i, j] -= f * a[c, j];
                }
            }
            float[] r = new float[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    r[i * 4 + j] = (float)a[i, 4 + j];
            return new Matrix4x4(r);
        }
    }

    public static class Mathf
    {
        public const float PI = 3.14159274f;
        public const float Infinity = float.PositiveInfinity;
        internal const float Deg2Rad = PI / 180f;
        internal const float Rad2Deg = 180f / PI;

        public static float Abs(float f) => Math.Abs(f);
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
        public static float Pow(float f, float p) => (float)Math.Pow(f, p);
        public static float Exp(float f) => (float)Math.Exp(f);
        public static float Floor(float f) => (float)Math.Floor(f);
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Cos(float f) => (float)Math.Cos(f);
        public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
        public static int Min(int a, int b) => a < b ? a : b;

        internal static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
        internal static float Clamp01(float v) => Clamp(v, 0f, 1f);
        internal static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        /// <summary>
        /// The lower limit is float machine epsilon times 8 (about 9.5e-7), while Unity uses its
        /// Mathf.Epsilon, a far smaller value. So two values near zero count as equal here sooner
        /// than in Unity: 0 and 5e-7 give true here and false there.
        /// </summary>
        internal static bool Approximately(float a, float b) =>
            Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), 1.1920929e-7f * 8f);
    }

    public static class Random
    {
        static System.Random rng = new System.Random();

        internal static void InitState(int seed)
        {
            // A seed gives System.Random's sequence, never the numbers Unity's generator gives for
            // the same seed.
            rng = new System.Random(seed);
        }

        // Both ends included.
        public static float Range(float a, float b) => a + (b - a) * (float)(rng.Next(0x1000001) / (double)0x1000000);

        // The maximum is excluded; equal bounds give the minimum.
        public static int Range(int a, int b) => b > a ? rng.Next(a, b) : a;
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public Color(float r, float g, float b) : this(r, g, b, 1f)
        {
        }

        public static Color black => new Color(0f, 0f, 0f, 1f);

        public static implicit operator Color(Vector4 v) => new Color(v.x, v.y, v.z, v.w);

        internal static Color Lerp(Color x, Color y, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
        }
    }

    public struct Rect
    {
        internal float x;
        internal float y;
        internal float width;
        internal float height;

        public Rect(float x, float y, float w, float h)
        {
            this.x = x;
            this.y = y;
            width = w;
            height = h;
        }
    }

    public struct Bounds
    {
        Vector3 c;
        Vector3 e;

        internal Bounds(Vector3 center, Vector3 size)
        {
            c = center;
            e = size * 0.5f;
        }

        public Vector3 center => c;
        public Vector3 extents => e;
        public Vector3 size => e * 2f;
        internal Vector3 min => c - e;
        internal Vector3 max => c + e;

        internal bool Contains(Vector3 p) =>
            Math.Abs(p.x - c.x) <= e.x && Math.Abs(p.y - c.y) <= e.y && Math.Abs(p.z - c.z) <= e.z;

        // Slab test; distance is to the entry point (0 when the ray starts inside).
        internal bool IntersectRay(Ray r, out float distance)
        {
            distance = 0f;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            Vector3 lo = min, hi = max;
            for (int i = 0; i < 3; i++)
            {
                float o = i == 0 ? r.origin.x : i == 1 ? r.origin.y : r.origin.z;
                float d = i == 0 ? r.direction.x : i == 1 ? r.direction.y : r.direction.z;
                float l = i == 0 ? lo.x : i == 1 ? lo.y : lo.z;
                float h = i == 0 ? hi.x : i == 1 ? hi.y : hi.z;
                if (Math.Abs(d) < 1e-12f)
                {
                    if (o < l || o > h)
                        return false;
                    continue;
                }
                float t1 = (l - o) / d, t2 = (h - o) / d;
                tmin = Math.Max(tmin, Math.Min(t1, t2));
                tmax = Math.Min(tmax, Math.Max(t1, t2));
            }
            if (tmax < Math.Max(tmin, 0f))
                return false;
            distance = Math.Max(tmin, 0f);
            return true;
        }
    }

    public struct Ray
    {
        internal Vector3 origin;
        internal Vector3 direction;

        internal Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.Normalized();
        }

        internal Vector3 GetPoint(float d) => origin + direction * d;
    }
}

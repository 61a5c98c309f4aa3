// Stand-in for the Unity engine: rigidbodies, colliders, collisions and raycasts. Physics holds state only;
// nothing moves by itself, and contacts are delivered by the host through GameObject.SendMessage.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        VelocityChange = 3
    }

    public enum RigidbodyConstraints
    {
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezeRotation = FreezeRotationX | FreezeRotationY | FreezeRotationZ
    }

    public class Rigidbody : Component
    {
        internal Rigidbody() { }

        public bool isKinematic { get; set; }
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public float mass { get; set; } = 1f;
        public Vector3 centerOfMass { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        public int solverIterationCount { get; set; } = 6;

        public void AddForce(float x, float y, float z)
        {
            AddForce(new Vector3(x, y, z), ForceMode.Force);
        }

        // The force is applied to the velocity at once, as one physics step would (kinematic bodies ignore it).
        public void AddForce(Vector3 f, ForceMode m)
        {
            if (isKinematic)
            {
                return;
            }
            float k = m == ForceMode.VelocityChange ? 1f : Time.deltaTime / mass;
            velocity = velocity + f * k;
        }

        // Pushes away from pos, weaker with distance, nothing beyond radius.
        public void AddExplosionForce(float force, Vector3 pos, float radius)
        {
            Vector3 d = transform.position - pos;
            float dist = Vector3.Distance(transform.position, pos);
            if (dist > radius || dist <= 0f)
            {
                return;
            }
            AddForce(d * (force * (1f - dist / radius) / dist), ForceMode.Force);
        }
    }

    public class Collider : Component
    {
        internal Collider() { }

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Bounds bounds { get { return WorldBounds(); } }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody r = t.GetComponent<Rigidbody>();
                    if (r != null)
                    {
                        return r;
                    }
                }
                return null;
            }
        }

        internal virtual Bounds WorldBounds()
        {
            return Physics.BoundsOf(this, null);
        }
    }

    public class BoxCollider : Collider
    {
        internal BoxCollider() { }

        internal Vector3 center;
        internal Vector3 size = Vector3.one;

        internal override Bounds WorldBounds()
        {
            return Physics.BoundsOf(this, center, size);
        }
    }

    public class MeshCollider : Collider
    {
        internal MeshCollider() { }

        public Mesh sharedMesh { get; set; }

        internal override Bounds WorldBounds()
        {
            return Physics.BoundsOf(this, sharedMesh);
        }
    }

    public class WheelCollider : Collider
    {
        internal WheelCollider() { }

        public float brakeTorque { get; set; }
    }

    // What OnCollisionEnter/Stay/Exit receive: the other collider and its object.
    public class Collision
    {
        internal Collision(Collider other)
        {
            collider = other;
        }

        public Collider collider { get; private set; }
        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        internal Vector3 point;
        internal float distance;
    }

    public static class Physics
    {
        static readonly HashSet<(Collider, Collider)> Ignored = new HashSet<(Collider, Collider)>();

        static Physics()
        {
            EngineHost.ResetHooks.Add(Ignored.Clear);
        }

        // Nearest enabled collider of an active object in the layer mask whose bounds the ray crosses.
        public static bool Raycast(Ray r, out RaycastHit h, float d, int mask)
        {
            h = new RaycastHit();
            float best = d;
            bool found = false;
            foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
            {
                Collider c = (Collider)o;
                float dist;
                // Only the world axis-aligned box is tested, so a rotated or mesh collider is hit
                // anywhere inside its box, not on its true shape as in Unity. A ray that starts
                // inside a box hits it at distance 0, while Unity's raycast does not detect
                // colliders that contain its origin.
                if (c.enabled && c.gameObject.activeInHierarchy && (mask & (1 << c.gameObject.layer)) != 0
                    && c.bounds.IntersectRay(r, out dist) && dist <= best)
                {
                    best = dist;
                    found = true;
                    h.collider = c;
                    h.distance = dist;
                    h.point = r.origin + r.direction * dist;
                }
            }
            return found;
        }

        public static void IgnoreCollision(Collider a, Collider b)
        {
            Ignored.Add((a, b));
        }

        internal static bool IsIgnored(Collider a, Collider b)
        {
            return Ignored.Contains((a, b)) || Ignored.Contains((b, a));
        }

        // World axis-aligned bounds of the mesh (or the object's MeshFilter mesh, or a unit box) under c's transform.
        internal static Bounds BoundsOf(Component c, Mesh mesh)
        {
            if (mesh == null)
            {
                MeshFilter f = c.GetComponent<MeshFilter>();
                mesh = f != null ? f.sharedMesh : null;
            }
            if (mesh == null)
            {
                return BoundsOf(c, Vector3.zero, Vector3.one);
            }
            Vector3 center, size;
            mesh.Extent(out center, out size);
            return BoundsOf(c, center, size);
        }

        internal static Bounds BoundsOf(Component c, Vector3 center, Vector3 size)
        {
            Transform t = c.transform;
            Vector3 s = t.lossyScale;
            Quaternion q = t.rotation;
            Vector3 ax = Quaternion.Rotate(q, new Vector3(size.x * s.x, 0, 0));
            Vector3 ay = Quaternion.Rotate(q, new Vector3(0, size.y * s.y, 0));
            Vector3 az = Quaternion.Rotate(q, new Vector3(0, 0, size.z * s.z));
            Vector3 world = new Vector3(Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
                Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y), Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
            Vector3 offset = Quaternion.Rotate(q, new Vector3(center.x * s.x, center.y * s.y, center.z * s.z));
            return new Bounds(t.position + offset, world);
        }
    }
}

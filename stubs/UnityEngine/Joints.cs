// Stand-in for the Unity engine: joints. They keep what the scripts set; nothing is simulated
// (a break is delivered by the host with SendMessage("OnJointBreak", force)).

namespace UnityEngine
{
    public class Joint : Component
    {
        internal Joint() { }

        public Rigidbody connectedBody { get; set; }
        public float breakForce { get; set; } = Mathf.Infinity;
        // Not used by the scripts; HingeJointAttractor, a class of the game's own, sets them.
        public Vector3 anchor { get; set; }
        public Vector3 axis { get; set; }
    }

    public class FixedJoint : Joint
    {
        internal FixedJoint() { }
    }

    public class HingeJoint : Joint
    {
        internal HingeJoint() { }

        public JointMotor motor { get; set; }
    }

    public class SpringJoint : Joint
    {
        internal SpringJoint() { }

        public float spring { get; set; } = 10f;
        public float maxDistance { get; set; }
    }

    public class ConfigurableJoint : Joint
    {
        internal ConfigurableJoint() { }

        public JointDrive xDrive { get; set; }
    }

    public struct JointMotor
    {
        public float targetVelocity { get; set; }
        public float force { get; set; }
        public bool freeSpin { get; set; }
    }

    public struct JointDrive
    {
        public JointDriveMode mode { get; set; }
        public float positionSpring { get; set; }
        public float positionDamper { get; set; }
    }

    public enum JointDriveMode
    {
        PositionAndVelocity = 3
    }
}

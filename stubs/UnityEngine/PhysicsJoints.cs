// Stand-in of the Unity engine (physics). Written from what src/ calls; not Unity's code.
// Physics.Simulate holds a FixedJoint's two bodies together; the other joints only hold their settings. A joint
// breaking reaches the game as the host's OnJointBreak message.
namespace UnityEngine
{
    public struct JointDrive
    {
        public float positionSpring;
        public float positionDamper;
    }

    public class Joint : Component
    {
        public Rigidbody connectedBody;
        public Vector3 anchor;
        public Vector3 connectedAnchor;
        public bool enableCollision;
        public bool enablePreprocessing = true;
    }

    public class FixedJoint : Joint
    {
        // The body joined and its pose in this body's frame when joined.
        internal Rigidbody joined;
        internal Vector3 offset;
        internal Quaternion turn;
    }

    public class HingeJoint : Joint { }

    public class SpringJoint : Joint
    {
        public float spring;
        public float maxDistance;
    }

    public class ConfigurableJoint : Joint
    {
        public JointDrive angularXDrive;
        public JointDrive angularYZDrive;
    }
}

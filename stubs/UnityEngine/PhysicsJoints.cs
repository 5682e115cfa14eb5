// Stand-in of the Unity engine (physics). Written from what src/ calls; not Unity's code.
// Joints only hold their settings; a joint breaking reaches the game as the host's OnJointBreak message.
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

    public class FixedJoint : Joint { }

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

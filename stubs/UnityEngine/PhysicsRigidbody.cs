// Stand-in of the Unity engine (physics). Written from what src/ calls; not Unity's code.
// Rigidbody: a point mass moved by Physics.Simulate; forces gather until the next step.
using System;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezePosition = FreezePositionX | FreezePositionY | FreezePositionZ,
        FreezeRotation = FreezeRotationX | FreezeRotationY | FreezeRotationZ,
        FreezeAll = FreezePosition | FreezeRotation
    }

    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic, ContinuousSpeculative }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float mass = 1f;
        public bool useGravity = true;
        public bool isKinematic;
        public RigidbodyConstraints constraints;
        public float drag;
        public float angularDrag = 0.05f;
        public RigidbodyInterpolation interpolation;
        public CollisionDetectionMode collisionDetectionMode;

        // Velocity changes per second gathered from Force/Acceleration calls, used up by the next step.
        private Vector3 _acceleration;
        private Vector3 _angularAcceleration;

        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            Apply(ref velocity, ref _acceleration, force, mode);
        }

        /// <summary>Torque acts on angular velocity with the mass standing in for the inertia.</summary>
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            Apply(ref angularVelocity, ref _angularAcceleration, torque, mode);
        }

        public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force)
        {
            AddTorque(new Vector3(x, y, z), mode);
        }

        /// <summary>Pushes away from the explosion, falling off linearly to nothing at the radius
        /// (no falloff with radius 0); upwardsModifier lowers the explosion point to lift the body.</summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 dir = transform.position - (explosionPosition - Vector3.up * upwardsModifier);
            float dist = dir.magnitude;
            if (explosionRadius > 0f && dist > explosionRadius)
                return;
            float falloff = explosionRadius > 0f ? 1f - dist / explosionRadius : 1f;
            // A body right at the explosion point is thrown straight up.
            Vector3 n = dist > 1e-5f ? dir / dist : Vector3.up;
            AddForce(n * (explosionForce * falloff), mode);
        }

        private void Apply(ref Vector3 v, ref Vector3 pending, Vector3 f, ForceMode mode)
        {
            float m = mass > 0f ? mass : 1f;
            switch (mode)
            {
                case ForceMode.Force: pending += f / m; break;
                case ForceMode.Acceleration: pending += f; break;
                case ForceMode.Impulse: v += f / m; break;
                case ForceMode.VelocityChange: v += f; break;
            }
        }

        internal bool Frozen(RigidbodyConstraints c) => (constraints & c) != 0;

        /// <summary>One step of motion: gravity, gathered forces, drag, frozen axes, then move and turn.</summary>
        internal void Integrate(float dt)
        {
            Vector3 acc = _acceleration + (useGravity ? Physics.gravity : Vector3.zero);
            _acceleration = Vector3.zero;
            velocity = (velocity + acc * dt) * Mathf.Max(0f, 1f - drag * dt);
            angularVelocity = (angularVelocity + _angularAcceleration * dt) * Mathf.Max(0f, 1f - angularDrag * dt);
            _angularAcceleration = Vector3.zero;

            if (Frozen(RigidbodyConstraints.FreezePositionX)) velocity.x = 0f;
            if (Frozen(RigidbodyConstraints.FreezePositionY)) velocity.y = 0f;
            if (Frozen(RigidbodyConstraints.FreezePositionZ)) velocity.z = 0f;
            if (Frozen(RigidbodyConstraints.FreezeRotationX)) angularVelocity.x = 0f;
            if (Frozen(RigidbodyConstraints.FreezeRotationY)) angularVelocity.y = 0f;
            if (Frozen(RigidbodyConstraints.FreezeRotationZ)) angularVelocity.z = 0f;

            if (velocity.sqrMagnitude > 0f)
                transform.position += velocity * dt;
            float w = angularVelocity.magnitude;
            if (w > 1e-6f)
                transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity / w) * transform.rotation;
        }
    }
}

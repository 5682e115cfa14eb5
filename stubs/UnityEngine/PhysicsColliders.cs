// Stand-in of the Unity engine (physics). Written from what src/ calls; not Unity's code.
// Colliders: every shape takes part in physics as its world-space axis-aligned bounds.
namespace UnityEngine
{
    public class PhysicMaterial : Object
    {
        public PhysicMaterial() { }
        public PhysicMaterial(string name) { this.name = name; }
    }

    public abstract class Collider : Component
    {
        private bool _enabled = true;

        /// <summary>Only this collider's own switch; it takes part while enabled and its object is active in the hierarchy.</summary>
        public bool enabled { get => _enabled; set => _enabled = value; }
        public bool isTrigger;
        public PhysicMaterial sharedMaterial;

        /// <summary>The Rigidbody on this object or on the nearest parent, or null.</summary>
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        /// <summary>World-space axis-aligned bounds of the shape.</summary>
        public Bounds bounds => WorldBounds();

        internal abstract Bounds WorldBounds();

        /// <summary>Bounds of a box in the object's local space taken to world space (all 8 corners).</summary>
        internal Bounds WorldBox(Vector3 min, Vector3 max)
        {
            Matrix4x4 m = transform.localToWorldMatrix;
            Vector3 e = (max - min) * 0.5f;
            Vector3 x = m.MultiplyVector(new Vector3(e.x, 0f, 0f));
            Vector3 y = m.MultiplyVector(new Vector3(0f, e.y, 0f));
            Vector3 z = m.MultiplyVector(new Vector3(0f, 0f, e.z));
            Vector3 extents = new Vector3(
                Mathf.Abs(x.x) + Mathf.Abs(y.x) + Mathf.Abs(z.x),
                Mathf.Abs(x.y) + Mathf.Abs(y.y) + Mathf.Abs(z.y),
                Mathf.Abs(x.z) + Mathf.Abs(y.z) + Mathf.Abs(z.z));
            return new Bounds(m.MultiplyPoint3x4(min + e), extents * 2f);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override Bounds WorldBounds() => WorldBox(center - size * 0.5f, center + size * 0.5f);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        // A sphere stays round: its world radius follows the largest scale axis.
        internal override Bounds WorldBounds()
        {
            Vector3 s = transform.lossyScale;
            float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f);
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;

        internal override Bounds WorldBounds()
        {
            Vector3[] vertices = sharedMesh != null ? sharedMesh.vertices : null;
            if (vertices == null || vertices.Length == 0)
                return WorldBox(Vector3.zero, Vector3.zero);
            Vector3 min = vertices[0], max = vertices[0];
            foreach (Vector3 v in vertices)
            {
                min = Vector3.Min(min, v);
                max = Vector3.Max(max, v);
            }
            return WorldBox(min, max);
        }
    }
}

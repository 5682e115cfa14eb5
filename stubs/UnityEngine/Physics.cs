// Stand-in of the Unity engine (physics). Written from what src/ calls; not Unity's code.
// Plain physics: every collider is its world-space axis-aligned bounds. Simulate moves bodies, pushes
// overlapping solid colliders apart, holds fixed joints and sends the trigger and collision messages; rays
// test the boxes.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;

        /// <summary>The hit collider's Rigidbody transform, or the collider's own.</summary>
        public Transform transform
        {
            get
            {
                if (collider == null)
                    return null;
                Rigidbody rb = collider.attachedRigidbody;
                return rb != null ? rb.transform : collider.transform;
            }
        }
    }

    public struct ContactPoint
    {
        public Vector3 point;
        /// <summary>Points from the other collider towards this one.</summary>
        public Vector3 normal;
        public Collider thisCollider;
        public Collider otherCollider;
    }

    /// <summary>What one side of a new contact is told about the other side.</summary>
    public class Collision
    {
        public Collider collider;
        public Rigidbody rigidbody;
        public Vector3 relativeVelocity;
        public ContactPoint[] contacts;

        public GameObject gameObject => collider.gameObject;
        public Transform transform => rigidbody != null ? rigidbody.transform : collider.transform;

        public ContactPoint GetContact(int index) => contacts[index];
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        public static bool autoSimulation = true;

        // Colliders closer than this count as touching.
        private const float ContactSlop = 1e-3f;
        private const int SolverPasses = 8;

        private class Entry
        {
            public Collider collider;
            public Rigidbody body;
            public Vector3 min, max;
        }

        private class Contact
        {
            public Entry a, b;
            public Vector3 point, normal, relativeVelocity;
        }

        private static readonly HashSet<long> ignored = new HashSet<long>();
        private static Dictionary<long, Contact> triggers = new Dictionary<long, Contact>();
        private static Dictionary<long, Contact> collisions = new Dictionary<long, Contact>();

        private static long Key(Collider a, Collider b)
        {
            long x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? (x << 32) ^ (uint)y : (y << 32) ^ (uint)x;
        }

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (collider1 == null || collider2 == null)
                return;
            if (ignore)
                ignored.Add(Key(collider1, collider2));
            else
                ignored.Remove(Key(collider1, collider2));
        }

        internal static void ResetEngine()
        {
            ignored.Clear();
            triggers.Clear();
            collisions.Clear();
            gravity = new Vector3(0f, -9.81f, 0f);
            autoSimulation = true;
        }

        // The boxes of each moving body's colliders, so a push moves them along.
        private static readonly Dictionary<Rigidbody, List<Entry>> boxesOf = new Dictionary<Rigidbody, List<Entry>>();

        /// <summary>Enabled colliders on active objects with their current world boxes.</summary>
        private static List<Entry> Gather()
        {
            var list = new List<Entry>();
            boxesOf.Clear();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled)
                    continue;
                Bounds b = c.bounds;
                var e = new Entry { collider = c, body = c.attachedRigidbody, min = b.min, max = b.max };
                list.Add(e);
                if (Dynamic(e.body))
                {
                    if (!boxesOf.TryGetValue(e.body, out List<Entry> own))
                        boxesOf[e.body] = own = new List<Entry>();
                    own.Add(e);
                }
            }
            return list;
        }

        private static bool Dynamic(Rigidbody rb) => rb != null && !rb.isKinematic;

        /// <summary>How easily a body gives way along an axis: 0 for static, kinematic or frozen.</summary>
        private static float InverseMass(Rigidbody rb, int axis)
        {
            if (!Dynamic(rb))
                return 0f;
            RigidbodyConstraints frozen = axis == 0 ? RigidbodyConstraints.FreezePositionX : axis == 1 ? RigidbodyConstraints.FreezePositionY : RigidbodyConstraints.FreezePositionZ;
            if (rb.Frozen(frozen))
                return 0f;
            return rb.mass > 0f ? 1f / rb.mass : 1f;
        }

        private static float Get(Vector3 v, int axis) => axis == 0 ? v.x : axis == 1 ? v.y : v.z;

        private static Vector3 Axis(int axis, float length) =>
            axis == 0 ? new Vector3(length, 0f, 0f) : axis == 1 ? new Vector3(0f, length, 0f) : new Vector3(0f, 0f, length);

        private static bool Touching(Vector3 minA, Vector3 maxA, Vector3 minB, Vector3 maxB, float slop) =>
            minA.x <= maxB.x + slop && minB.x <= maxA.x + slop &&
            minA.y <= maxB.y + slop && minB.y <= maxA.y + slop &&
            minA.z <= maxB.z + slop && minB.z <= maxA.z + slop;

        public static void Simulate(float step)
        {
            FixedJoint[] joints = Object.FindObjectsOfType<FixedJoint>();
            foreach (FixedJoint joint in joints)
                Join(joint);
            foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>())
            {
                if (!rb.isKinematic)
                    rb.Integrate(step);
            }

            // Pushing one pair apart can push a body into another: repeat until nothing moves
            // (at most SolverPasses times). Triggers are taken from the last pass.
            var newTriggers = new Dictionary<long, Contact>();
            var newCollisions = new Dictionary<long, Contact>();
            List<Entry> entries = Gather();
            var withBody = new List<Entry>();
            var withoutBody = new List<Entry>();
            for (int pass = 0; pass < SolverPasses; pass++)
            {
                newTriggers.Clear();
                bool pushed = false;
                // Broad phase: sweep along x over the boxes sorted by their low x, keeping the boxes
                // still reaching the sweep line; two colliders without a Rigidbody never meet.
                entries.Sort((p, q) => p.min.x.CompareTo(q.min.x));
                withBody.Clear();
                withoutBody.Clear();
                foreach (Entry e in entries)
                {
                    Meet(e, withBody, newTriggers, newCollisions, ref pushed);
                    if (e.body != null)
                        Meet(e, withoutBody, newTriggers, newCollisions, ref pushed);
                    (e.body != null ? withBody : withoutBody).Add(e);
                }
                if (!pushed)
                    break;
            }
            foreach (FixedJoint joint in joints)
                Hold(joint);

            var lastTriggers = triggers;
            var lastCollisions = collisions;
            triggers = newTriggers;
            collisions = newCollisions;

            foreach (var pair in newTriggers)
            {
                string message = lastTriggers.ContainsKey(pair.Key) ? "OnTriggerStay" : "OnTriggerEnter";
                Send(pair.Value.a.collider, message, pair.Value.b.collider);
                Send(pair.Value.b.collider, message, pair.Value.a.collider);
            }
            // Pairs that ended send Exit unless one side was destroyed.
            foreach (var pair in lastTriggers)
            {
                Collider a = pair.Value.a.collider, b = pair.Value.b.collider;
                if (newTriggers.ContainsKey(pair.Key) || a == null || b == null)
                    continue;
                Send(a, "OnTriggerExit", b);
                Send(b, "OnTriggerExit", a);
            }
            foreach (var pair in newCollisions)
            {
                if (lastCollisions.ContainsKey(pair.Key))
                    continue;
                Contact c = pair.Value;
                Send(c.a.collider, "OnCollisionEnter", MakeCollision(c.a, c.b, c, 1f));
                Send(c.b.collider, "OnCollisionEnter", MakeCollision(c.b, c.a, c, -1f));
            }
        }

        /// <summary>Pairs e with the touching boxes of the list, dropping those the sweep line has passed.</summary>
        private static void Meet(Entry e, List<Entry> reaching, Dictionary<long, Contact> newTriggers, Dictionary<long, Contact> newCollisions, ref bool pushed)
        {
            for (int k = reaching.Count - 1; k >= 0; k--)
            {
                Entry o = reaching[k];
                if (o.max.x + ContactSlop < e.min.x)
                {
                    reaching[k] = reaching[reaching.Count - 1];
                    reaching.RemoveAt(reaching.Count - 1);
                    continue;
                }
                // Colliders of one body never meet.
                if (ReferenceEquals(o.body, e.body) || !Touching(o.min, o.max, e.min, e.max, ContactSlop))
                    continue;
                long key = Key(o.collider, e.collider);
                if (ignored.Contains(key))
                    continue;
                if (o.collider.isTrigger || e.collider.isTrigger)
                    newTriggers[key] = new Contact { a = o, b = e };
                else if (Dynamic(o.body) || Dynamic(e.body))
                    newCollisions.TryAdd(key, Resolve(o, e, ref pushed));
            }
        }

        /// <summary>Pushes two touching solid colliders apart along the axis where the least push
        /// separates them, split by inverse mass, and stops them moving into each other. Returns the contact.</summary>
        private static Contact Resolve(Entry a, Entry b, ref bool pushed)
        {
            Vector3 minA = a.min, maxA = a.max, minB = b.min, maxB = b.max;
            Vector3 va = a.body != null ? a.body.velocity : Vector3.zero;
            Vector3 vb = b.body != null ? b.body.velocity : Vector3.zero;

            // The axis of least depth among those where one of the two can move; the depth on an axis
            // is how far one must go to clear the other, towards the side of its own centre.
            // (If neither can give way on any axis, the least depth names the contact's side.)
            int axis = -1;
            float depth = float.MaxValue;
            bool movable = false;
            for (int k = 0; k < 3; k++)
            {
                float overlap = Mathf.Min(Get(maxA, k) - Get(minB, k), Get(maxB, k) - Get(minA, k));
                bool canMove = InverseMass(a.body, k) + InverseMass(b.body, k) > 0f;
                if ((canMove && !movable) || (canMove == movable && overlap < depth))
                {
                    depth = overlap;
                    axis = k;
                    movable = canMove;
                }
            }
            // Normal from b towards a.
            float sign = Get(minA + maxA, axis) >= Get(minB + maxB, axis) ? 1f : -1f;
            Vector3 normal = Axis(axis, sign);

            float wa = InverseMass(a.body, axis), wb = InverseMass(b.body, axis);
            if (depth > 0f && wa + wb > 0f)
            {
                pushed |= depth > ContactSlop * 0.1f;
                if (wa > 0f)
                    Shift(a.body, normal * (depth * wa / (wa + wb)));
                if (wb > 0f)
                    Shift(b.body, normal * (-depth * wb / (wa + wb)));
            }
            // Inelastic: take away the speed with which they close in, again split by inverse mass.
            float closing = Vector3.Dot(va - vb, normal);
            if (closing < 0f && wa + wb > 0f)
            {
                if (wa > 0f)
                    a.body.velocity -= normal * (closing * wa / (wa + wb));
                if (wb > 0f)
                    b.body.velocity += normal * (closing * wb / (wa + wb));
            }

            // The contact point is the middle of the shared region (on the touching face once apart).
            Vector3 lo = Vector3.Max(minA, minB), hi = Vector3.Min(maxA, maxB);
            return new Contact { a = a, b = b, point = (lo + hi) * 0.5f, normal = normal, relativeVelocity = va - vb };
        }

        private static void Shift(Rigidbody body, Vector3 delta)
        {
            body.transform.position += delta;
            foreach (Entry e in boxesOf[body])
            {
                e.min += delta;
                e.max += delta;
            }
        }

        /// <summary>Takes the pose of a body newly connected to the joint, before the step moves them.</summary>
        private static void Join(FixedJoint joint)
        {
            if (joint.connectedBody == joint.joined)
                return;
            joint.joined = joint.connectedBody;
            if (joint.joined == null)
                return;
            Transform a = joint.transform, b = joint.joined.transform;
            joint.offset = Quaternion.Inverse(a.rotation) * (b.position - a.position);
            joint.turn = Quaternion.Inverse(a.rotation) * b.rotation;
        }

        /// <summary>Brings the joint's body and the joined body back to the pose they had when joined: the
        /// one that gives way more takes the other's turn, the gap is shared by inverse mass as a push is,
        /// and both go on at their common velocity.</summary>
        private static void Hold(FixedJoint joint)
        {
            Rigidbody a = joint.GetComponent<Rigidbody>(), b = joint.joined;
            if (a == null || b == null || !b.gameObject.activeInHierarchy)
                return;
            float wa = InverseMass(a, 0) + InverseMass(a, 1) + InverseMass(a, 2);
            float wb = InverseMass(b, 0) + InverseMass(b, 1) + InverseMass(b, 2);
            if (wa + wb == 0f)
                return;
            if (wb >= wa)
                b.rotation = a.rotation * joint.turn;
            else
                a.rotation = b.rotation * Quaternion.Inverse(joint.turn);
            Vector3 gap = a.transform.position + a.rotation * joint.offset - b.transform.position;
            for (int k = 0; k < 3; k++)
            {
                float ia = InverseMass(a, k), ib = InverseMass(b, k);
                if (ia + ib == 0f)
                    continue;
                Vector3 axis = Axis(k, 1f);
                a.transform.position -= axis * (Get(gap, k) * ia / (ia + ib));
                b.transform.position += axis * (Get(gap, k) * ib / (ia + ib));
                float va = Get(a.velocity, k), vb = Get(b.velocity, k), v = (va * ib + vb * ia) / (ia + ib);
                a.velocity += axis * (v - va);
                b.velocity += axis * (v - vb);
            }
        }

        /// <summary>The Collision handed to "self" about "other"; sign turns the contact to self's view.</summary>
        private static Collision MakeCollision(Entry self, Entry other, Contact c, float sign)
        {
            var contact = new ContactPoint { point = c.point, normal = c.normal * sign, thisCollider = self.collider, otherCollider = other.collider };
            return new Collision
            {
                collider = other.collider,
                rigidbody = other.body,
                relativeVelocity = c.relativeVelocity * -sign,
                contacts = new[] { contact }
            };
        }

        /// <summary>Tells the collider's object, and its Rigidbody's object if that is another one.</summary>
        private static void Send(Collider self, string message, object argument)
        {
            if (self == null)
                return;
            GameObject go = self.gameObject;
            if (go != null && go.activeInHierarchy)
                go.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
            Rigidbody rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != go && rb.gameObject.activeInHierarchy)
                rb.gameObject.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>Nearest enabled solid collider on a layer of the mask that the ray enters within
        /// maxDistance; colliders the ray starts inside are not hit.</summary>
        private static bool Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, out RaycastHit hit)
        {
            hit = new RaycastHit();
            Vector3 d = direction.normalized;
            bool found = false;
            float best = maxDistance;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || c.isTrigger || ((1 << c.gameObject.layer) & layerMask) == 0)
                    continue;
                Bounds b = c.bounds;
                if (Enter(origin, d, b.min, b.max, out float t) && t <= best)
                {
                    best = t;
                    found = true;
                    hit = new RaycastHit { collider = c, distance = t, point = origin + d * t };
                }
            }
            return found;
        }

        /// <summary>Slab test: the distance at which the ray enters the box, if it starts outside it.</summary>
        private static bool Enter(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float t)
        {
            float near = float.MinValue, far = float.MaxValue;
            t = 0f;
            for (int k = 0; k < 3; k++)
            {
                float ok = Get(o, k), dk = Get(d, k), lo = Get(min, k), hi = Get(max, k);
                if (Mathf.Abs(dk) < 1e-8f)
                {
                    if (ok < lo || ok > hi)
                        return false;
                    continue;
                }
                float t1 = (lo - ok) / dk, t2 = (hi - ok) / dk;
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            t = near;
            return near <= far && near >= 0f;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            return Cast(origin, direction, maxDistance, layerMask, out _);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Cast(origin, direction, maxDistance, layerMask, out hitInfo);
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask)
        {
            return Cast(start, end - start, (end - start).magnitude, layerMask, out _);
        }
    }
}

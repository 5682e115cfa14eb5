// Stand-in of the Unity engine (UnityEngine): objects, game objects, components and their lifecycle.
// Written from what src/ calls; not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        static int nextId;
        [NonSerialized] readonly int instanceId = ++nextId;
        [NonSerialized] internal bool destroyed;
        [NonSerialized] internal float destroyAt = -1;
        string objectName = "";

        public virtual string name { get { return objectName; } set { objectName = value; } }
        public int GetInstanceID() { return instanceId; }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
        public override int GetHashCode() { return instanceId; }

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false, null, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, false, null, null); }
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        { return (T)Clone(original, parent, instantiateInWorldSpace, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        { return (T)Clone(original, null, true, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        { return (T)Clone(original, parent, true, position, rotation); }

        static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) return CloneAsset(original);
            var map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component c) Serialization.CopyFields(c, (Component)pair.Value, map);
            Transform t = copy.transform;
            if (position.HasValue)
            {
                t.SetParentRaw(parent);
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            else if (worldSpace || parent == null)
            {
                t.localScale = source.transform.localScale;
                t.position = source.transform.position;
                t.rotation = source.transform.rotation;
                t.SetParentRaw(parent, true);
            }
            else t.SetParentRaw(parent);
            GameObject.Register(copy);
            if (copy.activeInHierarchy) copy.Activate();
            return original is GameObject ? copy : map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.activeSelf, false, source.transform.GetType());
            map[source] = copy;
            copy.tag = source.tag;
            copy.layer = source.layer;
            Transform st = source.transform, ct = copy.transform;
            map[st] = ct;
            ct.localPosition = st.localPosition;
            ct.localRotation = st.localRotation;
            ct.localScale = st.localScale;
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                Component cc = copy.AddComponentRaw(c.GetType());
                map[c] = cc;
            }
            foreach (Transform child in st.children)
            {
                GameObject cchild = CloneTree(child.gameObject, map);
                cchild.transform.SetParentRaw(ct);
            }
            return copy;
        }

        static Object CloneAsset(Object original)
        {
            var copy = (Object)Serialization.ShallowClone(original);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        public static void Destroy(Object obj) { Destroy(obj, 0); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            float at = Time.time + t;
            if (obj.destroyAt < 0 || at < obj.destroyAt) obj.destroyAt = at;
            EngineLoop.pendingDestroys.Add(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj)) return;
            if (obj is GameObject go) go.DestroyTree(true);
            else if (obj is Transform) throw new InvalidOperationException("Can't destroy Transform component.");
            else if (obj is Component c) c.gameObject.RemoveComponent(c);
            else obj.destroyed = true;
        }

        /// <summary>
        /// This stub does nothing here, unlike Unity, which keeps the target object alive when a
        /// new scene is loaded instead of destroying it with the old scene.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in GameObject.AllLive)
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.components)
                    if (type.IsInstanceOfType(c)) found.Add(c);
            }
            return found.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        static readonly List<GameObject> live = new List<GameObject>();
        internal static IEnumerable<GameObject> AllLive { get { return live.ToArray(); } }
        internal readonly List<Component> components = new List<Component>();
        bool active = true;
        public int layer;
        string objectTag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true, true) { }
        // A Transform type among the components (RectTransform) takes the place of the plain Transform.
        public GameObject(string name, params Type[] components)
            : this(name, true, true, Array.Find(components, t => typeof(Transform).IsAssignableFrom(t)))
        {
            foreach (Type t in components)
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }
        internal GameObject(string name, bool active, bool register, Type transformType = null)
        {
            this.name = name;
            this.active = active;
            AddComponentRaw(transformType ?? typeof(Transform));
            if (register) Register(this);
        }

        internal static void Register(GameObject root)
        {
            live.Add(root);
            foreach (Transform c in root.transform.children) Register(c.gameObject);
        }
        internal static void ClearAll() { live.Clear(); }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, which throws when the tag
        /// being set is not defined in the project's tag list.
        /// </summary>
        public string tag { get { return objectTag; } set { objectTag = value; } }
        public bool CompareTag(string tag) { return objectTag == tag; }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get { return !destroyed && active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            if (!value && was) Deactivate();
            active = value;
            if (value && activeInHierarchy) Activate();
        }

        /// <summary>Runs Awake and OnEnable on this subtree, which has just become active in the hierarchy.</summary>
        internal void Activate()
        {
            if (destroyed || !activeInHierarchy) return;
            foreach (Component c in components.ToArray())
            {
                if (destroyed || !activeInHierarchy) return;
                c.ActivateComponent();
            }
            foreach (Transform child in transform.children.ToArray())
                if (child.gameObject.active) child.gameObject.Activate();
        }

        /// <summary>Runs OnDisable on this subtree, which is about to leave the active hierarchy.</summary>
        internal void Deactivate()
        {
            foreach (Component c in components.ToArray()) c.DeactivateComponent();
            foreach (Transform child in transform.children.ToArray())
                if (child.gameObject.active) child.gameObject.Deactivate();
        }

        internal Component AddComponentRaw(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.owner = this;
            Serialization.InitFields(c);
            components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            Component c = AddComponentRaw(type);
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type needed in new[] { r.m_Type0, r.m_Type1 })
                    if (needed != null && GetComponent(needed) == null) AddComponent(needed);
            if (activeInHierarchy) c.ActivateComponent();
            return c;
        }

        internal void RemoveComponent(Component c)
        {
            if (activeInHierarchy) c.DeactivateComponent();
            c.DestroyComponent();
            components.Remove(c);
        }

        internal void DestroyTree(bool detach)
        {
            if (destroyed) return;
            if (activeInHierarchy) Deactivate();
            foreach (Transform child in transform.children.ToArray()) child.gameObject.DestroyTree(false);
            foreach (Component c in components.ToArray()) c.DestroyComponent();
            if (detach) transform.SetParentRaw(null);
            destroyed = true;
            live.Remove(this);
        }

        public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c)); }
        public T GetComponent<T>() { return (T)(object)components.FirstOrDefault(c => c is T); }
        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            CollectInChildren(found, includeInactive);
            return found.ToArray();
        }
        void CollectInChildren<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            found.AddRange(components.OfType<T>());
            foreach (Transform child in transform.children) child.gameObject.CollectInChildren(found, includeInactive);
        }
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) received |= Messages.Call(mb, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        /// <summary>
        /// Only a whole-name match against an active object counts in this stub, unlike Unity,
        /// where a name containing '/' is followed as a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) { return live.FirstOrDefault(g => g.activeInHierarchy && g.name == name); }
        public static GameObject FindGameObjectWithTag(string tag) { return live.FirstOrDefault(g => g.activeInHierarchy && g.tag == tag); }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        public static GameObject[] FindGameObjectsWithTag(string tag) { return live.Where(g => g.activeInHierarchy && g.tag == tag).ToArray(); }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject owner;
        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }
        public override string name { get { return owner.name; } set { owner.name = value; } }
        public string tag { get { return owner.tag; } set { owner.tag = value; } }
        public bool CompareTag(string tag) { return owner.CompareTag(tag); }

        public Component GetComponent(Type type) { return owner.GetComponent(type); }
        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return owner.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return owner.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        { owner.SendMessage(methodName, value, options); }

        /// <summary>Engine-side hook: the component's object has become active in the hierarchy.</summary>
        internal virtual void ActivateComponent() { }
        internal virtual void DeactivateComponent() { }
        internal virtual void DestroyComponent() { destroyed = true; }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb && gameObject != null && gameObject.activeInHierarchy && mb.awoken)
                {
                    if (value) mb.RunEnable(); else mb.RunDisable();
                }
            }
        }
        public bool isActiveAndEnabled { get { return enabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started, enableCalled;
        [NonSerialized] internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        internal override void ActivateComponent()
        {
            if (!awoken)
            {
                awoken = true;
                EngineLoop.behaviours.Add(this);
                Messages.Call(this, "Awake", null);
            }
            if (enabled && !destroyed && gameObject.activeInHierarchy) RunEnable();
        }
        internal override void DeactivateComponent() { RunDisable(); }
        internal override void DestroyComponent()
        {
            if (destroyed) return;
            RunDisable();
            if (awoken) Messages.Call(this, "OnDestroy", null);
            destroyed = true;
            EngineLoop.behaviours.Remove(this);
        }

        internal void RunEnable()
        {
            if (enableCalled) return;
            enableCalled = true;
            Messages.Call(this, "OnEnable", null);
        }
        internal void RunDisable()
        {
            if (!enableCalled) return;
            enableCalled = false;
            StopAllCoroutines();
            Messages.Call(this, "OnDisable", null);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine(this, routine);
            coroutines.Add(co);
            co.Step();
            return co;
        }
        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = Messages.Find(GetType(), methodName, 0);
            return StartCoroutine((IEnumerator)m.Invoke(this, null));
        }
        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null) return;
            routine.done = true;
            coroutines.Remove(routine);
        }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine co in coroutines.Where(c => c.routine == routine).ToArray()) StopCoroutine(co);
        }
        public void StopAllCoroutines()
        {
            foreach (Coroutine co in coroutines) co.done = true;
            coroutines.Clear();
        }

        public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, -1); }
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            EngineLoop.invokes.Add(new EngineLoop.Invocation { target = this, method = methodName, at = Time.time + time, repeat = repeatRate });
        }
        public void CancelInvoke() { EngineLoop.invokes.RemoveAll(i => i.target == this); }
        public void CancelInvoke(string methodName) { EngineLoop.invokes.RemoveAll(i => i.target == this && i.method == methodName); }
        public bool IsInvoking(string methodName) { return EngineLoop.invokes.Any(i => i.target == this && i.method == methodName); }

        public static void print(object message) { Debug.Log(message); }
    }

    /// <summary>Finds and calls Unity messages by name on the most derived type that declares them.</summary>
    static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo Find(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            if (cache.TryGetValue(key, out MethodInfo found)) return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                if (t == typeof(MonoBehaviour)) break;
                found = t.GetMethods(flags).Where(m => m.Name == name && m.GetParameters().Length <= argCount)
                    .OrderByDescending(m => m.GetParameters().Length).FirstOrDefault();
            }
            return cache[key] = found;
        }

        internal static bool Call(MonoBehaviour target, string name, object arg)
        {
            MethodInfo m = Find(target.GetType(), name, arg == null ? 0 : 1);
            if (m == null && arg == null) m = Find(target.GetType(), name, 1);
            if (m == null) return false;
            ParameterInfo[] ps = m.GetParameters();
            if (ps.Length == 1 && arg != null && !ps[0].ParameterType.IsInstanceOfType(arg)) return false;
            try
            {
                object result = m.Invoke(target, ps.Length == 0 ? null : new[] { arg });
                if (result is IEnumerator routine && !target.destroyed) target.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }
    }
}

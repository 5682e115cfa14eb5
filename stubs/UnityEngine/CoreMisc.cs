// Stand-in of the Unity engine (UnityEngine): log, application, player prefs, layers, attributes and the
// serialization that Instantiate copies with. Written from what src/ calls; not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>Host side: errors and exceptions logged so far, for a run to check.</summary>
        public static int errorCount;
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message)
        {
            errorCount++;
            Console.WriteLine("Error: " + message);
        }
        public static void LogException(Exception exception)
        {
            errorCount++;
            Console.WriteLine("Exception: " + exception);
        }
        /// <summary>
        /// Both draw nothing here; in Unity they show lines in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0) { }
    }

    /// <summary>Editor drawing: nothing is drawn.</summary>
    public static class Gizmos
    {
        public static Color color;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public static class Application
    {
        /// <summary>
        /// This is a field that starts true and that anything may set. In Unity it is read-only,
        /// and it is false in edit mode.
        /// </summary>
        public static bool isPlaying = true;
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in this dictionary for the life of the process, and Save does nothing.
        /// Unity's PlayerPrefs write them to storage that outlasts the run.
        /// </summary>
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public static void SetInt(string key, int value) { values[key] = value; }
        public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static void SetFloat(string key, float value) { values[key] = value; }
        public static float GetFloat(string key, float defaultValue = 0) { return values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        public static void SetString(string key, string value) { values[key] = value; }
        public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteAll() { values.Clear(); }
        public static void Save() { }
    }

    public struct LayerMask
    {
        /// <summary>The project's layer names, by layer number (a project setting that the host fills in).</summary>
        public static readonly string[] layerNames = new string[32];
        public int value;
        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
        public static int NameToLayer(string layerName) { return Array.IndexOf(layerNames, layerName); }
        public static int GetMask(params string[] names)
        {
            int mask = 0;
            foreach (string n in names)
            {
                int layer = NameToLayer(n);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
    }

    /// <summary>What Instantiate copies: the serialized fields, with references into the copied hierarchy remapped.</summary>
    static class Serialization
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly engine = typeof(Serialization).Assembly;

        internal static object ShallowClone(object o)
        {
            return typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, null);
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Flags))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    // Engine types keep all their state; game types keep public and [SerializeField] fields.
                    if (t.Assembly == engine || f.IsPublic || f.IsDefined(typeof(SerializeField), false)) yield return f;
                }
        }

        /// <summary>A new component's serialized fields are never null: empty arrays, lists, strings and values.</summary>
        internal static void InitFields(object target, int depth = 0)
        {
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                Type t = f.FieldType;
                if (f.DeclaringType.Assembly == engine || f.GetValue(target) != null || !Serializable(t) || depth > 7) continue;
                if (t == typeof(string)) f.SetValue(target, "");
                else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(t));
                else if (t.IsClass && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null && !typeof(Object).IsAssignableFrom(t) && t.Assembly != engine)
                {
                    object value = Activator.CreateInstance(t, true);
                    InitFields(value, depth + 1);
                    f.SetValue(target, value);
                }
            }
        }

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (FieldInfo f in Fields(from.GetType()))
            {
                if (f.DeclaringType.Assembly != engine && !Serializable(f.FieldType)) continue;
                f.SetValue(to, Copy(f.GetValue(from), map, depth));
            }
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return t.Assembly == engine || t.IsDefined(typeof(SerializableAttribute), false);
        }

        static object Copy(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string _: return value;
                case Array a:
                    Array arr = (Array)a.Clone();
                    for (int i = 0; i < arr.Length; i++) arr.SetValue(Copy(a.GetValue(i), map, depth), i);
                    return arr;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) newList.Add(Copy(item, map, depth));
                    return newList;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || depth > 7 || t.Assembly == engine) return value;
            if (!t.IsDefined(typeof(SerializableAttribute), false)) return value;
            object copy = t.IsValueType ? value : Activator.CreateInstance(t, true);
            CopyFields(value, copy, map, depth + 1);
            return copy;
        }
    }
}

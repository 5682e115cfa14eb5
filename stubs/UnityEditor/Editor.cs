// Stand-in of the Unity editor (UnityEditor): windows, menus and handles. Written from what src/ calls; not Unity's code.
// Nothing is drawn. The host opens a window (GetWindow, or a menu method with a MenuCommand), runs its OnGUI with
// SendEvent, and clicks the items of the context menu last shown with GenericMenu.shown.Click.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace UnityEditor
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class MenuItem : Attribute
    {
        public MenuItem(string itemName) { }
    }

    /// <summary>What a "CONTEXT/..." menu item was opened on.</summary>
    public class MenuCommand
    {
        public UnityEngine.Object context;

        public MenuCommand(UnityEngine.Object context) { this.context = context; }
    }

    public class EditorWindow : UnityEngine.Object
    {
        static readonly List<EditorWindow> open = new List<EditorWindow>();

        public GUIContent titleContent = new GUIContent("");
        public Rect position = new Rect(0, 0, 640, 480);

        /// <summary>The open window of type T, or a new one (OnEnable runs, then Show).</summary>
        public static T GetWindow<T>() where T : EditorWindow, new()
        {
            foreach (EditorWindow w in open)
                if (w is T found) return found;
            T window = new T();
            Message(window, "OnEnable");
            window.Show();
            return window;
        }

        public void Show()
        {
            if (!open.Contains(this)) open.Add(this);
        }

        public void Close()
        {
            open.Remove(this);
        }

        // Nothing is drawn, so there is nothing to redraw.
        public void Repaint() { }

        /// <summary>Host side: runs one OnGUI pass with e as Event.current. True when the pass used it.</summary>
        public bool SendEvent(Event e)
        {
            Event.current = e;
            GUI.changed = false;
            Message(this, "OnGUI");
            return e.type == EventType.Used;
        }

        static void Message(object target, string name)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null) { m.Invoke(target, null); return; }
            }
        }
    }

    public static class Handles
    {
        public static void DrawLine(Vector3 p1, Vector3 p2) { }
    }

    public class GenericMenu
    {
        public delegate void MenuFunction();

        /// <summary>Host side: the menu last shown with ShowAsContext.</summary>
        public static GenericMenu shown;

        readonly List<KeyValuePair<string, MenuFunction>> items = new List<KeyValuePair<string, MenuFunction>>();

        public void AddItem(GUIContent content, bool on, MenuFunction func)
        {
            items.Add(new KeyValuePair<string, MenuFunction>(content.text, func));
        }

        public void ShowAsContext() { shown = this; }

        /// <summary>Host side: clicks the item with this text, as a user picking it would.</summary>
        public void Click(string text)
        {
            foreach (var item in items)
                if (item.Key == text) { item.Value(); return; }
            throw new ArgumentException("No menu item " + text);
        }
    }
}

// Unity engine stand-in: UnityEngine.Object (destroyed objects compare equal to null), ScriptableObject, SendMessageOptions.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public class Object
    {
        static int lastId;
        internal int id = ++lastId;
        internal bool destroyed;
        internal string m_Name = "";

        public string name
        {
            get => this is Component c ? c.go?.m_Name : m_Name;
            set { if (this is Component c) { if (c.go != null) c.go.m_Name = value; } else m_Name = value; }
        }
        /// <summary>
        /// Only the short type name is shown here, while Unity prints the full name, such as
        /// UnityEngine.GameObject.
        /// </summary>
        public override string ToString() => name + " (" + GetType().Name + ")";

        static bool Dead(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) { bool x = Dead(a), y = Dead(b); return x || y ? x && y : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);

        internal Object CloneAsset() { var a = (Object)MemberwiseClone(); a.id = ++lastId; a.destroyed = false; return a; }

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false);

        public static void Destroy(Object obj) => Life.Destroy(obj);
        /// <summary>
        /// Any object, root or child, is flagged here, while Unity applies this only to root
        /// GameObjects and warns for others.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { var g = target as GameObject ?? (target as Component)?.go; if (g != null) g.keep = true; }

        public static Object FindObjectOfType(Type type)
        {
            foreach (var g in Engine.roots.ToArray()) { var c = g.GetComponentInChildren(type, false); if (c != null) return c; }
            return null;
        }
        public static T FindObjectOfType<T>() where T : Object => FindObjectOfType(typeof(T)) as T;
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var l = new List<T>();
            foreach (var g in Engine.roots.ToArray()) Life.Collect(g, false, l, false);
            return l.ToArray();
        }
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Life.NewAsset(type, null);
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
    }
}

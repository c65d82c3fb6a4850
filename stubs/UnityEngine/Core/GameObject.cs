// Unity engine stand-in: GameObject, a named node carrying components, active or not, in the scene or a prefab template.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal Transform tr;
        internal readonly List<Component> comps = new List<Component>();
        internal bool self = true, template, keep, torn;

        public GameObject(string name)
        {
            m_Name = name;
            template = Life.building > 0;
            tr = new Transform { go = this };
            comps.Add(tr);
            if (!template) Engine.roots.Add(this);
        }

        public GameObject gameObject => this;
        public Transform transform => tr;
        /// <summary>
        /// Any int is stored here, while Unity accepts only layers 0 to 31 and logs an error for
        /// others.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is stored as the tag here, while Unity throws for a tag that is not defined
        /// in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => self;
        public bool activeInHierarchy => self && (tr.p != null ? tr.p.go.activeInHierarchy : !template);
        public bool active { get => activeInHierarchy; set => SetActive(value); }
        public void SetActive(bool value)
        {
            if (self == value) return;
            bool was = activeInHierarchy;
            self = value;
            Life.Changed(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)Life.Add(this, typeof(T), null);
        public Component AddComponent(Type componentType) => Life.Add(this, componentType, null);

        public T GetComponent<T>() { foreach (var c in comps) if (!c.destroyed && c is T t) return t; return default; }
        public Component GetComponent(Type type) { foreach (var c in comps) if (!c.destroyed && type.IsInstanceOfType(c)) return c; return null; }
        public T[] GetComponents<T>() { var l = new List<T>(); foreach (var c in comps) if (!c.destroyed && c is T t) l.Add(t); return l.ToArray(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { var l = new List<T>(); Life.Collect(this, includeInactive, l, true); return l.Count > 0 ? l[0] : default; }
        public Component GetComponentInChildren(Type type, bool includeInactive = false) { var l = new List<Component>(); Life.Collect(this, includeInactive, l, true, type); return l.Count > 0 ? l[0] : null; }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { var l = new List<T>(); Life.Collect(this, includeInactive, l, false); return l.ToArray(); }
        /// <summary>
        /// Parents are searched whether they are active or not, while Unity's GetComponentInParent
        /// skips inactive GameObjects by default.
        /// </summary>
        public T GetComponentInParent<T>() { for (var t = tr; t != null; t = t.p) { var c = t.go.GetComponent<T>(); if (c != null) return c; } return default; }

        public void SendMessage(string methodName, object value) => Life.Send(this, methodName, value, SendMessageOptions.RequireReceiver, false);
        public void SendMessage(string methodName, SendMessageOptions options) => Life.Send(this, methodName, null, options, false);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => Life.Send(this, methodName, value, options, false);
        public void BroadcastMessage(string methodName, SendMessageOptions options) => Life.Send(this, methodName, null, options, true);
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) => Life.Send(this, methodName, parameter, options, true);

        // An active object by name, or by path from a root ("Canvas/Popup").
        public static GameObject Find(string name)
        {
            var parts = name.TrimStart('/').Split('/');
            foreach (var g in Engine.Walk(true))
                if (g.m_Name == parts[0])
                {
                    if (parts.Length == 1) return g;
                    if (g.tr.p != null) continue;
                    var t = g.tr.Find(string.Join("/", parts, 1, parts.Length - 1));
                    if (t != null && t.go.activeInHierarchy) return t.go;
                }
            return null;
        }
        /// <summary>
        /// An unknown tag gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindWithTag(string tag) { foreach (var g in Engine.Walk(true)) if (g.tag == tag) return g; return null; }
    }
}

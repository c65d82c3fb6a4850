// Unity engine stand-in: blank parts, as if the prefab had wired each empty serialized reference to an empty part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    internal static class Blank
    {
        const int MaxDepth = 4, Budget = 400;
        static readonly List<Component> chain = new List<Component>();
        static int made;
        internal static int Filling => chain.Count;
        internal static JsonObject Skip;

        // Null references of a new component's own (not engine) fields get a child named after the field, or a blank asset;
        // arrays and lists get "counts" blank elements. A child already named after the field is used.
        internal static void Fill(Component c, JsonObject counts)
        {
            if (chain.Count == 0) made = 0;
            chain.Add(c);
            try
            {
                foreach (var f in Ser.Fields(c.GetType()))
                {
                    if (f.DeclaringType.Assembly == typeof(Object).Assembly) continue;
                    if (chain.Count == 1 && Skip != null && Skip.ContainsKey(f.Name)) continue;
                    var ft = f.FieldType;
                    var et = Ser.Elem(ft);
                    if (et != null)
                    {
                        if (counts == null || !counts.TryGetPropertyValue(f.Name, out var cn) || !typeof(Object).IsAssignableFrom(et)) continue;
                        int n = (int)cn;
                        IList l = ft.IsArray ? Array.CreateInstance(et, n) : (IList)Activator.CreateInstance(ft);
                        for (int i = 0; i < n; i++) { var x = Make(c, et, f.Name + i); if (ft.IsArray) l[i] = x; else l.Add(x); }
                        f.SetValue(c, l);
                    }
                    else if (typeof(Object).IsAssignableFrom(ft) && ReferenceEquals(f.GetValue(c), null))
                    {
                        var x = Make(c, ft, f.Name);
                        if (!ReferenceEquals(x, null)) f.SetValue(c, x);
                    }
                }
                Defaults(c, 0);
            }
            finally { chain.RemoveAt(chain.Count - 1); }
        }

        // As Unity's serializer leaves them: no null string, array, list or [Serializable] class in a serialized field.
        internal static void Defaults(object o, int depth)
        {
            foreach (var f in Ser.Fields(o.GetType()))
            {
                var ft = f.FieldType;
                if (f.DeclaringType.Assembly == typeof(Object).Assembly || !ReferenceEquals(f.GetValue(o), null)) continue;
                bool plain = ft.IsClass && !ft.IsAbstract && ft.IsDefined(typeof(SerializableAttribute), false) && ft.Assembly != typeof(object).Assembly
                    && !typeof(Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft);
                object v = ft == typeof(string) ? "" : ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0)
                    : Ser.IsList(ft) ? Activator.CreateInstance(ft) : plain && depth < 5 ? Ser.New(ft) : null;
                if (v == null) continue;
                f.SetValue(o, v);
                if (plain) Defaults(v, depth + 1);
            }
        }

        // Once a prefab is built: a blank part made for a reference to a project component that an ancestor carries is
        // wired to that ancestor instead (as a table cell's link to its table) and the blank part is dropped.
        internal static void LinkOwners(GameObject root, HashSet<GameObject> declared)
        {
            foreach (var c in root.GetComponentsInChildren<MonoBehaviour>(true))
                foreach (var f in Ser.Fields(c.GetType()))
                {
                    if (f.FieldType.Assembly == typeof(Object).Assembly || !(f.GetValue(c) is Component v) || v.destroyed
                        || declared.Contains(v.gameObject) || v.transform.parent != c.transform) continue;
                    for (var p = c.transform.parent; p != null; p = p.parent)
                    {
                        var a = p.gameObject.GetComponent(f.FieldType);
                        if (a == null) continue;
                        f.SetValue(c, a);
                        Life.DestroyNow(v.gameObject);
                        break;
                    }
                }
        }

        static Object Make(Component owner, Type t, string name)
        {
            if (t.IsAbstract || t == typeof(Object)) return null;
            if (t == typeof(GameObject)) return Child(owner, name).go;
            if (typeof(Component).IsAssignableFrom(t))
            {
                if (typeof(Transform).IsAssignableFrom(t)) { var k = Child(owner, name); return t == typeof(RectTransform) && !(k is RectTransform) ? Life.ToRect(k.go) : k; }
                for (int i = chain.Count - 2; i >= 0; i--) if (t.IsInstanceOfType(chain[i])) return chain[i];
                if (chain.Count >= MaxDepth || made >= Budget) return null;
                made++;
                var g = Child(owner, name).go;
                return g.GetComponent(t) ?? Life.Add(g, t, null);
            }
            if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
            var a = Life.NewAsset(t, null);
            if (a != null) a.m_Name = name;
            return a;
        }

        static Transform Child(Component owner, string name)
        {
            var t = owner.transform.Find(name);
            if (t != null) return t;
            var g = new GameObject(name);
            g.tr.SetParent(owner.transform, false);
            return g.tr;
        }
    }
}

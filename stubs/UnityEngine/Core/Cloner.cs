// Unity engine stand-in: Instantiate, a deep copy of a hierarchy whose inner references point at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Own = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly engine = typeof(Object).Assembly;

        internal static Object Clone(Object o, Transform parent, bool worldSpace)
        {
            if (ReferenceEquals(o, null)) throw new ArgumentException("The Object you want to instantiate is null.");
            var src = o as GameObject ?? (o as Component)?.go;
            if (src == null) { var a = o.CloneAsset(); a.m_Name = o.m_Name + "(Clone)"; return a; }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var root = Build(src, map);
            root.m_Name = src.m_Name + "(Clone)";
            foreach (var kv in map) if (kv.Key is Component sc) Copy(sc, (Component)kv.Value, map);
            root.self = false;
            if (!ReferenceEquals(parent, null)) root.tr.SetParent(parent, worldSpace);
            root.self = src.self;
            if (root.activeInHierarchy) Life.Activate(root);
            return (Object)map[o];
        }

        // New objects and components, linked, with no messages yet (the copy's root stays inactive until placed).
        static GameObject Build(GameObject s, Dictionary<object, object> map)
        {
            var g = new GameObject(s.m_Name) { self = s.self, layer = s.layer, tag = s.tag };
            map[s] = g;
            if (s.tr is RectTransform) Life.ToRect(g);
            map[s.tr] = g.tr;
            foreach (var c in s.comps)
            {
                if (c is Transform || c.destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.go = g;
                g.comps.Add(n);
                map[c] = n;
            }
            foreach (var k in s.tr.kids)
            {
                if (k.go.destroyed) continue;
                var kg = Build(k.go, map);
                Engine.roots.Remove(kg);
                kg.template = false;
                kg.tr.p = g.tr;
                g.tr.kids.Add(kg.tr);
            }
            return g;
        }

        static void Copy(Component s, Component d, Dictionary<object, object> map)
        {
            if (s is Behaviour sb) ((Behaviour)d).on = sb.on;
            if (s is Transform st)
            {
                var dt = (Transform)d;
                dt.lp = st.lp; dt.ls = st.ls; dt.le = st.le;
                if (s is RectTransform sr) { var dr = (RectTransform)d; dr.anchorMin = sr.anchorMin; dr.anchorMax = sr.anchorMax; dr.pivot = sr.pivot; dr.sizeDelta = sr.sizeDelta; }
                return;
            }
            CopyFields(s, d, map, 0);
        }

        // Engine types: every field; the game's own: serialized fields only (the others keep their initial values).
        static void CopyFields(object s, object d, Dictionary<object, object> map, int depth)
        {
            for (var t = s.GetType(); t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                bool all = t.Assembly == engine;
                foreach (var f in t.GetFields(Own))
                {
                    if (f.IsNotSerialized || !all && !Ser.Serialized(f)) continue;
                    var v = f.GetValue(s);
                    if (!all && v != null && !Serializable(v.GetType())) continue;
                    f.SetValue(d, Value(v, map, depth));
                }
            }
        }

        static bool Serializable(Type t) => t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsArray || Ser.IsList(t)
            || Plain(t);
        static bool Plain(Type t) => t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly || t.Assembly == engine;

        static object Value(object v, Dictionary<object, object> map, int depth)
        {
            switch (v)
            {
                // A null stays null; when Unity copies a serialized field of a [Serializable]
                // class, it gives a null one a new default instance.
                case null: return null;
                case Object u: return map.TryGetValue(u, out var m) ? m : u;
                case string _: case Delegate _: return v;
                case Array a:
                    var arr = (Array)a.Clone();
                    for (int i = 0; i < arr.Length; i++) arr.SetValue(Value(a.GetValue(i), map, depth + 1), i);
                    return arr;
            }
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum) return v;
            if (Ser.IsList(t))
            {
                var l = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v) l.Add(Value(x, map, depth + 1));
                return l;
            }
            if (depth > 8 || !Plain(t) || t.IsValueType && !HasRefs(t)) return v;
            var n = Ser.New(t);
            if (n == null) return v;
            CopyFields(v, n, map, depth + 1);
            return n;
        }

        static bool HasRefs(Type t) => Array.Exists(t.GetFields(Own), f => !f.FieldType.IsPrimitive && !f.FieldType.IsEnum);
    }
}

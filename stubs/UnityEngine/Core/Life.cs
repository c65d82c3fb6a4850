// Unity engine stand-in: component life cycle (Awake, OnEnable, OnDisable, OnDestroy), destruction and messages by name.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    internal static class Life
    {
        internal static int building;
        const BindingFlags Own = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        // The most derived method of that name (private ones of base classes included); argc -1: any, 0: none, 1: prefers one.
        internal static MethodInfo Find(Type type, string name, int argc)
        {
            if (methods.TryGetValue((type, name, argc), out var hit)) return hit;
            MethodInfo best = null;
            for (var t = type; t != null && best == null && t != typeof(Object); t = t.BaseType)
                foreach (var m in t.GetMethods(Own))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (n == argc) { best = m; break; }
                    if (argc != 0 && n <= 1 && best == null) best = m;
                }
            return methods[(type, name, argc)] = best;
        }

        internal static object Invoke(object target, MethodInfo m, object arg)
        {
            var ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1) args = new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
            try { return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null); }
            catch (Exception e) { Debug.LogException(e); return null; }
        }

        internal static bool Call(object target, string name)
        {
            var m = Find(target.GetType(), name, 0);
            if (m == null) return false;
            Invoke(target, m, null);
            return true;
        }

        internal static void Changed(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (was == now) return;
            if (now) Activate(go); else Deactivate(go);
        }

        internal static void Activate(GameObject go)
        {
            foreach (var c in go.comps.ToArray()) { if (!go.activeInHierarchy) return; Wake(c); }
            foreach (var k in go.tr.kids.ToArray()) if (k.go.activeInHierarchy) Activate(k.go);
        }

        static void Deactivate(GameObject go)
        {
            foreach (var c in go.comps.ToArray())
            {
                if (c is Behaviour b && b.enabledCalled) { b.enabledCalled = false; Call(b, "OnDisable"); }
                if (c is MonoBehaviour m) Scheduler.Stop(m, _ => true);
            }
            foreach (var k in go.tr.kids.ToArray()) if (k.go.self) Deactivate(k.go);
        }

        static void Wake(Component c)
        {
            if (c.destroyed) return;
            if (!c.awoken)
            {
                c.awoken = true;
                if (c is MonoBehaviour) Engine.live.Add(c);
                Call(c, "Awake");
            }
            if (c is Behaviour b && b.on && !b.enabledCalled && !b.destroyed && c.go.activeInHierarchy) { b.enabledCalled = true; Call(b, "OnEnable"); }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!b.awoken || b.go == null || !b.go.activeInHierarchy) return;
            if (b.on && !b.enabledCalled) { b.enabledCalled = true; Call(b, "OnEnable"); }
            else if (!b.on && b.enabledCalled) { b.enabledCalled = false; Call(b, "OnDisable"); }
        }

        // AddComponent: required components first, then the blank parts, then Awake/OnEnable if the object is active
        // (blank parts wake once all of them are wired).
        internal static Component Add(GameObject go, Type t, JsonObject counts)
        {
            if (t == null || !typeof(Component).IsAssignableFrom(t) || t.IsAbstract) { Debug.LogError($"AddComponent: {t} is not a component type"); return null; }
            if (typeof(Transform).IsAssignableFrom(t)) return t.IsInstanceOfType(go.tr) ? go.tr : t == typeof(RectTransform) ? ToRect(go) : null;
            foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true))
                if (r.m_Type0 != null && !r.m_Type0.IsAbstract && go.GetComponent(r.m_Type0) == null) Add(go, r.m_Type0, null);
            Component c;
            try { c = (Component)Activator.CreateInstance(t, true); }
            catch (Exception e) { Debug.LogException(e); return null; }
            c.go = go;
            go.comps.Add(c);
            Blank.Fill(c, counts);
            if (Blank.Filling == 0 && go.activeInHierarchy) Activate(go);
            return c;
        }

        // Adding a RectTransform replaces the Transform in place.
        internal static RectTransform ToRect(GameObject go)
        {
            var old = go.tr;
            var n = new RectTransform { go = go, p = old.p, lp = old.lp, ls = old.ls, le = old.le };
            n.kids.AddRange(old.kids);
            foreach (var k in n.kids) k.p = n;
            if (old.p != null) old.p.kids[old.p.kids.IndexOf(old)] = n;
            go.comps[go.comps.IndexOf(old)] = n;
            go.tr = n;
            old.destroyed = true;
            return n;
        }

        // A ScriptableObject or other asset, fields mapped from JSON, then Awake and OnEnable.
        internal static Object NewAsset(Type t, JsonObject fields)
        {
            if (t == null || t.IsAbstract || !typeof(Object).IsAssignableFrom(t)) return null;
            var o = (Object)Activator.CreateInstance(t, true);
            if (fields != null) Ser.Into(o, fields);
            Blank.Defaults(o, 0);
            if (o is ScriptableObject) { Call(o, "Awake"); Call(o, "OnEnable"); }
            return o;
        }

        static readonly List<Object> doomed = new List<Object>();

        internal static void Destroy(Object o)
        {
            if (ReferenceEquals(o, null) || o.destroyed) return;
            if (o is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
            // The object, its components and its children count as destroyed at once, so == null,
            // bool checks and GetComponent treat them as gone in the same frame; Unity keeps them
            // until the delayed destruction after the current Update loop.
            Mark(o);
            doomed.Add(o);
            // Outside a frame the teardown runs right away, while Unity always delays the actual
            // destruction of an object passed to Destroy.
            if (!Engine.inFrame) Flush();
        }

        internal static void DestroyNow(Object o)
        {
            if (ReferenceEquals(o, null) || o is Transform) return;
            Mark(o);
            Teardown(o);
        }

        static void Mark(Object o)
        {
            o.destroyed = true;
            if (o is GameObject g) { foreach (var c in g.comps) c.destroyed = true; foreach (var k in g.tr.kids) Mark(k.go); }
        }

        static void Teardown(Object o)
        {
            if (o is GameObject g)
            {
                if (g.torn) return;
                if (g.activeInHierarchy) Deactivate(g);
                Kill(g);
                var p = g.tr.p;
                if (p != null) p.kids.Remove(g.tr); else Engine.roots.Remove(g);
            }
            else if (o is Component c && c.go != null && c.go.comps.Contains(c))
            {
                if (c is Behaviour b && b.enabledCalled) { b.enabledCalled = false; Call(b, "OnDisable"); }
                if (c is MonoBehaviour m) { Scheduler.Stop(m, _ => true); Scheduler.Cancel(m, null); }
                if (c.awoken) Call(c, "OnDestroy");
                c.go.comps.Remove(c);
            }
            else if (o is ScriptableObject) Call(o, "OnDestroy");
        }

        static void Kill(GameObject g)
        {
            g.torn = g.destroyed = true;
            foreach (var c in g.comps.ToArray())
            {
                c.destroyed = true;
                if (c is MonoBehaviour m) { Scheduler.Stop(m, _ => true); Scheduler.Cancel(m, null); }
                if (c.awoken) Call(c, "OnDestroy");
            }
            foreach (var k in g.tr.kids.ToArray()) Kill(k.go);
        }

        internal static void Flush()
        {
            while (doomed.Count > 0) { var a = doomed.ToArray(); doomed.Clear(); foreach (var o in a) Teardown(o); }
        }

        internal static void Clear() => doomed.Clear();

        // Depth-first components of a type on an object and its children (active ones unless inactive is asked).
        internal static void Collect<T>(GameObject g, bool inactive, List<T> into, bool first, Type type = null)
        {
            for (var t = g.tr.p; t != null && !inactive; t = t.p) if (!t.go.self) return;
            Gather(g, inactive, into, first, type);
        }

        static void Gather<T>(GameObject g, bool inactive, List<T> into, bool first, Type type)
        {
            if (g.destroyed || !inactive && !g.self) return;
            foreach (var c in g.comps)
                if (!c.destroyed && c is T t && (type == null || type.IsInstanceOfType(c))) { into.Add(t); if (first) return; }
            foreach (var k in g.tr.kids.ToArray()) { if (first && into.Count > 0) return; Gather(k.go, inactive, into, first, type); }
        }

        // SendMessage / BroadcastMessage: every MonoBehaviour with a method of that name (non-public too).
        internal static void Send(GameObject g, string name, object arg, SendMessageOptions opt, bool down)
        {
            var targets = new List<MonoBehaviour>();
            if (down) Collect(g, false, targets, false); else targets.AddRange(g.GetComponents<MonoBehaviour>());
            bool any = false;
            foreach (var m in targets)
            {
                var mi = Find(m.GetType(), name, arg == null ? 0 : 1);
                if (mi == null) continue;
                any = true;
                Invoke(m, mi, arg);
            }
            if (!any && opt == SendMessageOptions.RequireReceiver) Debug.LogError($"SendMessage {name} has no receiver!");
        }
    }
}

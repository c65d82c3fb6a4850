// Unity engine stand-in: Resources, reading the plain JSON views and data in Resources/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static Dictionary<string, string> files;

        public static Object Load(string path) => Get(path, typeof(Object), true);
        public static T Load<T>(string path) where T : Object => Get(path, typeof(T), true) as T;
        public static Object Load(string path, Type systemTypeInstance) => Get(path, systemTypeInstance, true);
        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
        /// <summary>
        /// The load runs at once and the request is finished before it returns, while Unity's
        /// request may still be in progress when it is returned.
        /// </summary>
        public static ResourceRequest LoadAsync(string path, Type type) { var r = new ResourceRequest { result = Load(path, type) }; r.Finish(); return r; }

        internal static void Clear() { foreach (var o in cache.Values) o.destroyed = true; cache.Clear(); }

        static bool Prefabish(Type t) => t == typeof(Object) || t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t);
        static string Last(string path) => path.Substring(path.LastIndexOf('/') + 1);

        internal static Object Get(string path, Type type, bool warn)
        {
            type = type ?? typeof(Object);
            var file = FindFile(path);
            string key = path + "|" + (file != null || Prefabish(type) ? "A" : type.FullName);
            if (!cache.TryGetValue(key, out var o) || o.destroyed) { o = Make(path, file, type); if (o != null) cache[key] = o; }
            Object r = o == null ? null : type.IsInstanceOfType(o) ? o : o is GameObject g && typeof(Component).IsAssignableFrom(type) ? g.GetComponent(type) : null;
            // Unity's Resources.Load returns null without any warning when nothing is found.
            if (r == null && warn) Debug.LogWarning($"Resources.Load: nothing at '{path}' as {type.Name}");
            return r;
        }

        // Resources/ indexed by lower-case path without extension (Unity's lookup ignores case); .json wins.
        static string FindFile(string path)
        {
            if (files == null)
            {
                files = new Dictionary<string, string>();
                var root = Path.Combine(AppContext.BaseDirectory, "Resources");
                if (Directory.Exists(root))
                    foreach (var f in Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories))
                    {
                        var k = Path.ChangeExtension(Path.GetRelativePath(root, f), null).Replace('\\', '/').ToLowerInvariant();
                        if (!files.ContainsKey(k) || f.EndsWith(".json")) files[k] = f;
                    }
            }
            return files.TryGetValue(path.Replace('\\', '/').Trim('/').ToLowerInvariant(), out var hit) ? hit : null;
        }

        static Object Make(string path, string file, Type type)
        {
            var name = Last(path);
            if (file != null)
            {
                var bytes = File.ReadAllBytes(file);
                JsonObject j = null;
                if (file.EndsWith(".json") || file.EndsWith(".txt")) try { j = Ser.Parse(Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF')) as JsonObject; } catch (Exception) { }
                if (j != null && (j.ContainsKey("component") || j.ContainsKey("components") || j.ContainsKey("children"))) return Prefab(j, name);
                if (j != null && j["type"] is JsonValue tn)
                {
                    var t = Engine.FindType((string)tn);
                    if (t == null) Debug.LogWarning($"Resources: no class {tn} for '{path}'");
                    var a = Life.NewAsset(t, j["fields"] as JsonObject);
                    if (a != null) a.m_Name = name;
                    return a;
                }
                return null;
            }
            if (Prefabish(type))
            {
                var t = Engine.FindType(name);
                // With no file, a MonoBehaviour class named like the last part of the path gives a
                // prefab with that component, where Unity would return null.
                return t != null && typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract ? Prefab(new JsonObject { ["component"] = t.FullName }, name) : null;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type)) Debug.LogWarning($"Resources: no data file for '{path}', a blank {type.Name}");
            // Any other type with no file gives a blank new asset, where Unity would return null.
            var b = Life.NewAsset(type, null);
            if (b != null) b.m_Name = name;
            return b;
        }

        // A prefab template: not in the scene, gets no messages; Instantiate makes live copies.
        internal static GameObject Prefab(JsonObject j, string name)
        {
            Life.building++;
            var outer = declared; var outerRoot = Ser.PrefabRoot;
            declared = new HashSet<GameObject>();
            var outerLate = late; late = new List<(Component, JsonObject)>();
            try
            {
                var g = Node(j, name, null);
                Ser.PrefabRoot = g; // names of parts built later (an ancestor) resolve once the whole prefab stands
                foreach (var (c, f) in late) Ser.Into(c, f);
                Blank.LinkOwners(g, declared); return g;
            }
            finally { Life.building--; declared = outer; Ser.PrefabRoot = outerRoot; late = outerLate; }
        }

        static HashSet<GameObject> declared;
        static List<(Component, JsonObject)> late;

        static GameObject Node(JsonObject j, string name, Transform parent)
        {
            var g = new GameObject((string)j["name"] ?? name);
            if (parent == null) Ser.PrefabRoot = g;
            declared.Add(g);
            if (parent != null) { g.tr.p = parent; parent.kids.Add(g.tr); }
            if (j["active"] is JsonValue a) g.self = (bool)a;
            if (j["tag"] is JsonValue tg) g.tag = (string)tg;
            if (j["children"] is JsonArray ch) foreach (var c in ch) if (c is JsonObject co) Node(co, "GameObject", g.tr);
            var names = new List<string>();
            if (j["component"] is JsonValue one) names.Add((string)one);
            if (j["components"] is JsonArray many) foreach (var n in many) names.Add((string)n);
            foreach (var n in names)
            {
                var t = Engine.FindType(n);
                if (t == null || !typeof(Component).IsAssignableFrom(t)) { Debug.LogWarning($"Prefab {g.m_Name}: no component class {n}"); continue; }
                Blank.Skip = j["fields"] as JsonObject;
                var c = g.GetComponent(t) ?? Life.Add(g, t, j["counts"] as JsonObject);
                Blank.Skip = null;
                if (c != null && j["fields"] is JsonObject f) { Ser.Missed = false; Ser.Into(c, f); if (Ser.Missed) late.Add((c, f)); }
            }
            if (j["onClick"] != null || j["onValueChanged"] != null || j["events"] is JsonObject)
            {
                var w = (PersistentCalls)Life.Add(g, typeof(PersistentCalls), null);
                w.onClick = (string)j["onClick"]; w.onValueChanged = (string)j["onValueChanged"];
                if (j["events"] is JsonObject ev) { var l = new List<string>(); foreach (var kv in ev) { l.Add(kv.Key); l.Add((string)kv.Value); } w.events = l.ToArray(); }
            }
            return g;
        }
    }
}

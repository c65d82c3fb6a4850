// Unity engine stand-in: serialized fields (public or [SerializeField]) mapped to and from JSON; JsonUtility.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var sb = new StringBuilder();
            Ser.Write(sb, obj, 0);
            return prettyPrint ? JsonNode.Parse(sb.ToString()).ToJsonString(new JsonSerializerOptions { WriteIndented = true }) : sb.ToString();
        }
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        /// <summary>
        /// A MonoBehaviour or other Component type falls through Read to the existing value, so
        /// this stub returns null where Unity throws ArgumentException, since it cannot create new
        /// instances of such types from JSON.
        /// </summary>
        public static object FromJson(string json, Type type) => Ser.Read(string.IsNullOrEmpty(json) ? null : Ser.Parse(json), type, null);
    }

    internal static class Ser
    {
        const BindingFlags Own = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();
        static readonly JsonDocumentOptions docOptions = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };

        internal static GameObject PrefabRoot;
        internal static bool Missed; // a named part has not got that component yet (an ancestor, built after its children)
        static GameObject FindIn(GameObject g, string n) { if (g.m_Name == n) return g; foreach (var k in g.tr.kids) { var r = FindIn(k.go, n); if (r != null) return r; } return null; }
        internal static JsonNode Parse(string json) => JsonNode.Parse(json, null, docOptions);

        // Serialized instance fields, base classes first: public or [SerializeField], not readonly or [NonSerialized].
        internal static FieldInfo[] Fields(Type type)
        {
            if (cache.TryGetValue(type, out var hit)) return hit;
            var l = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                l.InsertRange(0, Array.FindAll(t.GetFields(Own), Serialized));
            return cache[type] = l.ToArray();
        }

        /// <summary>
        /// Only the field itself is checked; this stub serializes a field whose class type lacks
        /// [Serializable], where Unity skips that field.
        /// </summary>
        internal static bool Serialized(FieldInfo f) => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
        internal static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        internal static Type Elem(Type t) => t.IsArray ? t.GetElementType() : IsList(t) ? t.GetGenericArguments()[0] : null;

        internal static object New(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            if (t.IsAbstract || t.IsInterface) return null;
            try { return Activator.CreateInstance(t, true); } catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        internal static void Into(object target, JsonObject j)
        {
            var t = target.GetType();
            foreach (var f in Fields(t))
                if (j.TryGetPropertyValue(f.Name, out var n)) f.SetValue(target, Read(n, f.FieldType, f.GetValue(target)));
            // Engine components keep state behind properties (SpriteRenderer.color...): a view may set those too.
            if (t.Assembly == typeof(Object).Assembly)
                foreach (var kv in j)
                {
                    var p = t.GetProperty(kv.Key, BindingFlags.Public | BindingFlags.Instance);
                    if (p != null && p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0) p.SetValue(target, Read(kv.Value, p.PropertyType, p.GetValue(target)));
                }
        }

        internal static object Read(JsonNode n, Type t, object existing)
        {
            if (n == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (n is JsonValue v)
            {
                var e = v.GetValue<JsonElement>();
                string s = e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
                if (t == typeof(string) || t == typeof(object)) return s;
                if (t.IsEnum) return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, s, true) : Enum.ToObject(t, e.GetInt64());
                if (t == typeof(bool)) return bool.Parse(s);
                if (t == typeof(float) || t == typeof(double)) return Convert.ChangeType(double.Parse(s, CultureInfo.InvariantCulture), t);
                if (t.IsPrimitive) return Convert.ChangeType(decimal.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture), t, CultureInfo.InvariantCulture);
                if ((typeof(Component).IsAssignableFrom(t) || t == typeof(GameObject)) && e.ValueKind == JsonValueKind.String && Life.building > 0 && PrefabRoot != null)
                { var hit = FindIn(PrefabRoot, s); if (hit != null) { var c = t == typeof(GameObject) ? hit : (object)hit.GetComponent(t); Missed |= c == null; return c; } }
                if (typeof(Object).IsAssignableFrom(t) && e.ValueKind == JsonValueKind.String) return Resources.Load(s, t);
                return existing;
            }
            if (t == typeof(string)) return n.ToJsonString();
            if (n is JsonArray a)
            {
                var et = Elem(t);
                if (et == null) return existing;
                if (t.IsArray) { var arr = Array.CreateInstance(et, a.Count); for (int i = 0; i < a.Count; i++) arr.SetValue(Read(a[i], et, null), i); return arr; }
                var list = (IList)Activator.CreateInstance(t);
                foreach (var x in a) list.Add(Read(x, et, null));
                return list;
            }
            if (typeof(Object).IsAssignableFrom(t)) return typeof(Component).IsAssignableFrom(t) || t == typeof(GameObject) ? existing : Life.NewAsset(t, (JsonObject)n);
            var obj = existing ?? New(t);
            if (obj != null) Into(obj, (JsonObject)n);
            return obj;
        }

        internal static void Write(StringBuilder sb, object v, int depth)
        {
            switch (v)
            {
                case null: sb.Append("null"); return;
                case string s: sb.Append(JsonSerializer.Serialize(s)); return;
                case bool b: sb.Append(b ? "true" : "false"); return;
                case Enum e: sb.Append(Convert.ToInt64(e)); return;
                case float f: sb.Append(f.ToString("R", CultureInfo.InvariantCulture)); return;
                case double d: sb.Append(d.ToString("R", CultureInfo.InvariantCulture)); return;
                case char c: sb.Append(JsonSerializer.Serialize(c.ToString())); return;
                // This case also applies at the top level, so ToJson of a MonoBehaviour or
                // ScriptableObject gives only its instanceID here; Unity writes that object's
                // serialized fields instead.
                case Object u: sb.Append("{\"instanceID\":").Append(u.id).Append('}'); return;
                case IList l:
                    sb.Append('[');
                    for (int i = 0; i < l.Count; i++) { if (i > 0) sb.Append(','); Write(sb, l[i], depth + 1); }
                    sb.Append(']'); return;
            }
            if (v.GetType().IsPrimitive || v is decimal) { sb.Append(Convert.ToString(v, CultureInfo.InvariantCulture)); return; }
            sb.Append('{');
            bool first = true;
            if (depth < 10)
                foreach (var f in Fields(v.GetType()))
                {
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!first) sb.Append(',');
                    first = false;
                    sb.Append(JsonSerializer.Serialize(f.Name)).Append(':');
                    Write(sb, f.GetValue(v), depth + 1);
                }
            sb.Append('}');
        }
    }
}

// Unity engine stand-in: the listeners a view wires in the editor ("onClick"/"onValueChanged": a method name in its
// JSON), called on the nearest component up the parents that has that method.
using System.Reflection;

namespace UnityEngine
{
    internal sealed class PersistentCalls : MonoBehaviour
    {
        [SerializeField] internal string onClick, onValueChanged;
        // Other events of the object's components wired in the editor: event field name, method name, and so on.
        [SerializeField] internal string[] events;

        void Awake()
        {
            var b = GetComponent<UI.Button>();
            if (b != null && !string.IsNullOrEmpty(onClick)) b.onClick.AddListener(() => Call(onClick, null));
            var t = GetComponent<UI.Toggle>();
            if (t != null && !string.IsNullOrEmpty(onValueChanged)) t.onValueChanged.AddListener(v => Call(onValueChanged, t));
            for (int i = 0; events != null && i + 1 < events.Length; i += 2) Wire(events[i], events[i + 1]);
        }

        // The event gets a listener calling that method (same parameters) on the nearest component up the parents.
        void Wire(string eventName, string method)
        {
            foreach (var c in GetComponents<MonoBehaviour>())
            {
                var e = c.GetType().GetField(eventName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(c) as Events.UnityEventBase;
                var add = e?.GetType().GetMethod("AddListener");
                if (add == null) continue;
                var action = add.GetParameters()[0].ParameterType;
                for (var tr = transform; tr != null; tr = tr.parent)
                    foreach (var target in tr.GetComponents<MonoBehaviour>())
                    {
                        var d = System.Delegate.CreateDelegate(action, target, method, false, false);
                        if (d != null) { add.Invoke(e, new object[] { d }); return; }
                    }
            }
            Debug.LogWarning("No event " + eventName + " or method " + method + " for " + gameObject.name);
        }

        // A component argument wired in the editor is taken as the nearest one of that type up from the control (a cell).
        object Near(System.Type t) => typeof(Component).IsAssignableFrom(t) ? Up(t) : null;
        Component Up(System.Type t) { for (var tr = transform; tr != null; tr = tr.parent) { var c = tr.gameObject.GetComponent(t); if (c != null) return c; } return null; }

        void Call(string name, object arg)
        {
            for (var tr = transform; tr != null; tr = tr.parent)
                foreach (var c in tr.GetComponents<MonoBehaviour>())
                {
                    if (c.GetType().Assembly == typeof(Object).Assembly) continue;
                    for (var ty = c.GetType(); ty != null; ty = ty.BaseType)
                        foreach (var m in ty.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                            if (m.Name == name && m.GetParameters().Length <= 1)
                            { var p = m.GetParameters(); m.Invoke(c, p.Length == 0 ? null : new[] { p[0].ParameterType.IsInstanceOfType(arg) ? arg : Near(p[0].ParameterType) }); return; }
                }
            Debug.LogWarning("No method " + name + " for " + gameObject.name);
        }
    }
}
